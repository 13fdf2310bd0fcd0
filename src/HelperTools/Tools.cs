/*
 * Fills in an ImageData record for one image from its file and its drawn polygons. SetJson passes
 * the record through a fixed chain of setters. Each setter creates the record or its info block
 * when missing, so a null input is allowed. Folder and name come from the image path, width,
 * height and depth from reading the image file, and the object list from the polygons and their
 * parallel label names. The width, height and depth setters each read the file again.
 */
using LabelImge.control;
using LabelImge.Json;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LabelImge.HelperTools
{
    public static class Tools
    {
        static ImageData Setdescription(ImageData imageData, string str = "ISAT")
        {
            var temp = imageData;
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();

            temp.info.description = str;
            return temp;
        }
        static ImageData Setfolder(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            string str = "";
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();


            // Without an ImageInfo the folder becomes an empty string; Setname does the same for
            // the name.
            if (Info != null)
                str = System.IO.Path.GetDirectoryName(Info.ImagePath);

            temp.info.folder = str;
            return temp;
        }
        static ImageData Setname(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            string str = "";
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();


            if (Info != null)
                str = System.IO.Path.GetFileName(Info.ImagePath);

            temp.info.name = str;
            return temp;
        }
        static ImageData Setwidth(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            int width = 0;
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();

            if (Info != null)
            {
                // The file is read in full just for its width; the height and depth setters read
                // it again.
                using (var image = Cv2.ImRead(Info.ImagePath, ImreadModes.Unchanged))
                    width = image.Width;
            }
            temp.info.width = width;
            return temp;
        }
        static ImageData Setheight(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            int height = 0;
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();

            if (Info != null)
            {
                using (var image = Cv2.ImRead(Info.ImagePath, ImreadModes.Unchanged))
                    height = image.Height;
            }
            temp.info.height = height;
            return temp;
        }
        static ImageData SetDepth(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            int depth = 0;
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();

            if (Info != null)
            {
                // Depth is bytes per pixel, step over width; a 3-channel 8-bit image gives 3, and
                // a file that can't be read gives 0, as its width and height do.
                using (var image = Cv2.ImRead(Info.ImagePath, ImreadModes.Unchanged))
                    depth = image.Empty() ? 0 : (int)(image.Step()) / image.Width;
            }
            temp.info.depth = depth;
            return temp;
        }
        static ImageData Setnote(ImageData imageData, string note = "")
        {
            var temp = imageData;
            if (temp == null)
                temp = new ImageData();
            if (temp.info == null)
                temp.info = new LabelImge.Json.ImageInfo();

            temp.info.note = note;
            return temp;
        }

        /// <summary>
        /// Builds objects from the drawings only when the record has none, so objects already
        /// loaded from JSON are kept as they are.
        /// </summary>
        static ImageData Setobjects(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            if (temp == null)
                temp = new ImageData();
            if (temp.objects == null)
                temp.objects = new List<ObjectInfo>();

            if (temp.objects.Count==0)
            {
                if (Info != null)
                {
                    // Index i addresses both cvDraws and LabelName, which must stay parallel.
                    // Drawings that are not polygons are skipped but still use up an index, so
                    // group numbers can have gaps.
                    for (int i=0; i< Info.cvDraws.Count; i++ )
                    {
                        if (Info.cvDraws[i] is OpenCvSharp.CvDrawObj.CvDrawPolygon cvDraw)
                        {
                            var points = cvDraw.cvPoints;
                            // Box corners and points are rounded to two decimals, and bbox stores
                            // Box.X1, Y1, X2, Y2 in that order. Group is 1-based, so the first
                            // drawing gets group 1.
                            var objectInfo = new ObjectInfo()
                            {
                                area = cvDraw.Area,
                                category = Info.LabelName[i],
                                bbox = new List<double>() { 
                                    Math.Round(cvDraw.Box.X1,2),
                                    Math.Round(cvDraw.Box.Y1,2),
                                    Math.Round(cvDraw.Box.X2,2),
                                   Math.Round(cvDraw.Box.Y2,2) },
                                group=i+1,
                                isCrowd=false,
                                layer=1.0f,
                                note="",
                                segmentation =new List<List<double>>()
                            };
                            foreach (var point in points)
                            {
                                // Each point becomes a two-element list, the form
                                // ChangeAnnotatedResult reads back when it keeps only pairs.
                                List<double> doubles = new List<double>()
                                {
                                    Math.Round(point.X,2),
                                    Math.Round(point.Y,2),
                                };
                                objectInfo.segmentation.Add(doubles);
                            }
                            temp.objects.Add(objectInfo);
                        }
                    }

                }
            }
            return temp;
        }
        /// <summary>
        /// Runs the setters in a fixed order. When imageData is null the returned record is a new
        /// object, so callers must use the return value.
        /// </summary>
        public static ImageData SetJson(ImageData imageData, LabelImge.control.ImageInfo Info)
        {
            var temp = imageData;
            temp = Setdescription(temp);
            temp = Setfolder(temp, Info);
            temp = Setname(temp, Info);
            temp = Setwidth(temp, Info);
            temp = Setheight(temp, Info);
            temp = SetDepth(temp, Info);
            temp = Setnote(temp);
            temp = Setobjects(temp, Info);
            return temp;
        }
    }
}
