// Stand-in for Ookii.Dialogs' folder dialog (not served): hands on to the WinForms FolderBrowserDialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = SelectedPath ?? "" })
            {
                DialogResult result = dialog.ShowDialog();
                SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
