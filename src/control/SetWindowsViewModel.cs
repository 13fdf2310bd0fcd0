/*
 * Backs a settings window that edits the list of label categories. A CollectionChanged handler
 * subscribes to RequestDelete on each entry added to Categories and unsubscribes from removed
 * ones, so an entry's delete command removes it from this list. ChangeSetWindows rebuilds the list
 * from a LabelCollection and raises Verify, GetLabel turns the list back into a LabelCollection,
 * and MakeSure raises Verify and then RequestClose. The entry at Id 0 serves as the background
 * class, with IsBackground false.
 */
using LabelImge.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Drawing;

namespace LabelImge.control
{
    public class SetWindowsViewModel:ObservableObject {
        public event EventHandler Verify;
        public event EventHandler RequestClose;

        /// <summary>
        /// Assigning through the setter does not attach the CollectionChanged handler; the
        /// constructor and ChangeSetWindows attach it themselves after assigning.
        /// </summary>
        private ObservableCollection<CategoryViewModel> _categories;
        public ObservableCollection<CategoryViewModel> Categories {
            get => _categories;
            set {
                _categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        private string _addTagName;
        public string AddTagName {
            get => _addTagName;
            set {
                _addTagName = value;
                RaisePropertyChanged(() => AddTagName);
            }
        }

        private System.Windows.Media.SolidColorBrush _addBackground;
        public System.Windows.Media.SolidColorBrush AddBackground {
            get => _addBackground;
            set {
                _addBackground = value;
                RaisePropertyChanged(() => AddBackground);
            }
        }
        public RelayCommand AddSelectColor {
            get => new RelayCommand(() => {
                System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    System.Drawing.Color winformsColor = colorDialog.Color;
                    // Same conversion as in CategoryViewModel.SelectColor: the dialog's ARGB bytes
                    // become a WPF Color wrapped in a new brush.
                    System.Windows.Media.Color mediaColor = System.Windows.Media.Color.FromArgb(winformsColor.A, winformsColor.R, winformsColor.G, winformsColor.B);
                    AddBackground = new SolidColorBrush(mediaColor);

                }
            });
        }
        /// <summary>
        /// The new class takes one more than the highest Id as both Id and name suffix, e.g. with
        /// Ids 0, 1 and 2 it becomes "Class3" with Id 3, so neither repeats after a deletion.
        /// </summary>
        public RelayCommand AddClass {
            get => new RelayCommand(() => {
                // On an empty list, DefaultIfEmpty supplies 0, so the first class gets Id 0 and
                // the name Class0.
                int id = Categories.Select(c => c.Id + 1).DefaultIfEmpty(0).Max();
                // Adding raises CollectionChanged, which hooks the new entry's RequestDelete;
                // IsBackground keeps its default of true.
                Categories.Add(new CategoryViewModel() {
                    Background = System.Windows.Media.Brushes.Green,
                    TagName = "Class" + id.ToString(),
                    Id = id

                });
            });
        }

        public RelayCommand MakeSure {
            get => new RelayCommand(() => {
                // Verify is raised before RequestClose, so its handlers run before any close
                // request is made.
                Verify?.Invoke(this, EventArgs.Empty);
                RequestClose?.Invoke(this, EventArgs.Empty);
            });
        }

        public SetWindowsViewModel() {
            // Starts with one black entry named Background at Id 0.
            Categories = new ObservableCollection<CategoryViewModel> { new CategoryViewModel(){ 
                    Background = System.Windows.Media.Brushes.Black,Id=0, TagName="Background", IsBackground=false
                }
            };
          
            // The handler is attached after the initializer has added the default entry, so that
            // entry's RequestDelete has no subscriber from this class.
            Categories.CollectionChanged += Categories_CollectionChanged;
        }
        /// <summary>
        /// 传入json参数形成设置界面
        /// </summary>
        /// <param name="labelCollection"></param>
        public void ChangeSetWindows(LabelCollection labelCollection) {
            // A null argument leaves the current list in place and raises no Verify.
            if (labelCollection != null) {
                Categories = new ObservableCollection<CategoryViewModel>();
                // The handler is attached before the loop, so each entry added below gets its
                // RequestDelete hooked.
                Categories.CollectionChanged += Categories_CollectionChanged;
                // Ids follow list position, so n labels get Ids 0 to n-1, whatever Ids they had
                // before; only index 0 is marked IsBackground false.
                for (int i = 0; i < labelCollection.Label.Count; i++) {
                    if (i==0)
                        Categories.Add(new CategoryViewModel() {
                            Id = i,
                            Background= labelCollection.Label[i].Color,
                            TagName = labelCollection.Label[i].Name,
                            IsBackground=false
                        });
                    else
                         Categories.Add(new CategoryViewModel() {
                            Id = i,
                            Background = labelCollection.Label[i].Color,
                            TagName = labelCollection.Label[i].Name,
                             IsBackground=true
                         });

                }
                // Raised after the rebuild, the same event MakeSure raises.
                Verify?.Invoke(this, EventArgs.Empty);
            }
        }
        public LabelCollection GetLabel() {
            LabelCollection labelCollection = new LabelCollection();
            try {
                // Id and IsBackground are not stored, so list order carries them; ChangeSetWindows
                // reassigns Ids by position when the list is reloaded.
                labelCollection.Label = new List<Label>();
                foreach (var item in Categories) {
                    // SolidColorBrush.ToString yields the color as hex text, e.g. #FF008000 for
                    // green; a null Background throws here.
                    labelCollection.Label.Add(new Label() {
                        ColorString = item.Background.ToString(),
                        Name = item.TagName
                    }) ;
                }
            } catch (Exception e) {

                // After an error the message is shown and the partly filled collection is still
                // returned.
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
            return labelCollection;
            
        }
        /// <summary>
        /// A Replace change carries both OldItems and NewItems, so the outgoing entry is unhooked
        /// and the incoming one hooked.
        /// </summary>
        private void Categories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.OldItems != null) {
                foreach (CategoryViewModel item in e.OldItems) {
                    item.RequestDelete -= HandleRequestDelete;
                }
            }

            if (e.NewItems != null) {
                foreach (CategoryViewModel item in e.NewItems) {
                    item.RequestDelete += HandleRequestDelete;
                }
            }
        }

        private void HandleRequestDelete(object sender, EventArgs e) {
            
            if (sender is CategoryViewModel viewModel) {
                // Scans from the end and removes the entry with the sender's Id; Ids don't repeat,
                // so that is the sender.
                for (int i = Categories.Count - 1; i >= 0; i--) {
                    if (viewModel.Id == Categories[i].Id) {
                        Categories.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
