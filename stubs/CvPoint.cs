// Stand-in for the point type of the maker's drawing library on top of OpenCV (not served): a point in image pixels.
namespace OpenCvSharp
{
    public class CvPoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        public CvPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static implicit operator CvPoint(Point point)
        {
            return new CvPoint(point.X, point.Y);
        }
    }
}
