/*
 * The annotation list control. Double-clicking a selected row that holds a TagInfo remembers that
 * tag and raises MouseDoubleClick with the 双击标签 message. When a ChangeClassWindow confirms,
 * ChangeClassWindowViewModel_makeSure closes that window and raises the same event for the
 * remembered tag with the 更改标签 message.
 */
using LabelImge.control;
using System.Windows.Controls;
using System.Windows.Input;
using System;

 
namespace LabelImge.view
{
    /// <summary>
    /// AnnotatedResult.xaml 的交互逻辑
    /// </summary>
    public partial class AnnotatedResult : UserControl
    {
        /// <summary>
        /// Shares its name with the inherited mouse event but carries ModelEventArgs.
        /// LabelImageBase subscribes to this one.
        /// </summary>
        public event EventHandler<ModelEventArgs> MouseDoubleClick;
      
        public AnnotatedResultViewModel ViewModel = new AnnotatedResultViewModel();
/// <summary>
/// Must be assigned before ChangeClassWindowViewModel_makeSure runs, because that method closes it.
/// </summary>
public ChangeClassWindow changeClassWindow;
public TagInfo editedTag;
        public AnnotatedResult()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on rows that are not selected are ignored.
            if (sender is DataGridRow dataGridRow&& dataGridRow.IsSelected)
            {
                if (dataGridRow.Item is TagInfo tag)
                {   
                    string message = functionalAnnotatedResultCategory.双击标签.ToString();
   // Stored so that the later change-class confirmation reports the same tag.
   editedTag= tag; 
                    MouseDoubleClick?.Invoke(this, new ModelEventArgs(message, editedTag));
                }
            }
        }
        public void ChangeClassWindowViewModel_makeSure(object sender, ModelEventArgs e)
        {  
            changeClassWindow.Close();
            string message = functionalAnnotatedResultCategory.更改标签.ToString();
            MouseDoubleClick?.Invoke(this, new ModelEventArgs(message, editedTag));
        }

    }
}
