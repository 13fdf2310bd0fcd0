/*
 * Bindable class entry with an ID, a display brush, a name and a selected flag. Each setter stores
 * the value and raises its property change without validation.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace LabelImge.control
{
    public class Item : ObservableObject
    {
        private int id;
        private Brush foreground;
        private string className;
        private bool selectClass;

        public int Id
        {
            get { return id; }
            set { id = value; RaisePropertyChanged(() => Id); }
        }

        public Brush Foreground
        {
            get { return foreground; }
            set { foreground = value; RaisePropertyChanged(() => Foreground); }
        }

        public string ClassName
        {
            get { return className; }
            set
            {
                className = value;
                RaisePropertyChanged(() => ClassName);
            }
        }
        public bool SelectClass
        {
            get { return selectClass; }
            set
            {
                selectClass = value;
                RaisePropertyChanged(() => SelectClass);
            }
        }
    }
}
