/*
 * Loads a .engine model from the model folder under the working directory and turns its output for
 * a grayscale image into labelled polygons. Update lists the .engine files for selection, the
 * InitModel command loads the selected file or closes the loaded one, and DeviceStatic records
 * whether a model is loaded. Run does nothing unless DeviceStatic is true. It converts the image
 * to a Bitmap for AI_Gpu_Disp.Run, converts the returned Bitmap back to a Mat, and traces the
 * outline of each pixel value from 1 to 10. The Mat/Bitmap conversions copy pixel bytes row by row
 * through unsafe pointers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using OpenCvSharp;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using EVDll;
using static OpenCvSharp.LineIterator;
using System.Linq;
using System.Windows;
using LogModule;

namespace LabelImge.control
{
    /// <summary>
    /// AI模型加载
    /// </summary>
    public class AILoadViewModel : ObservableObject
    {
        private string selectAiClass;
        private List<string> aiClasses;
        /// <summary>
        /// True only after AI_Gpu_Disp.Init has succeeded and until the model is closed; while it
        /// is false Run returns an empty list.
        /// </summary>
        private bool deviceStatic;
        public string SelectAiClass
        {
            get => selectAiClass;
            set
            {
                selectAiClass = value;
                RaisePropertyChanged(() => SelectAiClass);
            }
        }
        public List<string> AiClasses
        {
            get => aiClasses;
            set
            {
                aiClasses = value;
                RaisePropertyChanged(() => AiClasses);
            }
        }
        public bool DeviceStatic
        {
            get => deviceStatic;
            set
            {
                deviceStatic = value;
                RaisePropertyChanged(() => DeviceStatic);

            }
        }
        /// <summary>
        /// True only while InitModelExecuted is running.
        /// </summary>
        public bool InitStatic
        {
            get => initStatic;
            set
            {
                initStatic = value;
                RaisePropertyChanged(() => InitStatic);

            }
        }

        /// <summary>
        /// Rescans the model folder and publishes the bare file names of its .engine files, which
        /// InitModelExecuted later joins back onto the same folder. A missing folder gives an empty
        /// list.
        /// </summary>
        public void Update()
        {

            string path = ".//model//";
            List<string> aiFileNames = new List<string>();
            if (Directory.Exists(path))
            {
                var files = Directory.GetFiles(path);
                foreach (var file in files)
                {
                    // The extension match is case-sensitive, so a file ending in .ENGINE is not
                    // listed.
                    if (Path.GetExtension(file) == ".engine")
                    {
                        aiFileNames.Add(Path.GetFileName(file));
                    }
                }
            }
            // aiFileNames is a new list on every call, so this reference comparison is true and
            // AiClasses is reassigned, raising a change notification, each time.
            if (aiFileNames!= AiClasses)
            {
                AiClasses = aiFileNames;
            }
           
        }

        private bool initStatic=false;
        public AILoadViewModel()
        {
            DeviceStatic = false;
        }
        public RelayCommand InitModel => new RelayCommand(InitModelExecuted);

        /// <summary>
        /// Builds a mask that is 255 where a pixel equals targetValue and 0 elsewhere; for a pixel
        /// of 3 and a targetValue of 3 the output is 255. Compare writes 255 into comparisonResult
        /// for each match, and SetTo paints white only under that mask onto the zero-filled output.
        /// The caller owns the returned Mat.
        /// </summary>
        public Mat EfficientCustomThreshold(Mat input, byte targetValue)
        {
            Mat outputMat = Mat.Zeros(input.Size(), MatType.CV_8UC1);
            Mat comparisonResult = new Mat();
            Cv2.Compare(input, targetValue, comparisonResult, CmpTypes.EQ);
            outputMat.SetTo(Scalar.White, comparisonResult);
            comparisonResult.Dispose();
            return outputMat;
        }

        /// <summary>
        /// Returns an empty list when no model is loaded (DeviceStatic is false) or the image can't
        /// be decoded. Otherwise returns one polygon for each outer contour of each class value
        /// from 1 to 10.
        /// </summary>
        public  List<AiPoint> Run(string MatPath)
        {
           
            List<AiPoint> aiPoints = new List<AiPoint>();
            if (DeviceStatic)
            {
                string aIInfor = "";
                var mat = Cv2.ImRead(MatPath, ImreadModes.Grayscale);
                // A file that can't be decoded has nothing to label.
                if (mat.Empty())
                    return aiPoints;
                var bitmap = MatToBitmap(mat);
                // The result is read as a label map: each pixel's value is taken as the class
                // index of that pixel, and 0 is never traced.
                var aiBitmap = AI_Gpu_Disp.Run(bitmap,ref aIInfor,0.5,0.5);
                Mat aiMat = BitmapToMat(aiBitmap);
                // 查找最大值
                Cv2.MinMaxLoc(aiMat, out double minVal, out double maxVal, out OpenCvSharp.Point minLoc, out OpenCvSharp.Point maxLoc);
                // maxVal limits the loop to the values actually present: with a largest value of
                // 3, masks are built for 1, 2 and 3, and an all-zero result gives no iterations
                // and an empty list. Because of the break below, values from 11 upward are never
                // traced.
                for (int i = 1; i <= maxVal; i++)
                {
                    
                    if (i > 10)
                    { break; }
                    Mat grayMat = EfficientCustomThreshold(aiMat, (byte)(i));

                    // External keeps only outer boundaries, so a hole inside a region adds no
                    // polygon, and ApproxSimple already reduces straight runs to their end points.
                    grayMat.FindContours(out OpenCvSharp.Point[][] contours, out HierarchyIndex[] hierarchy, RetrievalModes.External, ContourApproximationModes.ApproxSimple);

                    foreach (var contour in contours)
                    {
                        // Two or fewer points can't enclose an area, so such contours are skipped.
                        if (contour.Length <= 2)
                        {
                            continue;
                        }

                       
                        // The tolerance is a tiny share of the closed perimeter: a contour 400
                        // pixels around gets 0.04, so ApproxPolyDP removes almost no points.
                        double epsilon = Cv2.ArcLength(contour, true) * 0.0001; // 根据效果调整精度
                        Mat<OpenCvSharp.Point> approxCurve = new Mat<OpenCvSharp.Point>();
                        Cv2.ApproxPolyDP(InputArray.Create(contour), approxCurve, epsilon, true);
                        List<CvPoint> cvPoints = new List<CvPoint>();
                        foreach (var item in approxCurve.ToArray())
                        { cvPoints.Add(item); }
                        AiPoint aiPoint = new AiPoint() {CvPoints = cvPoints, Index = i };
                        aiPoints.Add(aiPoint);

                    }
                    grayMat.Dispose();
                }
                // The points are copied out, so the images of this run are released.
                mat.Dispose();
                bitmap.Dispose();
                aiBitmap?.Dispose();
                aiMat.Dispose();
               
              

            }
            return aiPoints;
        }

        /// <summary>
        /// Copies a Mat into a new Bitmap that the caller owns: 8-bit indexed for one channel,
        /// 24-bit RGB for any other count.
        /// </summary>
        private static Bitmap MatToBitmap(Mat mat)
        {
            // 判断单通道还是多通道
            int channels = mat.Channels();

            // 确定Bitmap的PixelFormat
            Bitmap bitmap;
            if (channels == 1)
            {
                bitmap = new Bitmap(mat.Width, mat.Height, PixelFormat.Format8bppIndexed);

                // 设置灰度调色板
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                // Palette returns a copy, so the edited palette must be assigned back; with entry
                // i set to gray level i, each byte value shows as that gray.
                bitmap.Palette = palette;
            }
            else
            {
                bitmap = new Bitmap(mat.Width, mat.Height, PixelFormat.Format24bppRgb);
            }

            // 锁定Bitmap数据
            BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, mat.Width, mat.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            unsafe
            {
                byte* matPtr = mat.DataPointer;
                byte* bmpPtr = (byte*)bmpData.Scan0;
                // Bitmap rows are padded to a multiple of four bytes, so the destination steps by
                // bmpData.Stride while the source steps by mat.Cols. A 10-pixel gray row is 10
                // bytes in the Mat but 12 in the Bitmap.
                if (channels == 1)
                {
                    // 单通道处理
                    for (int y = 0; y < mat.Height; y++)
                    {
                        for (int x = 0; x < mat.Width; x++)
                        {
                            // 直接从Mat读取并写入Bitmap
                            bmpPtr[x + y * bmpData.Stride] = matPtr[x + y * mat.Cols];
                        }
                    }
                }
                else
                {
                    // 多通道（3通道）处理
                    int bytesPerPixelBmp = 3;
                    for (int y = 0; y < mat.Height; y++)
                    {
                        // The source row offset is Cols times the element size, which is 3 bytes
                        // for an 8-bit three-channel Mat.
                        byte* srcRow = matPtr + (y * mat.ElemSize() * mat.Cols);
                        byte* destRow = bmpPtr + (y * bmpData.Stride);
                        for (int x = 0; x < mat.Width; x++)
                        {
                            byte* srcPixel = srcRow + (x * channels);
                            byte* destPixel = destRow + (x * bytesPerPixelBmp);

                            // Bytes keep their order because a three-channel Mat and a 24bpp
                            // Bitmap both store pixels as blue, green, red.
                            destPixel[2] = srcPixel[2];  // R <- R
                            destPixel[1] = srcPixel[1];  // G <- G
                            destPixel[0] = srcPixel[0];  // B <- B
                        }
                    }
                }
            }

            // 解锁Bitmap数据
            bitmap.UnlockBits(bmpData);

            return bitmap;
        }

        /// <summary>
        /// Copies a Bitmap into a new Mat with a matching channel count, reading rows through the
        /// Bitmap's stride. A null Bitmap yields an empty Mat, and any format other than 24bpp RGB
        /// or 8bpp indexed throws NotSupportedException. For indexed images the palette index
        /// itself is stored, not the color it maps to.
        /// </summary>
        private static Mat BitmapToMat(Bitmap bitmap)
        {
            Mat mat = new Mat(); // 初始化为空Mat

            if (bitmap != null)
            {
                // 根据Bitmap的PixelFormat确定Mat的类型
                MatType matType;
                switch (bitmap.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        matType = MatType.CV_8UC3; // 24位RGB -> 3通道8位无符号整数
                        break;
                    case PixelFormat.Format8bppIndexed: //灰度图像
                        matType = MatType.CV_8UC1; // 单通道
                        break;
                    default:
                        throw new NotSupportedException("Unsupported pixel format.");
                }

                // 使用Bitmap的尺寸和确定的类型初始化Mat
                mat = new Mat(bitmap.Height, bitmap.Width, matType);

                // 锁定Bitmap数据以便安全访问
                BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                unsafe
                {
                    byte* bitmapPtr = (byte*)bitmapData.Scan0;

                    if (matType == MatType.CV_8UC1)
                    {
                        // 单通道灰度图像处理
                        for (int y = 0; y < bitmap.Height; y++)
                        {
                            for (int x = 0; x < bitmap.Width; x++)
                            {
                                // 计算Bitmap对应像素的偏移量
                                byte grayValue = bitmapPtr[y * bitmapData.Stride + x];
                                // 直接设置Mat中单通道的像素值
                                mat.Set<byte>(y, x, grayValue);
                            }
                        }
                    }
                    else if (matType == MatType.CV_8UC3)
                    {
                        // 多通道彩色图像处理
                        for (int y = 0; y < bitmap.Height; y++)
                        {
                            for (int x = 0; x < bitmap.Width; x++)
                            {
                                // 计算并设置Mat的3个通道像素值
                                byte blue = bitmapPtr[y * bitmapData.Stride + x * 3];
                                byte green = bitmapPtr[y * bitmapData.Stride + x * 3 + 1];
                                byte red = bitmapPtr[y * bitmapData.Stride + x * 3 + 2];
                                // Vec3b is filled in the Bitmap's memory order, so the Mat gets
                                // OpenCV's blue, green, red layout.
                                mat.Set(y, x, new Vec3b(blue, green, red));
                            }
                        }
                    }
                }
                // 解锁Bitmap数据
                bitmap.UnlockBits(bitmapData);
            }

            return mat;
        }

        /// <summary>
        /// 加载或卸载模型
        /// </summary>
        private void InitModelExecuted()
        {
            InitStatic = true;
            
            
            string aIInfor = "";
            // With a model loaded, this call only closes it; the selected file is loaded on the
            // next call.
            if (DeviceStatic)
            {
                AI_Gpu_Disp.Close();
                DeviceStatic = false;
            }
            else
            {
                var path = ".//model//" + SelectAiClass;
                // A missing file, or a null selection that leaves only the folder path, leaves
                // DeviceStatic false with no message.
                if (File.Exists(path))
                {
                    AI_Gpu_Disp.Init(path , ref aIInfor);
                    // Init reports problems through aIInfor, and any text written back marks the
                    // load as failed.
                    if (aIInfor == "")
                    { DeviceStatic = true; }
                    else { DeviceStatic = false; }
                }
            }

            InitStatic = false;
        }
    }
}
