/*
 * A window for picking a new class. It binds its XAML to its own view model instance, which is
 * public so code outside the window can reach it.
 */
using LabelImge.control;
using System.Windows;
using System.Windows.Controls;
 
namespace LabelImge.view
{
    /// <summary>
    /// ChangeClassWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeClassWindow : Window
    {
        public ChangeClassWindowViewModel changeClassWindowViewModel = new ChangeClassWindowViewModel();
        public ChangeClassWindow()
        {
            InitializeComponent();
            DataContext = changeClassWindowViewModel;
      
        }
    }
}
