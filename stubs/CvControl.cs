// Stand-in for the drawing canvas of the maker's library on top of OpenCV (not served): a WinForms control that
// shows an image fitted or zoomed, paints the polygons, adds clicked points to the polygon being built and
// reports clicks and keys through each polygon's Verify event.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static OpenCvSharp.CvDrawObj;

namespace OpenCvSharp
{
    public class CvControl : Control
    {
        private Bitmap bitmap;
        private Collection<CvDrawObj> draws = new Collection<CvDrawObj>();
        // A screen point is the image point times scale plus offset.
        private float scale = 1;
        private PointF offset;
        private PointF cursor;

        public CvControl()
        {
            DoubleBuffered = true;
            BackColor = Color.DimGray;
        }

        /// <summary>
        /// Shows an 8-bit image of 1, 3 or 4 channels, fitted to the control.
        /// </summary>
        public void DispImage(Mat mat)
        {
            Cv2.ImEncode(".bmp", mat, out byte[] buffer);
            using (var stream = new MemoryStream(buffer))
            using (var decoded = new Bitmap(stream))
                bitmap = new Bitmap(decoded);
            FitImage();
        }

        /// <summary>
        /// Takes the list to draw; the control keeps this instance and repaints.
        /// </summary>
        public void Replace(Collection<CvDrawObj> cvDraws)
        {
            draws = cvDraws;
            Invalidate();
        }

        public void FitImage()
        {
            if (bitmap == null) return;
            scale = Math.Min((float)Width / bitmap.Width, (float)Height / bitmap.Height);
            if (scale <= 0) scale = 1;
            offset = new PointF((Width - bitmap.Width * scale) / 2, (Height - bitmap.Height * scale) / 2);
            Invalidate();
        }

        /// <summary>
        /// Zooms about the centre of the control; a factor above 1 enlarges.
        /// </summary>
        public void Zoom(float factor)
        {
            ZoomAt(new PointF(Width / 2f, Height / 2f), factor);
        }

        public CvDrawPolygon GetSelectDraw()
        {
            return Polygons().FirstOrDefault(p => p.IsSelect);
        }

        private void ZoomAt(PointF at, float factor)
        {
            offset = new PointF(at.X - (at.X - offset.X) * factor, at.Y - (at.Y - offset.Y) * factor);
            scale *= factor;
            Invalidate();
        }

        private CvDrawPolygon[] Polygons() => draws.OfType<CvDrawPolygon>().ToArray();

        private CvDrawPolygon Building() => Polygons().FirstOrDefault(p => p.IsBuildingPoints);

        private PointF ToScreen(CvPoint p) => new PointF((float)p.X * scale + offset.X, (float)p.Y * scale + offset.Y);

        private CvPoint ToImage(PointF p) => new CvPoint((p.X - offset.X) / scale, (p.Y - offset.Y) / scale);

        /// <summary>
        /// The topmost shown, finished polygon under the given screen point, or null.
        /// </summary>
        private CvDrawPolygon HitTest(PointF screen)
        {
            CvPoint p = ToImage(screen);
            return Polygons().Reverse().FirstOrDefault(poly => poly.IsDisp && poly.cvPoints.Count > 2 &&
                Cv2.PointPolygonTest(poly.Points2f, new Point2f((float)p.X, (float)p.Y), false) >= 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (bitmap != null)
                e.Graphics.DrawImage(bitmap, offset.X, offset.Y, bitmap.Width * scale, bitmap.Height * scale);
            foreach (var poly in Polygons().Where(p => p.IsDisp))
            {
                PointF[] points = poly.cvPoints.Select(ToScreen).ToArray();
                using (var pen = new Pen(poly.DrawColor, poly.IsLight || poly.IsSelect ? 3 : 1))
                {
                    if (poly.IsBuildingPoints)
                    {
                        foreach (var p in points)
                            e.Graphics.DrawRectangle(pen, p.X - 2, p.Y - 2, 4, 4);
                        if (points.Length > 1)
                            e.Graphics.DrawLines(pen, points);
                        if (points.Length > 0)
                            e.Graphics.DrawLine(pen, points[points.Length - 1], cursor);
                    }
                    else if (points.Length > 1)
                    {
                        e.Graphics.DrawPolygon(pen, points);
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            CvDrawPolygon building = Building();
            if (e.Button == MouseButtons.Left && building != null)
            {
                building.cvPoints.Add(ToImage(e.Location));
            }
            else if (e.Button == MouseButtons.Left)
            {
                CvDrawPolygon hit = HitTest(e.Location);
                if (hit != null)
                {
                    foreach (var poly in Polygons())
                        poly.Set_isSelect(poly == hit);
                    hit.OnVerify("鼠标选中");
                }
            }
            else if (e.Button == MouseButtons.Right && building != null)
            {
                building.EndBuildingPoints();
                building.OnVerify("鼠标右键");
            }
            Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            CvDrawPolygon hit = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && Building() == null && hit != null)
                hit.OnVerify("双击鼠标");
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            cursor = e.Location;
            if (Building() != null)
                Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ZoomAt(e.Location, e.Delta > 0 ? 1.25f : 0.8f);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Escape || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            CvDrawPolygon building = Building();
            if (e.KeyCode == Keys.Escape && building != null)
                building.OnVerify("标注取消");
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FitImage();
        }
    }
}
