/*
 * Prepares a labelled project for YOLO segmentation training, then runs training and export from a
 * command prompt. CreateAiProject sets the static markPath that every instance shares, creates the
 * images and labels folders and copies preset weights there; TrainAI only logs an error until this
 * has been done. TrainAI writes config.yaml and isat.yaml, then copies each image in MarkInfo with
 * its JSON and with a text label file built by JsonToText. It then clears the previous run folder
 * and starts training in a console on a worker thread. TransLate exports that run's best.pt to
 * ONNX and OpenVINO and waits for both exports to finish.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LabelImge.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Serialization;
using Newtonsoft.Json;
using LogModule;

namespace LabelImge.control
{
    public class AI_WindowsViewMode : ObservableObject
    {
        /// <summary>
        /// These three defaults go into the training command as imgsz, epochs and batch.
        /// </summary>
        private int imageSize = 1200;
        private int trainEpochs = 50;
        private int trainBatch = 12;
        /// <summary>
        /// Static, so the path set by CreateAiProject is seen by every instance; an empty value
        /// means no project has been created.
        /// </summary>
        public static string markPath = "";
        /// <summary>
        /// The class list of the first entry alone names the classes in config.yaml and isat.yaml
        /// for every image written.
        /// </summary>
        public ObservableCollection<ImageInfo> MarkInfo;
        public event EventHandler<ModelEventArgs> AI_WindowsExecuted;
        public int ImageSize
        {
            get { return imageSize; }
            set
            {
                imageSize = value;
                RaisePropertyChanged(() => ImageSize);
            }
        }
        public int TrainEpochs
        {
            get { return trainEpochs; }
            set
            {
                trainEpochs = value;
                RaisePropertyChanged(() => TrainEpochs);
            }
        }
        public int TrainBatch
        {
            get { return trainBatch; }
            set
            {
                trainBatch = value;
                RaisePropertyChanged(() => TrainBatch);
            }
        }
        public RelayCommand TrainAI => new RelayCommand(() =>
            {
                if (markPath == "") {             
                    Log.Error("需要新建工程！！！", true);
                }
                else
                {
                    // The event fires before any file is written, so its handlers run before
                    // MarkInfo is exported.
                    AI_WindowsExecuted?.Invoke(this, new ModelEventArgs("训练"));


                    if (MarkInfo != null && MarkInfo.Count > 0)
                    {
                        // config.yaml points both train and val at the same images folder under
                        // markPath.
                        string path = Path.Combine(markPath, "config.yaml");
                        using (StreamWriter sw = File.CreateText(path))
                        {
                            sw.WriteLine("# Train/val/test sets as 1) dir: path/to/imgs, 2) file: path/to/imgs.txt, or 3) list: [path/to/imgs1, path/to/imgs2, ..]");
                            sw.WriteLine("path: " + markPath);
                            sw.WriteLine("train: images/" );
                            sw.WriteLine("val: images/" );
                            sw.WriteLine("test: # test images (optional)");
                            sw.WriteLine();
                            
                            sw.WriteLine("# Classes");
                            sw.WriteLine("names:");
                            // Position 0 of the label list is written as background instead of
                            // under its own name; with a one-entry list, the loop below adds
                            // nothing.
                            sw.WriteLine("  0: __background__");
                            // Spec问题，标签必须从1开始。
                            // The names follow the label list, whose positions are the class ids of the label files.
                            for (int i = 1; i < MarkInfo[0].JsonPara.Labels.Label.Count; i++)
                            {
                                sw.WriteLine("  " + i.ToString() + ": " + MarkInfo[0].JsonPara.Labels.Label[i].Name);
                            }
                        }
                        var labelCollection = MarkInfo[0].JsonPara.Labels;
                        var serializer = new SerializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();
                        var labelText = serializer.Serialize(labelCollection);
                        // The label collection is serialized with camelCase member names into
                        // images/isat.yaml, beside the copied images.
                        string filePath = Path.Combine(Path.Combine(markPath, "images"), "isat.yaml");
                        File.WriteAllText(filePath, labelText);

                        foreach (var item in MarkInfo)
                        {
                            // 复制图片
                            var newImgPath = Path.Combine(Path.Combine(markPath, "images"), Path.GetFileName(item.ImagePath));
                            // Overwrite is on, so rerunning replaces the earlier copies.
                            File.Copy(item.ImagePath, newImgPath,true);
                            // 保存json
                            string json = JsonConvert.SerializeObject(item.JsonPara.imageData, Newtonsoft.Json.Formatting.Indented);
                            var newJsonPath = Path.Combine(Path.Combine(markPath, "images"), Path.GetFileNameWithoutExtension(item.ImagePath))+".json";
                            // The text file takes the image's base name in the labels folder,
                            // which pairs it with the copied image.
                            var labelTextPath = Path.Combine(Path.Combine(markPath, "labels"), Path.GetFileNameWithoutExtension(item.ImagePath)) + ".txt";
                            // 将 JSON 字符串写入文件
                            File.WriteAllText(newJsonPath, json);
                            File.WriteAllText(labelTextPath, JsonToText(item.JsonPara));

                        }
                    }


                    // 获得模型文件夹路径并移除
                    string trainPath = markPath +"\\runs\\segment\\train";
                    // TransLate reads weights from this fixed folder, so an earlier run is deleted
                    // before training writes a new one there.
                    if (Directory.Exists(trainPath))
                    {
                        Directory.Delete(trainPath, true);
                    }

                    // cmd's cd does not switch drives, so the command first changes to the
                    // project's drive, for example D:, and then enters markPath.
                    string drivePath = Path.GetPathRoot(trainPath).TrimEnd('\\');
                    string command = drivePath + " && cd \"" + markPath + "\" && activate yolo && yolo segment train data=config.yaml model=yolov8n-seg.pt epochs=" + TrainEpochs.ToString() + " imgsz =" + ImageSize.ToString() + " batch =" + TrainBatch.ToString();
                    // The console runs on a worker thread, so the window stays usable while it trains
                    // and until a key closes the console.
                    Task.Run(() => ExecuteCommand(command));
                }



            });
        /// <summary>
        /// Builds the label text for one image. Each object becomes a line made of its class id and
        /// then x and y pairs, with x divided by the image width and y by the height, so a point on
        /// the right edge gives an x of 1. The class id is the label's position in the Labels list,
        /// position 0 included. Objects whose category is not in that list are left out, and
        /// duplicate label names make Dictionary.Add throw. A null jsonPara, Labels, imageData or
        /// objects list returns an empty string.
        /// </summary>
        public static string JsonToText(JsonPara jsonPara)
        {
            if (jsonPara != null && jsonPara.Labels != null && jsonPara.imageData != null && jsonPara.imageData.objects != null)
            {

                List<ObjectInfo> listObjectInfo = jsonPara.imageData.objects;
                string text = "";
                int width = jsonPara.imageData.info.width;
                int height = jsonPara.imageData.info.height;
              
                // 遍历目标列表
                Dictionary<string, int> classIds = new Dictionary<string, int>();
                for (int j = 0; j < jsonPara.Labels.Label.Count; j++)
                { classIds.Add(jsonPara.Labels.Label[j].Name, j); }

                foreach (ObjectInfo item in listObjectInfo)
                {
                    int classId;
                    if (classIds.TryGetValue(item.category, out classId))
                    {
                        text +=  classId + " ";
                        foreach (var points in item.segmentation)
                        {
                            text+= points[0] / width + " ";
                            text+= points[1] / height + " ";
                        }
                        // The trailing space after the last value is trimmed before the line
                        // break.
                        text = text.TrimEnd() + Environment.NewLine;
                        
                    }  
               }


                return text;
            }
            else { return ""; }
        }
        /// <summary>
        /// Runs on the calling thread and returns only after both the ONNX and OpenVINO exports
        /// end.
        /// </summary>
        public RelayCommand TransLate => new RelayCommand(() =>
        {
            // 获得模型文件夹路径
            string modelPath = markPath + "\\runs\\segment\\train\\weights";
            string drivePath = Path.GetPathRoot(modelPath).TrimEnd('\\');
           string command = drivePath + " && cd \"" + modelPath + "\" && activate yolo && yolo export model=best.pt format=onnx" + " && yolo export model=best.pt format=openvino";

            ExecuteCommand2(command);

        });

        /// <summary>
        /// Any exception, such as a missing preset file, is logged and stops the remaining steps.
        /// markPath has already been set by then, and any folders already created remain.
        /// </summary>
        public static void CreateAiProject(string path)
        {
            try
            {
                markPath = path;
                // 创建images和labels文件夹
                Directory.CreateDirectory(Path.Combine(path, "images"));
                Directory.CreateDirectory(Path.Combine(path, "labels"));

                //复制预设值模型文件
                string parentPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ststem");
                string yolo11PtPath = Path.Combine(parentPath, "yolo11n.pt");
                string yolov8PtPath = Path.Combine(parentPath, "yolov8n.pt");
                string yolov8SegPtPath = Path.Combine(parentPath, "yolov8n-seg.pt");
                // The preset weights come from the Ststem folder under the application's base
                // directory and overwrite any copies already in the project.
                File.Copy(yolo11PtPath, Path.Combine(path, "yolo11n.pt"), true);
                File.Copy(yolov8PtPath, Path.Combine(path, "yolov8n.pt"), true);
                File.Copy(yolov8SegPtPath, Path.Combine(path, "yolov8n-seg.pt"), true);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString(), true);
            }
        }



        /// <summary>
        /// Opens a visible console through the shell, and the appended pause keeps it open until a
        /// key is pressed. WaitForExit blocks the calling thread until then, and the method returns
        /// true when the exit code is 0.
        /// </summary>
        public static bool ExecuteCommand(string command)
        {
            // 创建一个ProcessStartInfo对象，用于设置命令行的执行参数
            ProcessStartInfo processStartInfo = new ProcessStartInfo("cmd.exe", "/c " + command+ " && pause")
            {
                UseShellExecute = true,
                CreateNoWindow = false,
                RedirectStandardOutput = false
            };

            // 创建一个Process对象，用于执行命令行
            Process process = new Process
            {
                StartInfo = processStartInfo
            };

            // 启动命令行并执行命令
            process.Start();
            process.WaitForExit();

            // 检查执行是否成功
            using (process)
                return process.ExitCode == 0;
        }

        /// <summary>
        /// Runs the command hidden and reads standard output to its end before WaitForExit, since a
        /// process blocked on a full output pipe would otherwise never exit.
        /// </summary>
        public static void ExecuteCommand2(string command)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c " + command,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();
            List<string> outputLines = new List<string>();
            while (!process.StandardOutput.EndOfStream)
            {
                string line = process.StandardOutput.ReadLine();
                outputLines.Add(line);
            }
            process.WaitForExit();
            process.Dispose();
        }
        public AI_WindowsViewMode()
        {

        }

    }
}
