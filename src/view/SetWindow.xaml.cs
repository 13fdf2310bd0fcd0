/*
 * The settings window only initializes its XAML and assigns no data context in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
 
namespace LabelImge.view
{
    /// <summary>
    /// SetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetWindow : Window
    {
        public SetWindow()
        {
            InitializeComponent();
           
        }
    }
}
