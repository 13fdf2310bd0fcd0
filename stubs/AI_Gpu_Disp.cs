// Stand-in for the maker's GPU inference engine (EVDll, a device, not served): a model file that exists
// loads, and a run gives a class map from the image's grey values instead of a network's output.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace EVDll
{
    public static class AI_Gpu_Disp
    {
        public static void Init(string path, ref string info)
        {
            info = File.Exists(path) ? "" : "模型文件不存在: " + path;
        }

        public static void Close()
        {
        }

        /// <summary>
        /// An 8bpp indexed class map of the image's size: 1 where the pixel's grey value is at
        /// least conf × 255, else 0 (background).
        /// </summary>
        public static Bitmap Run(Bitmap image, ref string info, double conf, double iou)
        {
            info = "";
            int width = image.Width, height = image.Height;
            byte[] argb = new byte[width * height * 4];
            using (var source = new Bitmap(image))
            {
                BitmapData data = source.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, argb, y * width * 4, width * 4);
                source.UnlockBits(data);
            }

            var map = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            BitmapData mapData = map.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, map.PixelFormat);
            byte[] row = new byte[width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    double grey = 0.114 * argb[i] + 0.587 * argb[i + 1] + 0.299 * argb[i + 2];
                    row[x] = (byte)(grey >= conf * 255 ? 1 : 0);
                }
                Marshal.Copy(row, 0, mapData.Scan0 + y * mapData.Stride, width);
            }
            map.UnlockBits(mapData);
            return map;
        }
    }
}
