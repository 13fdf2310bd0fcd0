/*
 * A window that only loads its XAML. It sets no data context and contains no logic.
 */
using LabelImge.control;
using System.Windows;
using System.Windows.Controls;
 
namespace LabelImge.view
{
    /// <summary>
    /// AiLoad.xaml 的交互逻辑
    /// </summary>
    public partial class AiLoad : Window
    {
        public AiLoad()
        {
            InitializeComponent(); 
        }
    }
}
