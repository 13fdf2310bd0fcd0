/*
 * The class list control is bound to its own ClassIDViewModel. LabelImageBase replaces that view
 * model's Categories when the settings are verified.
 */
using LabelImge.control;
using System.Windows.Controls;
using System.Windows;
 
namespace LabelImge.view
{
    /// <summary>
    /// ClassID.xaml 的交互逻辑
    /// </summary>
    public partial class ClassID : UserControl
    {
        public ClassIDViewModel ClassIDViewModel = new ClassIDViewModel();


        public ClassID()
        {
            InitializeComponent();
            DataContext = ClassIDViewModel;
        }

     
    }
}
