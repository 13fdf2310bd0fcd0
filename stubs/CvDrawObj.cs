// Stand-in for the shapes of the maker's drawing library on top of OpenCV (not served): what CvControl draws,
// with the polygon that the program builds point by point, shows, selects and recolours.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace OpenCvSharp
{
    public abstract class CvDrawObj
    {
        public class CvDrawPolygon : CvDrawObj
        {
            public class ModelEventArgs : EventArgs
            {
                public string Message { get; private set; }
                public int ID { get; private set; }

                public ModelEventArgs(string message, int id)
                {
                    Message = message;
                    ID = id;
                }
            }

            /// <summary>
            /// Raised by CvControl with this polygon's ID and what the mouse or keyboard did.
            /// </summary>
            public event EventHandler<ModelEventArgs> Verify;

            public List<CvPoint> cvPoints { get; private set; } = new List<CvPoint>();
            public int ID { get; private set; }
            public Color DrawColor { get; private set; } = Color.Red;
            public bool IsDisp { get; private set; } = true;
            public bool IsBuildingPoints { get; private set; }
            internal bool IsLight { get; private set; }
            internal bool IsSelect { get; private set; }

            /// <summary>
            /// A finished, shown polygon.
            /// </summary>
            public CvDrawPolygon(List<CvPoint> points)
            {
                cvPoints = points;
            }

            /// <summary>
            /// An empty polygon that takes the clicks on the canvas until EndBuildingPoints.
            /// </summary>
            public CvDrawPolygon(Color color, int id)
            {
                DrawColor = color;
                ID = id;
                IsBuildingPoints = true;
            }

            internal Point2f[] Points2f => cvPoints.Select(p => new Point2f((float)p.X, (float)p.Y)).ToArray();

            /// <summary>
            /// Pixel area enclosed by the outline.
            /// </summary>
            public double Area => cvPoints.Count < 3 ? 0 : Cv2.ContourArea(Points2f);

            /// <summary>
            /// Bounding box of the points: top-left (X1, Y1) and bottom-right (X2, Y2).
            /// </summary>
            public (double X1, double Y1, double X2, double Y2) Box => cvPoints.Count == 0 ? default((double, double, double, double)) :
                (cvPoints.Min(p => p.X), cvPoints.Min(p => p.Y), cvPoints.Max(p => p.X), cvPoints.Max(p => p.Y));

            public void Set_disp(bool disp) => IsDisp = disp;
            public void SetLight(bool light) => IsLight = light;
            public void Set_isSelect(bool select) => IsSelect = select;
            public void ChangeColor(Color color) => DrawColor = color;
            public void Changeid(int id) => ID = id;

            /// <summary>
            /// The outline is drawn anew: its points are cleared and it takes clicks again.
            /// </summary>
            public void StartBuildingPoints()
            {
                cvPoints.Clear();
                IsDisp = true;
                IsBuildingPoints = true;
            }

            public void EndBuildingPoints() => IsBuildingPoints = false;

            public void ReturnBackPoint()
            {
                if (cvPoints.Count > 0)
                    cvPoints.RemoveAt(cvPoints.Count - 1);
            }

            internal void OnVerify(string message) => Verify?.Invoke(this, new ModelEventArgs(message, ID));
        }
    }
}
