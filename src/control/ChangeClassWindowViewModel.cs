/*
 * Backs the class-change window. CategoriesChange holds the classes to choose from, and the
 * MakeSure command raises makeSure with the "更改标签" message so the owner can apply the choice.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;

namespace LabelImge.control
{
    public class ChangeClassWindowViewModel : ObservableObject
    {
        private ObservableCollection<Item> categoriesChange;
        public event EventHandler<ModelEventArgs> makeSure;
        public RelayCommand MakeSure
        {
            // A new command is built on each read, and it always runs.
            get => new RelayCommand(() =>
            {
                var Message = functionalAnnotatedResultCategory.更改标签.ToString();
                makeSure?.Invoke(this, new ModelEventArgs(Message));
            });
        }
        public ObservableCollection<Item> CategoriesChange
        {
            get { return categoriesChange; }
            set
            {
                categoriesChange = value;
                RaisePropertyChanged(() => CategoriesChange);
            }
        }
    }
}
