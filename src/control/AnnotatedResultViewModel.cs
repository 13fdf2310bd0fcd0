/*
 * Drives the annotation view's image list and tag panel, and reports every change to the view
 * through the AnnotatedResultExecuted event, whose string message names the action. Assigning
 * SeletedImageInfo reads the file with OpenCV and stores the Mat. It then raises "显示图片" with that
 * Mat and calls ChangeImage, which rebuilds TagInfoss from the image's polygons before raising
 * "切换图片". Each ImageInfo keeps cvDraws and LabelName as parallel lists. ChangeDraw renumbers
 * polygon IDs to their list positions, so a tag can find its polygon by index. Hiding, deleting
 * and navigating return early while IsDraw reports a polygon still being drawn.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LabelImge.Json;
using OpenCvSharp;
using Rubyer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Media;

namespace LabelImge.control
{
    public class AnnotatedResultViewModel : ObservableObject
    {
        /// <summary>
        /// Position of the selected image in ImageInfos. The SeletedImageInfo setter copies it from
        /// ImageInfo.Index after a successful load, and NextImage reads it to choose the
        /// neighbouring image.
        /// </summary>
        public int index = 0;
        #region property 
        /// <summary>
        /// Pixels of the selected image as read by Cv2.ImRead. The same Mat object is passed to the
        /// view in the "显示图片" message.
        /// </summary>
        public Mat image;
        private int imageWidth, imageHeight, imageChannel;
        private string annotation;
        private string imageFolder;
        private ObservableCollection<ImageInfo> imageInfos;
        private ImageInfo seletedImageInfo;
        private ObservableCollection<TagInfo> tagInfos;
        private TagInfo selectedTagInfo;
        private bool isDisp = false;
        /// <summary>
        /// While true, changing SelectedTagInfo leaves the highlight and selection of the polygons
        /// untouched. NextImage sets it back to false after each successful move.
        /// </summary>
        private bool setArry = false;
        /// <summary>
        /// Shown as "current/total", counting from one; e.g. the third of five images gives "3/5".
        /// </summary>
        private string imageProgress="0/0";
        public bool AllConverterClass=false;
        #endregion

        #region 
        /// <summary>
        /// 标注进度
        /// </summary>
        public string ImageProgress
        {
            get
            {
                return imageProgress;
            }

            set
            {
                imageProgress = value;
                RaisePropertyChanged(() => ImageProgress);
            }
        }
        /// <summary>
        /// 是否标注显示
        /// </summary>
        public bool IsDisp
        {
            get
            {

                return isDisp;
            }

            set
            {
                isDisp = value;
                RaisePropertyChanged(() => IsDisp);

            }
        }
        /// <summary>
        /// 设置标签是否勾选——————设置完成退出后恢复
        /// </summary>
        public bool SetArry
        {
            get
            {
                return setArry;
            }

            set
            {
                setArry = value;
                RaisePropertyChanged(() => SetArry);
            }
        }
        /// <summary>
        /// 获取隐藏命令
        /// </summary>
        public RelayCommand Hide_Disp
        {

            // A new command is built on each read, and it always runs hide_Disp.
            get => new RelayCommand(() =>
            {

                hide_Disp();
            });
        }
        /// <summary>
        /// Applies IsDisp to every polygon of the selected image, then rebuilds the tags so their
        /// IsSelected values follow the polygons, and raises "显示标签" so the view redraws.
        /// </summary>
        public void hide_Disp()
        {
            //判断如果未空直接返回
            if (SeletedImageInfo == null) return;
            // Nothing changes while a polygon is still collecting points or while the polygon list
            // is null.
            if (IsDraw(SeletedImageInfo.cvDraws))
            {
                return;
            }
            if (SeletedImageInfo != null)
            {
                foreach (var cvDrawObj in SeletedImageInfo.cvDraws)
                {

                    // The cast expects each entry in cvDraws to be a CvDrawPolygon.
                    OpenCvSharp.CvDrawObj.CvDrawPolygon item = cvDrawObj as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                    item.Set_disp(IsDisp);
                }
                ChangeDraw();
                var message = functionalAnnotatedResultCategory.显示标签.ToString();
                AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(message));
            }
        }
        /// <summary>
        /// 图片宽度
        /// </summary>
        public int ImageWidth
        {
            get
            {
                return imageWidth;
            }

            set
            {
                imageWidth = value;
                RaisePropertyChanged(() => ImageWidth);
            }
        }
        /// <summary>
        /// 图片高度
        /// </summary>
        public int ImageHeight
        {
            get
            {
                return imageHeight;
            }

            set
            {
                imageHeight = value;
                RaisePropertyChanged(() => ImageHeight);
            }
        }
        /// <summary>
        /// 图片通道数
        /// </summary>
        public int ImageChannel
        {
            get
            {
                return imageChannel;
            }

            set
            {
                imageChannel = value;
                RaisePropertyChanged(() => ImageChannel);
            }
        }
        /// <summary>
        /// 标注文本信息
        /// </summary>
        public string Annotation
        {
            get
            {
                return annotation;
            }

            set
            {
                annotation = value;
                RaisePropertyChanged(() => Annotation);
            }
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImageFolder
        {
            get
            {
                return imageFolder;
            }

            set
            {
                imageFolder = value;
                RaisePropertyChanged(() => ImageFolder);
            }
        }
        /// <summary>
        /// Passes the text straight to the view as an AnnotatedResultExecuted message with no
        /// payload.
        /// </summary>
        public void Info( string str="")
        {
            AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(str));
        }
        /// <summary>
        /// 删除标注的委托命令
        /// </summary>
        public void ExecuteDeleteCommand()
        {
            // Removes the polygon whose ID equals the selected tag's cvPolygonsIndex, together
            // with the LabelName entry at the same position, so the two lists stay aligned. The
            // loop breaks right after the removal, because reading the changed collection further
            // would throw.
            if (IsDraw(SeletedImageInfo.cvDraws))
            {
                return;
            }
            if (SelectedTagInfo != null)
            {
                // Counts positions in cvDraws to find the matching LabelName entry. This local is
                // separate from the index field.
                int index = 0;
                foreach (var cvDrawObj in SeletedImageInfo.cvDraws)
                {
                    OpenCvSharp.CvDrawObj.CvDrawPolygon item = cvDrawObj as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                    if (item.ID == SelectedTagInfo.cvPolygonsIndex)
                    {
                        SeletedImageInfo.cvDraws.Remove(cvDrawObj);
                        SeletedImageInfo.LabelName.RemoveAt(index);
                        break;
                    }
                    index++;
                }

                // The tags are rebuilt, so the remaining polygons are numbered by position again.
                ChangeDraw();
                AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs("显示标签"));

            }
        }
        /// <summary>
        /// 下一张图片方法
        /// </summary>
        public void NextImage(string str="next")
        {
            // Before moving, "保存标签" is raised while the old image is still selected. Any str other
            // than "next" moves backwards.
            if (SeletedImageInfo == null)
                return;

            if (IsDraw(SeletedImageInfo.cvDraws))
            {
                return;
            }

            if (str == "next")
            {
                AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs("保存标签"));
                // Example: with five images and index 3, the test 3 <= 3 passes, so the fifth
                // image is selected and the progress reads "5/5". With index 4 the test fails, a
                // message box is shown and "获取焦点" is raised.
                if (index <= ImageInfos.Count - 2)
                {
                    // Setting SeletedImageInfo reloads the image and rebuilds the tags, and it
                    // sets index from ImageInfo.Index only when the image could be read.
                    SeletedImageInfo = ImageInfos[index + 1];
                    // After a successful load, index already equals the new position, so this
                    // writes the same text as the setter. If the file was missing, index is
                    // unchanged and the text shows the old position.
                    ImageProgress = (index + 1).ToString() + @"/" + ImageInfos.Count.ToString();
                    SetArry=false;
                }
                else
                {
                    
                    MessageBoxR.ConfirmGlobal("已经是最后一张了", "");
                    AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs("获取焦点"));
                }
                
            }
            else
            {
                AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs("保存标签"));
                // Example: index 0 stays put and shows the message box; index 2 selects
                // ImageInfos[1].
                if (index >=1)
                {
                    SeletedImageInfo = ImageInfos[index - 1];
                    ImageProgress = (index + 1).ToString() + @"/" + ImageInfos.Count.ToString();
                    SetArry = false;
                }
                else
                {
                    
                    MessageBoxR.ConfirmGlobal("已经是第一张了", "");
                    AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs("获取焦点"));
                }
            }

        }
        /// <summary>
        /// The only channel from this view model to the view: Message says what happened, and the
        /// optional Mat or TagInfo carries the data.
        /// </summary>
        public event EventHandler<ModelEventArgs> AnnotatedResultExecuted;
        /// <summary>
        /// 右侧显示的标签信息
        /// </summary>
        public void SetEventHandler(TagInfo tagInfo,string Message)
        {
            // Lets other code raise a message that carries a TagInfo, which handlers read from
            // ModelEventArgs.tagInfo.
            AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(Message,tagInfo));
        }
        public ObservableCollection<ImageInfo> ImageInfos
        {
            get
            {
                return imageInfos;
            }

            set
            {
                imageInfos = value;
                RaisePropertyChanged(() => ImageInfos);
            }
        }
        /// <summary>
        /// Tags of the selected image, one per polygon in cvDraws order. ChangeDraw replaces the
        /// whole collection rather than clearing it.
        /// </summary>
        public ObservableCollection<TagInfo> TagInfoss
        {
            get
            {
                return tagInfos;
            }

            set
            {
                tagInfos = value;
                RaisePropertyChanged(() => TagInfoss);
            }
        }
        public TagInfo SelectedTagInfo
        {
            get
            {
                return selectedTagInfo;
            }

            set
            {
                selectedTagInfo = value;
                RaisePropertyChanged(() => SelectedTagInfo);
                // A null tag only raises the property change. Otherwise, unless SetArry is set,
                // the polygon with the matching ID is highlighted and selected and every other
                // polygon is cleared. "选中标签" is raised in both cases.
                if (SelectedTagInfo != null)
                {
                    foreach (var item in SeletedImageInfo.cvDraws)
                    {
                        OpenCvSharp.CvDrawObj.CvDrawPolygon polygon = item as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                        if (!SetArry)
                        {
                            if (polygon.ID == SelectedTagInfo.cvPolygonsIndex)
                            {
                                polygon.SetLight(true);
                                polygon.Set_isSelect(true);
                            }
                            else
                            {
                                polygon.SetLight(false);
                                polygon.Set_isSelect(false);
                            }
                        }
                    }
                    var message = functionalAnnotatedResultCategory.选中标签.ToString();
                    AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(message));
                }
                
            }
        }

        public List<string> ExtensionList
        {
            // A new list is built on each read.
            get => new List<string> { ".tif", ".tiff", ".tiff mask", ".tiff alpha", ".tiff deflate 9", ".tiff deflate 9 alpha", ".tiff jpeg 90", ".tiff lzw", ".tiff lzw alpha ", ".tiff packbits", ".bigtiff", ".bigtiff mask", ".bigtiff alpha", ".bigtiff deflate 9", ".bigtiff deflate 9 alpha", ".bigtiff jpeg 90", ".bigtiff lzw", ".bigtiff lzw alpha ", ".bigtiff packbits", ".bmp", ".jpg", ".jpeg 100", ".jpeg 80", ".jpeg 60", ".jpeg 40", ".jpeg 20", ".jp2", ".jp2 50", ".jp2 40", ".jp2 30", ".jp2 20", ".jpegxr", ".BMP", ".jpegxr 50", ".jpegxr 40", ".jpegxr 30", ".jpegxr 20", ".png", ".png best", ".png fastest", ".png none", ".ima", ".hobj", ".off", ".ply", ".dxf", ".om3", ".stl"
                                   };
        }
        #endregion
        public ImageInfo SeletedImageInfo
        {
            get
            {
                return seletedImageInfo;
            }

            set
            {
                // Null is stored without loading anything and without raising a property change.
                if (value == null)
                {
                    seletedImageInfo = value;
                    return;
                }
                if (File.Exists(value.ImagePath))
                {
                    seletedImageInfo = value;
                    index = seletedImageInfo.Index;
                    // Example: Index 0 in a list of three gives "1/3". ImageInfos must be set
                    // before any image is selected.
                    ImageProgress = (seletedImageInfo.Index + 1).ToString() + @"/" + ImageInfos.Count.ToString();
                    // The previous image is released; the canvas gets the new one below.
                    image?.Dispose();
                    image = Cv2.ImRead(value.ImagePath, ImreadModes.Unchanged);
                    ImageWidth = image.Width;
                    ImageHeight = image.Height;
                    // A file that can't be decoded gives an empty image with one channel.
                    ImageChannel = image.Channels();

                    // The view receives the Mat first, and only then does ChangeImage rebuild the
                    // tags for the new polygons.
                    ShowImage(image);
                    ChangeImage();
                }
                else
                {
                    // A missing file is reported and changes nothing, so the previous image stays
                    // selected and on screen.
                    LogModule.Log.Error("读取图片失败，图片路径不存在:" + value.ImagePath, true);
                    return;
                }

                // Raised only after a successful load.
                RaisePropertyChanged(() => SeletedImageInfo);
            }
        }



        public void ShowImage(Mat Image)
        {
            // Exceptions thrown by event handlers are logged here instead of reaching the setter.
            try
            {
                var message = functionalAnnotatedResultCategory.显示图片.ToString();
                AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(message, Image));
            }
            catch (Exception err)
            {
                LogModule.Log.Error(err.ToString(), true);
            }
        }
        public void ChangeImage()
        {
            try
            {
                // The tags are rebuilt before "切换图片" is raised, so handlers see the tag list of
                // the new image.
                ChangeDraw();
                var message = functionalAnnotatedResultCategory.切换图片.ToString();
                AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(message));
            }
            catch (Exception err)
            {
                LogModule.Log.Error(err.ToString(), true);
            }

        }

        /// <summary>
        /// Replaces the tag collection with a new one, so the old tags' RequestDisp handlers stay
        /// attached only to those old objects. Each polygon's ID becomes its position in cvDraws.
        /// </summary>
        public void ChangeDraw()
        {
            TagInfoss = new ObservableCollection<TagInfo>();
            int i =0;
            // Example: three polygons get IDs 0, 1 and 2, and their tags take LabelName[0] to
            // LabelName[2]. LabelName must therefore hold at least as many entries as cvDraws.
            foreach (var item in SeletedImageInfo.cvDraws)
            {
                OpenCvSharp.CvDrawObj.CvDrawPolygon polygon = item as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                polygon.Changeid(i);
                var color =ConvertDrawingColorToMediaColor(polygon.DrawColor);
                System.Windows.Media.Brush labelBackground = new SolidColorBrush(color);

                // The handler is attached only after the initializer has set IsSelected, so
                // building a tag does not feed back into its polygon.
                AddTagInfo(
                  new TagInfo()
                  {
                      IsSelected =polygon.IsDisp,
                      cvPolygonsIndex = polygon.ID,
                      LabelBackground = labelBackground,
                      Description = SeletedImageInfo.LabelName[i]
                  });
                i++;
            }
        }
        private void AddTagInfo(TagInfo tagInfo)
        {
            TagInfoss.Add(tagInfo);
            // Subscribes this view model to each tag, so toggling the tag reaches its polygon.
            tagInfo.RequestDisp += TagInfo_RequestDisp;
        }

        private void TagInfo_RequestDisp(object sender, ModelEventArgs e)
        {
            // Only "显示" is handled. TagInfo raises it from both IsSelected and SetClass, and in
            // either case the polygon's display follows IsSelected.
            switch (e.Message)
            {
                case "显示":
                    TagInfo tagInfo = sender as TagInfo;
                    // Uses the polygon ID as an index into cvDraws; ChangeDraw keeps IDs equal to
                    // list positions.
                    OpenCvSharp.CvDrawObj.CvDrawPolygon polygon= SeletedImageInfo.cvDraws[tagInfo.cvPolygonsIndex] as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                    polygon.Set_disp(tagInfo.IsSelected);
                    var message = functionalAnnotatedResultCategory.显示标签.ToString();
                    AnnotatedResultExecuted?.Invoke(this, new ModelEventArgs(message));
                    break;
           
            }
        }
        public static System.Windows.Media.Color ConvertDrawingColorToMediaColor(System.Drawing.Color drawingColor)
        {
            // Copies the four ARGB channels unchanged; e.g. A=255, R=255, G=0, B=0 stays the same
            // opaque red.
            return System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
        }
        /// <summary>
        /// 委托方法  控制增减CvDrawObj
        /// </summary>
        /// <param name="cvDraws"></param>
        /// <returns></returns>
        private static bool IsDraw(Collection<OpenCvSharp.CvDrawObj> cvDraws)
        {
            // A null list counts as busy, so callers stop early; an empty list gives false.
            if (cvDraws == null) return true;
            foreach (var item in cvDraws)
            {
                OpenCvSharp.CvDrawObj.CvDrawPolygon polygon = item as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                // One polygon that is still collecting points is enough to block edits.
                if (polygon.IsBuildingPoints) return true;
            }
            return false;
        }
    }
}
