/*
 * Holds one label category for binding: its name, Id and brush, plus a flag, with each setter
 * raising a change notification. Deletion is not done here: Del only raises RequestDelete, and the
 * subscribed owner removes the entry. SelectColor opens a color picker and, on OK, converts the
 * chosen color into a new brush.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LabelImge.control;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Media;

namespace LabelImge.control
{
    public class CategoryViewModel : ObservableObject {
        public event EventHandler RequestDelete;
        private string _tagName;
        private int id;
        private System.Windows.Media.SolidColorBrush _background;
        /// <summary>
        /// Defaults to true; SetWindowsViewModel sets it to false only for the first entry, the one
        /// with Id 0.
        /// </summary>
        private bool isBackground=true;

        public bool IsBackground {
            get => isBackground;
            set {
                isBackground = value;
                RaisePropertyChanged(()=>IsBackground);
            }
        }

        public RelayCommand SelectColor {
            // A new command object is built on every read of the property, so the dialog logic
            // holds no state between calls.
            get => new RelayCommand(() => {
                System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    System.Drawing.Color winformsColor = colorDialog.Color;
                    // The dialog returns a System.Drawing.Color, so its A, R, G and B bytes are
                    // copied into a WPF Color to build the brush.
                    System.Windows.Media.Color mediaColor = System.Windows.Media.Color.FromArgb(winformsColor.A, winformsColor.R, winformsColor.G, winformsColor.B);
                    // Going through the property setter raises the Background notification, so
                    // bound views repaint; a cancelled dialog leaves the brush unchanged.
                    Background = new System.Windows.Media.SolidColorBrush(mediaColor);
                }
            });
        }

        public RelayCommand Del {
            get => new RelayCommand(() => {
                OnRequestDelete();

            });
        }
        private void OnRequestDelete() {
            RequestDelete?.Invoke(this, EventArgs.Empty);
        }
        public string TagName {
            get => _tagName;
            set {
                _tagName = value;
                RaisePropertyChanged(() => TagName);
            }
        }
        public SolidColorBrush Background { 
            get => _background;
            set {
                _background = value;
                RaisePropertyChanged(() => Background);
            }
        }
        public int Id {
            get => id; 
            set { 
                id = value;
                RaisePropertyChanged(() => Id);
            }
        }
    }
}
