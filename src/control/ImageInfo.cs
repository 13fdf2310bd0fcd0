/*
 * Holds one image's annotation data: its name and path, its position in the image list, the
 * polygons drawn on it and the class name of each polygon. cvDraws and LabelName are parallel, so
 * LabelName[i] names cvDraws[i] and both lists must grow and shrink together. Set_Disp shows or
 * hides either every polygon or a single one chosen by position.
 */
using GalaSoft.MvvmLight;
using LabelImge.Json;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LabelImge.control
{
    /// <summary>
    /// 图片类————包含图片的信息：绘制框，类别，信息
    /// </summary>
    public class ImageInfo : ObservableObject
    {
        private string imageName;
        private string imagepath;
        /// <summary>
        /// All collections start empty, so callers can iterate them without null checks.
        /// </summary>
        public ImageInfo()
        {
            cvDraws = new Collection<OpenCvSharp.CvDrawObj>();
            JsonPara = new JsonPara();
            LabelName = new List<string>();
        }
        /// <summary>
        /// 绘制区域位置包括类型
        /// </summary>
        public Collection<OpenCvSharp.CvDrawObj> cvDraws { get; set; }
        /// <summary>
        /// 标注类别名称
        /// </summary>
        public List<string> LabelName { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string ImageName
        {
            get => imageName;
            set
            {
                imageName = value;
                RaisePropertyChanged(() => ImageName);
            }
        }
        /// <summary>
        /// 图片文件全路径
        /// </summary>
        public string ImagePath
        {
            get => imagepath;
            set
            {
                imagepath = value;
                RaisePropertyChanged(() => ImagePath);
            }
        }
        public JsonPara JsonPara { get; set; }
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 根据编号显示标注区
        /// </summary>
        /// <param name="_disp"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public Collection<OpenCvSharp.CvDrawObj> Set_Disp( bool _disp=false,int index=-1)
        {
            // -1 means every polygon; entries that are not a CvDrawPolygon are skipped.
            if(index ==-1)
            {
                foreach (var item in cvDraws)
                {
                    if (item  is OpenCvSharp.CvDrawObj.CvDrawPolygon)
                    {
                        OpenCvSharp.CvDrawObj.CvDrawPolygon poly = item as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                        poly.Set_disp(_disp);
                    }
                }
            }
            else
            {
                // Any other index outside 0 to Count-1 does nothing; e.g. with three polygons,
                // index 5 is ignored. A non-polygon at a valid index is skipped by the
                // null-conditional call.
                if (index >= 0 && index < cvDraws.Count)
                {
                    OpenCvSharp.CvDrawObj.CvDrawPolygon poly = cvDraws[index] as OpenCvSharp.CvDrawObj.CvDrawPolygon;
                    poly?.Set_disp(_disp);
                }
            }
            // Returns the same collection that was changed, not a copy.
            return cvDraws;
        }

        }
}
