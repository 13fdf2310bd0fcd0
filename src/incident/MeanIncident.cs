/*
 * Dispatches menu commands by their message text and carries each one out. Opening an image folder
 * loads or creates isat.yaml, gives that one LabelCollection to every image whose extension is
 * accepted, attaches any saved JSON outlines, shows the first image and rebuilds polygon drawings
 * through ChangeAnnotatedResult. Conversion calls JsonToText for each loaded image, which writes
 * one text line per outline under a labels subfolder. Auto-labelling runs the model on a worker
 * thread and sends progress and redraws back through the UI dispatcher. The image list in the
 * annotated-result view model is the shared state, so a folder must be opened before the other
 * commands have data.
 */
using LabelImge.control;
using LabelImge.HelperTools;
using LabelImge.Json;
using LabelImge.view;
using Newtonsoft.Json;
using OpenCvSharp;
using Ookii.Dialogs.WinForms;
using Rubyer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace LabelImge.incident
{
    public static class MeanIncident
    {
        /// <summary>
        /// Each case matches one exact menu message string; a message that matches no case does
        /// nothing.
        /// </summary>
        public static void Mean_Executed(ModelEventArgs e, MainWindow mainWindow, CvControl cvControl)
        {
            switch (e.Message)
            {
                case "图片文件夹":
                    {
                        var annotatedResult = mainWindow.AnnotatedResult.ViewModel;
                        VistaFolderBrowserDialog vistaFolderBrowserDialog = new VistaFolderBrowserDialog();
                        if (vistaFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The image list is replaced as soon as the dialog is confirmed, so an
                            // empty selected path leaves an empty list and the first-image block
                            // below is skipped.
                            annotatedResult.ImageInfos = new System.Collections.ObjectModel.ObservableCollection<LabelImge.control.ImageInfo>();
                            if (!string.IsNullOrEmpty(vistaFolderBrowserDialog.SelectedPath))
                            {
                                annotatedResult.ImageFolder = vistaFolderBrowserDialog.SelectedPath;
                                var files = Directory.GetFiles(annotatedResult.ImageFolder);

                                // The label list lives beside the images in isat.yaml and is read
                                // and written with camel-case keys.
                                string filePath = System.IO.Path.Combine(annotatedResult.ImageFolder, "isat.yaml");
                                var labelCollection = new LabelCollection();

                                if (File.Exists(filePath))
                                {
                                    var deserializer = new DeserializerBuilder()
                                        .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                        .Build();
                                    string yamlContent = File.ReadAllText(filePath);
                                    labelCollection = deserializer.Deserialize<LabelCollection>(yamlContent);
                                }
                                else
                                {
                                    var serializer = new SerializerBuilder()
                                                        .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                                        .Build();
                                    // A new label file starts with a single black __background__
                                    // entry, so that label gets class number 0 when outlines are
                                    // converted to text.
                                    labelCollection.Label = new List<Label>() { new Label() {
                                        ColorString="#000000",
                                        Name="__background__" } };
                                    var yamlStr = serializer.Serialize(labelCollection);
                                    File.WriteAllText(filePath, yamlStr);
                                }

                                // The settings view model gets the label list before any image is
                                // loaded.
                                ChangeSetWindows(mainWindow.Means.MenuViewModel.setWindowsViewModel, labelCollection);

                                for (int i = 0; i < files.Length; i++)
                                {
                                    var ext = System.IO.Path.GetExtension(files[i]);
                                    // Only files whose extension is in ExtensionList become
                                    // images; the others, including the JSON and YAML files beside
                                    // them, are ignored.
                                    if (annotatedResult.ExtensionList.Contains(ext))
                                    {
                                        // Saved outlines are looked up as a JSON file with the
                                        // same base name in the same folder, e.g. a.png pairs with
                                        // a.json.
                                        string json_path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(files[i]), System.IO.Path.GetFileNameWithoutExtension(files[i]) + ".json");
                                        ImageData imageData = null;
                                        if (File.Exists(json_path))
                                        {
                                            var jsonstr = File.ReadAllText(json_path);
                                            imageData = JsonConvert.DeserializeObject<ImageData>(jsonstr);
                                            // The stored folder is overwritten with the folder
                                            // just opened, so JsonToText later writes label files
                                            // under this folder even if the JSON names another
                                            // one.
                                            imageData.info.folder = annotatedResult.ImageFolder;
                                        }
                                        // Index is taken from the list count before adding, so it
                                        // runs 0, 1, 2 … over accepted images only; every image
                                        // shares the same LabelCollection instance.
                                        var imageInfo = new LabelImge.control.ImageInfo() { ImageName = System.IO.Path.GetFileNameWithoutExtension(files[i]), ImagePath = files[i],
                                            Index=annotatedResult.ImageInfos.Count(),
                                            JsonPara=new JsonPara()
                                            {
                                                imageData = imageData,
                                                Labels=labelCollection
                                            }
                                        };

                                        
                                        annotatedResult.ImageInfos.Add(imageInfo);
                                    }
                                }
                                annotatedResult.index = 0;
                            }
                            if (annotatedResult.ImageInfos.Count > 0)
                            {
                                annotatedResult.image = Cv2.ImRead(annotatedResult.ImageInfos[0].ImagePath, ImreadModes.Unchanged);
                                annotatedResult.ImageWidth = annotatedResult.image.Width;
                                annotatedResult.ImageHeight = annotatedResult.image.Height;
                                // A file that can't be decoded gives an empty image with one channel.
                                annotatedResult.ImageChannel = annotatedResult.image.Channels();
                                annotatedResult.SeletedImageInfo = annotatedResult.ImageInfos[0];
                                annotatedResult.ShowImage(annotatedResult.image);
                                // Progress text starts at 1/N, e.g. 1/25 for 25 images.
                                annotatedResult.ImageProgress = string.Format("{0}/", 1) + annotatedResult.ImageInfos.Count;
                                // Drawings are built only after the first image is selected and
                                // shown; ChangeAnnotatedResult then reselects image 0 and pushes
                                // its polygons to the canvas.
                                ChangeAnnotatedResult(annotatedResult, cvControl);
                            }
                        }
                    }
                    break;
                case "数据转换":
                    // Conversion needs a folder opened first; images without saved outline data
                    // are skipped inside JsonToText.
                    if (mainWindow.AnnotatedResult.ViewModel.ImageInfos != null)
                    {

                        foreach (var v in mainWindow.AnnotatedResult.ViewModel.ImageInfos)
                        {
                            JsonToText(v.JsonPara);
                        }
                        MessageBoxR.ConfirmGlobal("转换完成!!", "", MessageBoxButton.OK, MessageBoxType.Success);
                        mainWindow.Focus();
                    }
                    break;
                case "批量转换":
                    // The batch flag is set on the view model first, then the class-list
                    // double-click handler is reused with the menu item's tag info.
                    mainWindow.AnnotatedResult.ViewModel.AllConverterClass = true;
                    AnnotatedResultIncident.MouseDoubleClick(mainWindow.ClassID.ClassIDViewModel, mainWindow.AnnotatedResult, e.tagInfo);
                    break;
                case "初始化AI":
                    {
                        AiLoad aiLoad = new AiLoad();
                        // The view model is updated before it becomes the dialog's DataContext;
                        // ShowDialog blocks until the dialog closes.
                        mainWindow.Means.MenuViewModel.aILoadViewModel.Update();
                        aiLoad.DataContext = mainWindow.Means.MenuViewModel.aILoadViewModel;
                        aiLoad.Topmost = true;
                        aiLoad.ShowDialog();
                    }
                    break;
                case "智能标注":
                    {
                        Loading loading = null;
                        // Model runs happen on a thread-pool thread so the UI keeps responding;
                        // every touch of the loading window or view model goes through the
                        // dispatcher.
                        Task.Run(() => {
                            try
                            {
                                int runindex = 0;
                                int count = mainWindow.AnnotatedResult.ViewModel.ImageInfos.Count();
                                // Invoke is synchronous, so loading is assigned before the loop
                                // starts and the later updates and Close see it.
                                Application.Current.Dispatcher.Invoke(() => {
                                    loading = Loading.ShowLoading(mainWindow, null, "智能标注中....." + "1/" + count);
                                });

                                foreach (var imageInfo in mainWindow.AnnotatedResult.ViewModel.ImageInfos)
                                {
                                    runindex++;
                                    // Each image is run through the model by path and the returned
                                    // points are turned into outlines for that image; the counter
                                    // was incremented first, so the message reads 1/N after the
                                    // first image.
                                    var points=mainWindow.Means.MenuViewModel.Run(imageInfo.ImagePath);
                                    KeyDownIncident.AItoPoint(imageInfo,points);
                                    // An image with a record is redrawn from it when shown, so the
                                    // record is rebuilt from its drawings as 保存 builds it.
                                    if (imageInfo.JsonPara.imageData != null)
                                        imageInfo.JsonPara.imageData = Tools.SetJson(new ImageData(), imageInfo);
                                    Application.Current.Dispatcher.Invoke(() => {
                                        Loading.UpdateMessage(loading, "智能标注中....." + runindex + "/" + count);
                                    });

                                }
                                // The redraw happens once, after every image has been processed.
                                Application.Current.Dispatcher.Invoke(() => {
                                    Loading.Close(loading);
                                    mainWindow.AnnotatedResult.ViewModel.ChangeDraw();
                                    cvControl.Replace(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws);
                                });

                            }
                            catch (Exception err)
                            {
                                // Any exception stops the remaining images, closes the loading
                                // window and is shown; no redraw follows.
                                Application.Current.Dispatcher.Invoke(() => {
                                    Loading.Close(loading);
                                    LogModule.Log.Error(err.ToString(), true);
                                });
                            }

                        });
                    }
                    break;
                case "新建工程":
                    {
                        VistaFolderBrowserDialog vistaFolderBrowserDialog = new VistaFolderBrowserDialog();
                        if (vistaFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Cancelling the dialog creates no project.
                            AI_WindowsViewMode.CreateAiProject(vistaFolderBrowserDialog.SelectedPath);
                        }
                    }
                    break;
                case "读取工程":
                    {
                        // An existing project becomes the one that 训练 writes into; nothing is created.
                        VistaFolderBrowserDialog vistaFolderBrowserDialog = new VistaFolderBrowserDialog();
                        if (vistaFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            AI_WindowsViewMode.markPath = vistaFolderBrowserDialog.SelectedPath;
                        }
                    }
                    break;
                case "训练":
                    // Hands the current image list, the same collection instance, to the training
                    // window's static view model.
                    LabelImge.view.AI_Window.aI_WindowsViewMode.MarkInfo = mainWindow.AnnotatedResult.ViewModel.ImageInfos;
                    break;
                case "设置":
                    {
                        var annotatedResult = mainWindow.AnnotatedResult.ViewModel;
                        // Does nothing until an image folder has been opened; unlike the folder
                        // case it reloads only the label list, not the images.
                        if (annotatedResult.ImageFolder != null)
                        {
                            string filePath = System.IO.Path.Combine(annotatedResult.ImageFolder, "isat.yaml");
                            var labelCollection = new LabelCollection();

                            if (File.Exists(filePath))
                            {
                                var deserializer = new DeserializerBuilder()
                                    .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                    .Build();
                                string yamlContent = File.ReadAllText(filePath);
                                labelCollection = deserializer.Deserialize<LabelCollection>(yamlContent);
                            }
                            else
                            {
                                var serializer = new SerializerBuilder()
                                                    .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                                    .Build();
                                labelCollection.Label = new List<Label>() { new Label() {
                                        ColorString="#000000",
                                        Name="__background__" } };
                                var yamlStr = serializer.Serialize(labelCollection);
                                File.WriteAllText(filePath, yamlStr);
                            }
                            ChangeSetWindows(mainWindow.Means.MenuViewModel.setWindowsViewModel, labelCollection);
                        }
                    }
                    break;
            }
        }
        public static void ChangeSetWindows(SetWindowsViewModel setWindowsViewModel, LabelCollection labelCollection)
        {
            if (labelCollection != null)
            {
                setWindowsViewModel.ChangeSetWindows(labelCollection);
            }
        }
        /// <summary>
        /// Rebuilds every image's polygon drawings from its saved objects, colours them by label
        /// and shows image 0. It also stores the view model in
        /// MeanIconIncident.annotatedResultViewModel and subscribes each polygon's Verify event to
        /// the handler there.
        /// </summary>
        public static void ChangeAnnotatedResult(AnnotatedResultViewModel annotatedResultViewModel, CvControl cvControl)
        {
            MeanIconIncident.annotatedResultViewModel = annotatedResultViewModel;
            Dictionary<string, System.Drawing.Color> keyValuePairs = new Dictionary<string, System.Drawing.Color>();
            foreach (var v in annotatedResultViewModel.ImageInfos)
            {
                var labels = v.JsonPara.Labels.Label;
                // Colours are taken from the first image's labels only; all images share one label
                // collection, so this covers them all. A duplicate label name would make Add
                // throw.
                if (keyValuePairs.Count == 0)
                {
                    foreach (var label in labels)
                    {
                        var color = System.Drawing.Color.FromArgb(label.Color.Color.A, label.Color.Color.R, label.Color.Color.G, label.Color.Color.B);
                        keyValuePairs.Add(label.Name, color);
                    }
                }

                if (v.JsonPara.imageData != null)
                {
                    var objects = v.JsonPara.imageData.objects;
                    // Existing drawings and names are cleared first so reloading does not
                    // duplicate them; images without saved data keep whatever drawings they
                    // already have.
                    v.cvDraws.Clear();
                    v.LabelName.Clear();
                    foreach (var objectInfo in objects)
                    {
                        List<CvPoint> points = new List<CvPoint>();
                        foreach (var point in objectInfo.segmentation)
                        {
                            // Only points with exactly two coordinates are kept; any other entry
                            // is dropped.
                            if (point.Count == 2)
                            {
                                double x = point[0];
                                double y = point[1];
                                points.Add(new CvPoint(x, y));
                            }
                        }
                        CvDrawObj.CvDrawPolygon polygon = new CvDrawObj.CvDrawPolygon(points);
                        // Unknown categories are drawn black and recorded as __background__;
                        // either way LabelName gets one entry per polygon and stays parallel to
                        // cvDraws.
                        if (keyValuePairs.TryGetValue(objectInfo.category, out var color))
                        {
                            polygon.ChangeColor(color);
                            v.LabelName.Add(objectInfo.category);
                        }
                        else
                        {
                            polygon.ChangeColor(System.Drawing.Color.Black);
                            v.LabelName.Add("__background__");
                        }

                        // The id is the polygon's position in cvDraws, 0 for the first.
                        polygon.Changeid(v.cvDraws.Count());
                        polygon.Verify += MeanIconIncident.CvDrawPolygon_Verify;
                        v.cvDraws.Add(polygon);
                    }
                }
            }
            // An empty list leaves the selection and canvas unchanged.
            if (annotatedResultViewModel.ImageInfos.Count > 0)
            {
                annotatedResultViewModel.SeletedImageInfo = annotatedResultViewModel.ImageInfos[0];
                annotatedResultViewModel.ChangeDraw();
                cvControl.Replace(annotatedResultViewModel.SeletedImageInfo.cvDraws);
            }
        }
        public static void TextoJson(string txtpath)
        {
            string str=System.IO.File.ReadAllText(txtpath);
            string[] values= str.Split(' ');
        }
        /// <summary>
        /// Writes one line per outline: the label's position in the label list, then each point as
        /// x/width and y/height. For label index 1, an image 640 by 480 and points
        /// (320,240),(640,0), the line is 1 0.5 0.5 1 0.
        /// </summary>
        public static void JsonToText(JsonPara jsonPara)
        {
            // Nothing is written when any part is missing, so images without saved outlines get no
            // label file.
            if (jsonPara != null && jsonPara.Labels != null && jsonPara.imageData != null && jsonPara.imageData.objects != null)
            {
                var objects = jsonPara.imageData.objects;
                string str = "";
                int width = jsonPara.imageData.info.width;
                int height = jsonPara.imageData.info.height;
                Dictionary<string, int> classIndexes = new Dictionary<string, int>();
                // Class numbers are list positions; a duplicate label name would make Add throw.
                for (int i = 0; i < jsonPara.Labels.Label.Count; i++)
                {
                    classIndexes.Add(jsonPara.Labels.Label[i].Name, i);
                }
                foreach (var objectInfo in objects)
                {
                    // Objects whose category is not in the label list are left out of the file.
                    if (classIndexes.TryGetValue(objectInfo.category, out var classIndex))
                    {
                        str += classIndex + " ";
                        foreach (var point in objectInfo.segmentation)
                        {
                            // Dividing the double coordinate by the int size gives a fraction,
                            // between 0 and 1 for points inside the image.
                            str += (point[0] / width) + " ";
                            str += (point[1] / height) + " ";
                        }
                        str = str.TrimEnd() + Environment.NewLine;
                    }
                }

                // Files go to a labels subfolder of the stored folder and are named after the
                // image, e.g. folder\labels\a.txt for a.png. An existing file is overwritten, and
                // an image whose objects all have unknown categories still gets an empty file.
                string labelpath = jsonPara.imageData.info.folder+ @"\" + "labels";
                string fileNameWithoutPath = System.IO.Path.Combine(labelpath,
                    System.IO.Path.GetFileNameWithoutExtension(jsonPara.imageData.info.name));
                if (!Directory.Exists(labelpath))
                {
                    Directory.CreateDirectory(labelpath);
                }

                System.IO.File.WriteAllText(fileNameWithoutPath + ".txt",str);
            }
        }
    }
}
