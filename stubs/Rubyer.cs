// Stand-in for the Rubyer WPF UI library (not served): its global message box and loading window, in plain WPF.
using System.Windows;
using System.Windows.Controls;

namespace Rubyer
{
    public enum MessageBoxType
    {
        Info,
        Success
    }

    public static class MessageBoxR
    {
        public static MessageBoxResult ConfirmGlobal(string message, string title, MessageBoxButton button = MessageBoxButton.OK, MessageBoxType type = MessageBoxType.Info)
        {
            return MessageBox.Show(message, title, button, type == MessageBoxType.Success ? MessageBoxImage.Information : MessageBoxImage.None);
        }
    }

    /// <summary>
    /// A small window with one line of text that stays up while work goes on.
    /// </summary>
    public class Loading : Window
    {
        private readonly TextBlock text = new TextBlock { Margin = new Thickness(20) };

        public static Loading ShowLoading(Window owner, string title, string message)
        {
            var loading = new Loading { Owner = owner, Title = title ?? "", SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            loading.Content = loading.text;
            loading.text.Text = message;
            loading.Show();
            return loading;
        }

        public static void UpdateMessage(Loading loading, string message)
        {
            loading.text.Text = message;
        }

        public static void Close(Loading loading)
        {
            loading?.Close();
        }
    }
}
