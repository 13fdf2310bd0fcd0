/*
 * The main window loads the English keyboard layout through user32 every time it is activated.
 * Once it has loaded, it creates the LabelImageBase that wires all views and keeps it in a static
 * field.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System;
using System.Windows.Controls;
using EVDll;
using Rubyer;
using System.Runtime.InteropServices;
using LabelImge.control;

namespace LabelImge
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// P/Invoke into user32 taking a layout identifier string and flags. The returned handle is
        /// ignored.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint Flags);


        public static LabelImageBase labelImageBase;
        public MainWindow()
        {   
            InitializeComponent();
            // Activated fires each time the window regains focus, so the layout is reapplied after
            // the user switches away and back.
            Activated += MainWindow_Activated;

        }
        void MainWindow_Activated(object sender, EventArgs e)
        {
            // 切换为英文键盘布局
            LoadKeyboardLayout("00000409", 1);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            
            // Created once the window has loaded. The public static field makes the instance
            // reachable without a window reference.
            labelImageBase = new LabelImageBase(this);
        }
    }
}
