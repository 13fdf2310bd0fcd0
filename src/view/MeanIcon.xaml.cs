/*
 * The icon toolbar control creates its own MeanIconViewModel and uses it as the data context.
 * LabelImageBase handles its draw events.
 */
using LabelImge.control;
using System.Windows.Controls;
 
namespace LabelImge.view
{
    /// <summary>
    /// MeanIcon.xaml 的交互逻辑
    /// </summary>
    public partial class MeanIcon : UserControl
    {
        public MeanIconViewModel MeanIconViewModel = new MeanIconViewModel();
        public MeanIcon()
        {
            InitializeComponent();
              this.DataContext = MeanIconViewModel;
             
        }
    }
}
