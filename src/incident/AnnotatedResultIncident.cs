/*
 * Routes annotation-panel messages to the drawing control and keeps each image's polygon list,
 * label names and saved record in step. AnnotatedResult_Executed dispatches on the message text.
 * Switching images rebuilds the polygons from the image's stored record through JsonToDraw, and
 * double-clicking a tag opens a class-picking dialog through MouseDoubleClick. ChangeTag later
 * applies the class ticked in that dialog, so it needs MouseDoubleClick to have created the dialog
 * first. SaveTag writes the category list to isat.yaml and the current image's polygons to a JSON
 * file beside the image, then keeps both on the image so JsonToDraw can redraw from them. cvDraws
 * and LabelName are parallel lists, both indexed by a tag's cvPolygonsIndex.
 */
using GalaSoft.MvvmLight.CommandWpf;
using LabelImge.control;
using LabelImge.HelperTools;
using LabelImge.Json;
using LabelImge.view;
using Newtonsoft.Json;
using OpenCvSharp;
using static OpenCvSharp.CvDrawObj;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using Color = System.Drawing.Color;
using ImageInfo = LabelImge.control.ImageInfo;

namespace LabelImge.incident
{
    public static class AnnotatedResultIncident
    {
        /// <summary>
        /// Main执行的操作
        /// </summary>
        /// <param name="e"></param>
        /// <param name="mainWindow"></param>
        /// <param name="cvControl"></param>
        public static void AnnotatedResult_Executed(ModelEventArgs e, MainWindow mainWindow, CvControl cvControl)
        {
            // Every branch works on this one view model, whose SeletedImageInfo supplies the
            // drawings handed to the control.
            AnnotatedResultViewModel annotatedR = mainWindow.AnnotatedResult.ViewModel;
            // A message that matches no case falls through the switch and does nothing.
            switch (e.Message)
            {
                case "显示图片":
                    cvControl.DispImage(e.image);
                    break;
                case "切换图片":
                    // JsonToDraw needs SeletedImageInfo and its JsonPara.Labels to be non-null,
                    // because it reads them before any check.
                    JsonToDraw(annotatedR.SeletedImageInfo);
                    // Replace is given the rebuilt list, so the control shows the newly selected
                    // image's polygons rather than the previous image's.
                    cvControl.Replace(annotatedR.SeletedImageInfo.cvDraws);
                    break;
                // This case and the next only hand the current drawing list back to the control so
                // it repaints; no drawing is changed here.
                case "显示标签":
                    cvControl.Replace(annotatedR.SeletedImageInfo.cvDraws);
                    break;
                case "选中标签":
                    cvControl.Replace(annotatedR.SeletedImageInfo.cvDraws);
                    break;
                case "双击标签":
                    MouseDoubleClick(mainWindow.ClassID.ClassIDViewModel, mainWindow.AnnotatedResult, e.tagInfo);
                    break;
                case "更改标签":
                    ChangeTag(annotatedR, mainWindow.AnnotatedResult, e.tagInfo);
                    break;
                case "保存标签":
                    SaveTag(annotatedR, mainWindow.ClassID.ClassIDViewModel);
                    break;
                case "获取焦点":
                    mainWindow.Focus();
                    break;
                // This is the same cancel as the toolbar's 标注取消 and the Escape key. The polygon
                // still being built is ended, then removed together with the label name at the
                // same index, so cvDraws and LabelName stay parallel.
                case "标注取消":
                    if (annotatedR.SeletedImageInfo != null)
                    {
                        if (MeanIconIncident.IsDraw(annotatedR.SeletedImageInfo.cvDraws, out int selectIndex))//检查是否已经绘制过
                        {
                            CvDrawPolygon cvDrawPolygon = annotatedR.SeletedImageInfo.cvDraws[selectIndex] as CvDrawPolygon;
                            cvDrawPolygon.EndBuildingPoints();
                            mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws.Remove(cvDrawPolygon);//把取消的舍弃
                            mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.LabelName.RemoveAt(selectIndex);
                            mainWindow.AnnotatedResult.ViewModel.ChangeDraw();
                            cvControl.Replace(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 双击事件
        /// </summary>
        /// <param name="classIDViewModel"></param>
        /// <param name="annotatedResult"></param>
        /// <param name="tagInfo"></param>
        public static void MouseDoubleClick(ClassIDViewModel classIDViewModel, AnnotatedResult annotatedResult, TagInfo tagInfo)
        {
            // The dialog opens for a clicked tag or, when no tag is given, only if bulk class
            // change (AllConverterClass) is set; otherwise a double-click does nothing.
            if (tagInfo != null || annotatedResult.ViewModel.AllConverterClass)
            {
                // A new dialog is built on every call, and ChangeTag later reads its
                // CategoriesChange, so ChangeTag must not run before this method has.
                annotatedResult.changeClassWindow = new ChangeClassWindow();
                annotatedResult.changeClassWindow.Topmost = true;
                annotatedResult.changeClassWindow.changeClassWindowViewModel.makeSure += annotatedResult.ChangeClassWindowViewModel_makeSure;
                // The tag being edited is kept on the panel; it is null in bulk mode.
                annotatedResult.editedTag = tagInfo;
                // Categories are copied into fresh Item objects, so ticking a class in the dialog
                // does not change SelectClass on the main class list.
                annotatedResult.changeClassWindow.changeClassWindowViewModel.CategoriesChange = new System.Collections.ObjectModel.ObservableCollection<Item>();
                foreach (var classes in classIDViewModel.Categories)
                {
                    Item item = new Item() { ClassName = classes.ClassName, Foreground = classes.Foreground, Id = classes.Id, SelectClass = classes.SelectClass };
                    annotatedResult.changeClassWindow.changeClassWindowViewModel.CategoriesChange.Add(item);
                }

                // Only the class whose name matches the tag's Description is preselected; in bulk
                // mode, or when no name matches, every class starts unticked. Example: tag dog
                // among cat, dog and bird ticks only dog.
                foreach (var classes in annotatedResult.changeClassWindow.changeClassWindowViewModel.CategoriesChange)
                {
                    if (tagInfo != null && classes.ClassName == tagInfo.Description)
                    {
                        classes.SelectClass = true;
                    }
                    else
                    {
                        classes.SelectClass = false;
                    }
                }
                // The dialog is modal, so this call returns only after it is closed; bulk mode
                // ends with it, confirmed or not.
                annotatedResult.changeClassWindow.ShowDialog();
                annotatedResult.ViewModel.AllConverterClass = false;
            }
        }

        /// <summary>
        /// 标签类别更改方法
        /// </summary>
        /// <param name="annotatedResultViewModel"></param>
        /// <param name="annotatedResult"></param>
        /// <param name="tagInfo"></param>
        public static void ChangeTag(AnnotatedResultViewModel annotatedResultViewModel, AnnotatedResult annotatedResult, TagInfo tagInfo)
        {
            // Takes the first ticked class in the dialog; any later ticked entries are ignored.
            Item item = null;
            foreach (var classes in annotatedResult.changeClassWindow.changeClassWindowViewModel.CategoriesChange)
            {
                if (classes.SelectClass)
                {
                    item = classes;
                    break;
                }
            }

            // There are three modes. Multi-selection (SetArry without bulk) relabels every tag
            // flagged SetClass, bulk (AllConverterClass) relabels every polygon of every image,
            // and otherwise only the given tag changes.
            if (!annotatedResultViewModel.AllConverterClass && annotatedResultViewModel.SetArry)
            {
                foreach (var tag in annotatedResultViewModel.TagInfoss)
                {
                    if (tag.SetClass)
                    {
                        tag.LabelBackground = item.Foreground;
                        tag.Description = item.ClassName;
                        // The tag's cvPolygonsIndex addresses both cvDraws and LabelName, so the
                        // polygon and its label name change together.
                        CvDrawPolygon cvDrawPolygon = annotatedResultViewModel.SeletedImageInfo.cvDraws[tag.cvPolygonsIndex] as CvDrawPolygon;
                        annotatedResultViewModel.SeletedImageInfo.LabelName[tag.cvPolygonsIndex] = tag.Description;
                        // Only a solid brush gives a single colour; with any other brush the
                        // polygon keeps its old colour while its name still changes.
                        SolidColorBrush solidColorBrush = tag.LabelBackground as SolidColorBrush;
                        if (solidColorBrush != null)
                        {
                            System.Windows.Media.Color color = solidColorBrush.Color;
                            // WPF and System.Drawing colours are copied channel by channel, so
                            // A=255, R=0, G=128, B=255 stays the same in both types.
                            Color drawingColor = Color.FromArgb(color.A, color.R, color.G, color.B);
                            cvDrawPolygon.ChangeColor(drawingColor);
                        }
                    }
                }
            }
            else if (annotatedResultViewModel.AllConverterClass)
            {
                // Every polygon in every loaded image gets the chosen class name and colour,
                // whatever its old class was.
                foreach (var imageInfo in annotatedResultViewModel.ImageInfos)
                {
                    for (int i = 0; i < imageInfo.cvDraws.Count; i++)
                    {
                        CvDrawPolygon cvDrawPolygon = imageInfo.cvDraws[i] as CvDrawPolygon;
                        SolidColorBrush solidColorBrush = item.Foreground as SolidColorBrush;
                        if (solidColorBrush != null)
                        {
                            System.Windows.Media.Color color = solidColorBrush.Color;
                            Color drawingColor = Color.FromArgb(color.A, color.R, color.G, color.B);
                            cvDrawPolygon.ChangeColor(drawingColor);
                        }
                        imageInfo.LabelName[i] = item.ClassName;
                    }
                    // An image with a record is redrawn from it when shown, so the record is
                    // rebuilt from its drawings as 保存 builds it.
                    if (imageInfo.JsonPara.imageData != null)
                        imageInfo.JsonPara.imageData = Tools.SetJson(new ImageData(), imageInfo);
                }
                // Selecting the first image afterwards makes the panel show a relabelled image;
                // with no images loaded, the selection is left as it is.
                if (annotatedResultViewModel.ImageInfos.Count != 0)
                    annotatedResultViewModel.SeletedImageInfo = annotatedResultViewModel.ImageInfos[0];
                // Clearing the flag ends bulk mode, so the next dialog relabels a single tag
                // again.
                annotatedResultViewModel.AllConverterClass = false;
            }
            else
            {
                tagInfo.LabelBackground = item.Foreground;
                tagInfo.Description = item.ClassName;
                // Assigning SelectedTagInfo again makes the edited tag the selected one in the
                // view model.
                annotatedResultViewModel.SelectedTagInfo = tagInfo;
                CvDrawPolygon cvDrawPolygon = annotatedResultViewModel.SeletedImageInfo.cvDraws[tagInfo.cvPolygonsIndex] as CvDrawPolygon;
                annotatedResultViewModel.SeletedImageInfo.LabelName[tagInfo.cvPolygonsIndex] = tagInfo.Description;
                SolidColorBrush solidColorBrush = tagInfo.LabelBackground as SolidColorBrush;
                if (solidColorBrush != null)
                {
                    System.Windows.Media.Color color = solidColorBrush.Color;
                    Color drawingColor = Color.FromArgb(color.A, color.R, color.G, color.B);
                    cvDrawPolygon.ChangeColor(drawingColor);
                }
            }
        }

        /// <summary>
        /// 保存标签按钮
        /// </summary>
        /// <param name="annotatedResultViewModel"></param>
        /// <param name="classIDViewModel"></param>
        public static void SaveTag(AnnotatedResultViewModel annotatedResultViewModel, ClassIDViewModel classIDViewModel)
        {
            // Tools.SetJson fills this record from the image's drawings; its info.folder and
            // info.name decide where both files are written.
            ImageData imageData = new ImageData();
            // With no image selected, nothing is written.
            if (annotatedResultViewModel.SeletedImageInfo != null)
            {
                //根据绘制情况生成json文件
                imageData = Tools.SetJson(imageData, annotatedResultViewModel.SeletedImageInfo);
                if (annotatedResultViewModel.SeletedImageInfo.JsonPara == null)
                {
                    // JsonPara is created here so the assignments at the end of this method have
                    // an object to fill.
                    annotatedResultViewModel.SeletedImageInfo.JsonPara = new JsonPara();
                }
            
                //生成isat.yaml
                var serializer = new SerializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();
                // isat.yaml is shared by the whole folder and is overwritten on every save with
                // the full current category list.
                string yamlPath = Path.Combine(imageData.info.folder, "isat.yaml");
                LabelCollection labelCollection = new LabelCollection();
                labelCollection.Label = new List<Label>();
                foreach (var classes in classIDViewModel.Categories)
                {
                    // The colour is stored as the brush's ToString text, which JsonToDraw later
                    // reads back through label.Color.
                    labelCollection.Label.Add(new Label() { ColorString = classes.Foreground.ToString(), Name = classes.ClassName });
                }
                //yaml序列化
                var yaml = serializer.Serialize(labelCollection);
                File.WriteAllText(yamlPath, yaml);

                //生成json文件
                string json = JsonConvert.SerializeObject(imageData, Formatting.Indented);
                string fullPath = Path.Combine(imageData.info.folder, imageData.info.name);
                // The JSON file sits beside the image with its extension replaced: image cat.png
                // in folder D gives D/cat.json.
                string path = Path.Combine(imageData.info.folder, Path.GetFileNameWithoutExtension(fullPath) + ".json");
                File.WriteAllText(path, json);

                // Keeping the saved record and labels on the image lets JsonToDraw rebuild the
                // same polygons when this image is shown again, without reading the files.
                annotatedResultViewModel.SeletedImageInfo.JsonPara.imageData = imageData;
                annotatedResultViewModel.SeletedImageInfo.JsonPara.Labels = labelCollection;
            }
        }

        /// <summary>
        /// 转换Json成绘图
        /// </summary>
        /// <param name="imageInfo"></param>
        private static void JsonToDraw(ImageInfo imageInfo)
        {
            // Maps each category name to its drawing colour, built from the label list saved with
            // the image.
            Dictionary<string, Color> categoryColors = new Dictionary<string, Color>();
            List<Label> labels = imageInfo.JsonPara.Labels.Label;
            if (categoryColors.Count == 0)
            {
                foreach (var label in labels)
                {
                    Color color = Color.FromArgb(label.Color.Color.A,
                                                   label.Color.Color.R,
                                                   label.Color.Color.G,
                                                   label.Color.Color.B
                                                   );
                    // A label name that appears twice makes Dictionary.Add throw, so names in the
                    // list must be unique.
                    categoryColors.Add(label.Name, color);
                }
            }

            // Without a saved record, the image's existing drawings are left untouched.
            if (imageInfo.JsonPara.imageData != null)
            {
                List<ObjectInfo> objects = imageInfo.JsonPara.imageData.objects;
                // Both lists are cleared together, so the rebuilt polygons and names start at
                // index 0 and stay parallel.
                imageInfo.cvDraws.Clear();
                imageInfo.LabelName.Clear();
                foreach (ObjectInfo objectInfo in objects)
                {
                    List<CvPoint> cvPoints = new List<CvPoint>();
                    foreach (List<double> point in objectInfo.segmentation)
                    {
                        // Only entries with exactly two numbers become points and others are
                        // skipped, so [[10,20],[30],[40,50]] yields two points.
                        if (point.Count == 2)
                        {
                            double x = point[0];
                            double y = point[1];
                            cvPoints.Add(new CvPoint(x, y));
                        }
                    }

                    CvDrawPolygon cvDrawPolygon = new CvDrawPolygon(cvPoints);

                    // A category missing from the label list is drawn black and named
                    // __background__.
                    if (categoryColors.TryGetValue(objectInfo.category, out Color drawingColor))
                    {
                        cvDrawPolygon.ChangeColor(drawingColor);
                        imageInfo.LabelName.Add(objectInfo.category);
                    }
                    else
                    {
                        cvDrawPolygon.ChangeColor(Color.Black);
                        imageInfo.LabelName.Add("__background__");
                    }

                    // The id equals the polygon's index in cvDraws because the list was cleared
                    // before the loop; polygon events report this id, and it is matched against a
                    // tag's cvPolygonsIndex.
                    cvDrawPolygon.Changeid(imageInfo.cvDraws.Count());
                    cvDrawPolygon.Verify += MeanIconIncident.CvDrawPolygon_Verify;//绑定验证和事件
                    imageInfo.cvDraws.Add(cvDrawPolygon);
                }
            }
        }
    }
}
