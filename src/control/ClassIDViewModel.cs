/*
 * Holds the class list as ClassIDItem entries, each with an ID, a display brush, a name and a
 * selected flag. Every setter raises its property change, so bound views update.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace LabelImge.control
{
    public class ClassIDViewModel : ObservableObject
    {
        private ObservableCollection<ClassIDItem> categories;

        /// <summary>
        /// The list starts empty rather than null, so bindings and Add calls work before any class
        /// is loaded.
        /// </summary>
        public ClassIDViewModel()
        {
            Categories = new ObservableCollection<ClassIDItem>();
        }

        public ObservableCollection<ClassIDItem> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        /// <summary>
        /// Has the same fields as Item. Each setter stores the value and notifies, with no check on
        /// range or duplicates.
        /// </summary>
        public class ClassIDItem: ObservableObject
        {
            private int id;
            private Brush foreground;
            private string className;
            private bool selectClass;

            public int Id
            {
                get { return id; }
                set { id = value; RaisePropertyChanged(()=>Id); }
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
}
