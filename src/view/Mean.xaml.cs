/*
 * The menu control is bound to a MenuViewModel it creates, which is exposed publicly so outside
 * code can subscribe to its events.
 */
using System.Windows;
using System.Windows.Controls;
using LabelImge.control;

namespace LabelImge.view
{
    /// <summary>
    /// Mean.xaml 的交互逻辑
    /// </summary>
    public partial class Mean : UserControl
    {
        public MenuViewModel MenuViewModel = new MenuViewModel();
        public Mean()
        {
            InitializeComponent();
            DataContext = MenuViewModel;
        }
    }
}
