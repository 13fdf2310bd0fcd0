/*
 * Wires the main window's views to their handlers. On construction it places one shared CvControl
 * in the window's host and subscribes to events from the icon bar, menu, settings window,
 * annotation list, AI window and keyboard. Each event is forwarded to a static incident class
 * together with the window and that CvControl. When the settings window verifies its categories,
 * the class list is rebuilt and a matching LabelCollection is built. RefreshClass then recolors
 * every drawn polygon, and the labels are saved as isat.yaml in the current image folder.
 */
using GalaSoft.MvvmLight.Messaging;
using LabelImge.control;
using LabelImge.incident;
using LabelImge.Json;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
 
namespace LabelImge
{
	public class LabelImageBase
    {
        MainWindow MainWindow;
        /// <summary>
        /// The one drawing surface all handlers receive. Init makes it the host's child, so the
        /// handlers draw on the visible control.
        /// </summary>
        CvControl cvControl = new CvControl();    
        public LabelImageBase(MainWindow mainWindow)
        {
            MainWindow = mainWindow;
            // PreviewKeyDown tunnels, so key presses reach the handler before focused child
            // controls handle them.
            MainWindow.PreviewKeyDown += new KeyEventHandler(MainWindow_KeyDown);
            Init(); 
        }
        public void Init()
        {
            MainWindow.imagehost.Child = cvControl;

            MainWindow.MeanIcon.MeanIconViewModel.DrawExecuted += MeanIcon_Executed;
            MainWindow.Means.MenuViewModel.setWindowsViewModel.Verify += MeanViewModel_Verify;
            MainWindow.Means.MenuViewModel.MenuExecuted += Mean_Executed;
            MainWindow.AnnotatedResult.ViewModel.AnnotatedResultExecuted += AnnotatedResult_Executed;
            // This is the view's own double-click and change-class event. It goes to the same
            // handler as the view model's event, and the message in the args tells the cases
            // apart.
            MainWindow.AnnotatedResult.MouseDoubleClick += AnnotatedResult_Executed;
            // The AI window's view model is a static field, so this subscription also covers AI
            // windows opened later.
            view.AI_Window.aI_WindowsViewMode.AI_WindowsExecuted += Mean_Executed;
        }

        private void MeanIcon_Executed(object sender, ModelEventArgs e)
        {
            MeanIconIncident.MeanIcon_Executed(e, MainWindow,cvControl);
        }


        private void Mean_Executed(object sender, ModelEventArgs e)
        {
            MeanIncident.Mean_Executed(e, MainWindow,cvControl);
        }

        private void AnnotatedResult_Executed(object sender, ModelEventArgs e)
        {
            AnnotatedResultIncident.AnnotatedResult_Executed(e, MainWindow,cvControl);
        }

        private void MeanViewModel_Verify(object sender, EventArgs e)
        {
            // Rebuilds the class list from scratch so deleted categories disappear. Every rebuilt
            // class starts selected.
            MainWindow.ClassID.ClassIDViewModel.Categories = new ObservableCollection<ClassIDViewModel.ClassIDItem>();
            LabelCollection label = new LabelCollection { Label = new List<Json.Label>() ,};
            foreach (CategoryViewModel item in MainWindow.Means.MenuViewModel.setWindowsViewModel.Categories)
            {
                MainWindow.ClassID.ClassIDViewModel.Categories.Add(new ClassIDViewModel.ClassIDItem()
                {
                    ClassName = item.TagName,
                    Foreground = item.Background,
                    SelectClass = true,
                    Id = item.Id
                });
                // For a SolidColorBrush, ToString gives a hex string like "#FFRRGGBB", which
                // Label.Color can parse back.
                label.Label.Add(new Json.Label() { ColorString = item.Background.ToString(), Name = item.TagName });
            }
            // Runs before saving, so every loaded image refers to the same label collection that
            // gets written to disk.
            RefreshClass(MainWindow.ClassID.ClassIDViewModel.Categories, MainWindow.AnnotatedResult.ViewModel,label);

            AnnotatedResultViewModel annotatedResultViewModel = MainWindow.AnnotatedResult.ViewModel;
            // Without an image folder no YAML is written, but the class list and the recoloring
            // above have already taken effect.
            if (annotatedResultViewModel.ImageFolder != null)
            {
              
                string path = Path.Combine(annotatedResultViewModel.ImageFolder, "isat.yaml");
                // The Label members carry explicit aliases that skip the naming convention, so the
                // file holds "label" entries with "color" and "name" keys.
                var serializer = new YamlDotNet.Serialization.SerializerBuilder().WithNamingConvention(YamlDotNet.Serialization.NamingConventions.CamelCaseNamingConvention.Instance).Build();
                var result = serializer.Serialize(label);
                // Overwrites any existing isat.yaml in the folder.
                File.WriteAllText(path, result);
            }    
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            KeyDownIncident.KeyDown_Executed(e, MainWindow,cvControl);
        }
        /// <summary>
        /// For each loaded image, assigns the labels and checks every polygon's label name against
        /// the current class names. An unknown name turns the polygon black and renames it
        /// "__background__". A known name takes the class color. Example: with classes {cat: red},
        /// polygons labeled cat and dog become red and black, and dog becomes "__background__". The
        /// selected image is handled the same way once, followed by a redraw.
        /// </summary>
        public static void RefreshClass(ObservableCollection<ClassIDViewModel.ClassIDItem> items, AnnotatedResultViewModel annotatedResultViewModel,Json.LabelCollection labels)
        {
            // Ensures the selected image is recolored and redrawn only once, on the first pass
            // through the loop.
            bool firstPass = true;
            // With no images loaded, nothing is recolored, not even the selected image.
            if (annotatedResultViewModel.ImageInfos == null)
                return;
            foreach (control.ImageInfo imageInfo in annotatedResultViewModel.ImageInfos)
            {
                imageInfo.JsonPara.Labels = labels;
                List<string> list = new List<string>();
                Dictionary<string, System.Drawing.Color> dictionary = new Dictionary<string, System.Drawing.Color>();
                for (int i = 0; i < items.Count; i++)
                {
                    list.Add(items[i].ClassName);
                    // Only classes with a solid brush get a color entry. Other classes still count
                    // as known names, but they have no color.
                    if (items[i].Foreground is SolidColorBrush solidColorBrush)
                    {
                        System.Windows.Media.Color color = solidColorBrush.Color;
                        // Copies the WPF color channel by channel, alpha included, because
                        // polygons take System.Drawing colors.
                        var drawingColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                        // Two classes with the same name make Dictionary.Add throw.
                        dictionary.Add(items[i].ClassName, drawingColor);
                    }
                }
                if (firstPass && annotatedResultViewModel.SeletedImageInfo != null)
                {
                   
                    // LabelName and cvDraws are parallel: the name at index i belongs to the shape
                    // at cvDraws[i].
                    for (int i = 0; i < annotatedResultViewModel.SeletedImageInfo.LabelName.Count; i++)
                    {
                        if (!list.Contains(annotatedResultViewModel.SeletedImageInfo.LabelName[i]))
                        {
                            CvDrawObj.CvDrawPolygon cvDrawPolygon = annotatedResultViewModel.SeletedImageInfo.cvDraws[i] as CvDrawObj.CvDrawPolygon;
                            cvDrawPolygon.ChangeColor(System.Drawing.Color.Black);
                            annotatedResultViewModel.SeletedImageInfo.LabelName[i] = "__background__";
                        }
                        else
                        {
                            CvDrawObj.CvDrawPolygon cvDrawPolygon = annotatedResultViewModel.SeletedImageInfo.cvDraws[i] as CvDrawObj.CvDrawPolygon;
                            // A known class without a solid brush is missing from the dictionary.
                            // TryGetValue then yields the default Color, which has ARGB 0.
                            dictionary.TryGetValue(annotatedResultViewModel.SeletedImageInfo.LabelName[i], out System.Drawing.Color color);
                            cvDrawPolygon.ChangeColor(color);
                        }
                    }
                    firstPass = false;
                    // Redraws the displayed image so the new colors show.
                    annotatedResultViewModel.ChangeDraw(); 
                }
                // The same rule applies to every image in the collection.
                for (int i = 0; i < imageInfo.LabelName.Count; i++)
                {
                    if (!list.Contains(imageInfo.LabelName[i]))
                    {
                        CvDrawObj.CvDrawPolygon cvDrawPolygon = imageInfo.cvDraws[i] as CvDrawObj.CvDrawPolygon;
                        cvDrawPolygon.ChangeColor(System.Drawing.Color.Black);
                        imageInfo.LabelName[i] = "__background__";
                    }
                    else
                    {
                        CvDrawObj.CvDrawPolygon cvDrawPolygon = imageInfo.cvDraws[i] as CvDrawObj.CvDrawPolygon;
                        dictionary.TryGetValue(imageInfo.LabelName[i], out System.Drawing.Color color);
                        cvDrawPolygon.ChangeColor(color);
                    }
                }
            }
        }
    }
}
