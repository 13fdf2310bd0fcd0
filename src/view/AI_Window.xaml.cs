/*
 * The AI window binds to a single static view model shared by every instance, so subscriptions
 * made to it persist across windows.
 */
using LabelImge.control;
using System.Windows;
using System.Windows.Controls;

namespace LabelImge.view
{
    /// <summary>
    /// AI_Window.xaml 的交互逻辑
    /// </summary>
    public partial class AI_Window : Window
    {
        public static AI_WindowsViewMode aI_WindowsViewMode = new AI_WindowsViewMode();
        public AI_Window()
        {
            InitializeComponent();
            DataContext = aI_WindowsViewMode;
        }
    }
}
