/*
 * Maps key presses in the main window to the same annotation actions as the toolbar. A and D
 * change image, C starts a polygon, Escape cancels it and W removes its last point. R reopens the
 * selected polygon's outline, V toggles visibility, S saves, Delete removes, and Q adds polygons
 * predicted by the model. AItoPoint turns the model's points into coloured, labelled polygons
 * appended to the current image, using the label list saved with that image.
 */
using LabelImge.control;
using LabelImge.incident;
using OpenCvSharp;
using static OpenCvSharp.CvDrawObj;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace LabelImge.incident
{
    public class KeyDownIncident
    {
        public static void KeyDown_Executed(KeyEventArgs e, MainWindow mainWindow, CvControl cvControl)
        {
            AnnotatedResultViewModel annotatedR = mainWindow.AnnotatedResult.ViewModel;
            // Key.Up has a case but does nothing and leaves the key unhandled, just like any key
            // not listed.
            switch (e.Key)
            {
                case Key.Up:
                    break;

                case Key.A:
                    annotatedR.NextImage("last");
                    // Marking the key handled stops WPF from passing it on to further handlers.
                    e.Handled = true;
                    break;

                case Key.D:
                    annotatedR.NextImage("next");
                    e.Handled = true;
                    break;

                case Key.Delete:
                    annotatedR.ExecuteDeleteCommand();
                    e.Handled = true;
                    break;

                case Key.C:
                    MeanIconIncident.DrawPolygon(mainWindow, cvControl);
                    e.Handled = true;
                    break;

                case Key.V:
                    // The flag is flipped first, and hide_Disp then applies the new value.
                    annotatedR.IsDisp = !annotatedR.IsDisp;
                    annotatedR.hide_Disp();
                    e.Handled = true;
                    break;

                case Key.S:
                    AnnotatedResultIncident.SaveTag(annotatedR, mainWindow.ClassID.ClassIDViewModel);
                    e.Handled = true;
                    break;

                case Key.Q:
                    // Runs the model on the current image path; without a selected image it does
                    // nothing. This needs JsonPara.Labels to exist.
                    if (annotatedR.SeletedImageInfo != null)
                    {
                        List<AiPoint> points = mainWindow.Means.MenuViewModel.Run(annotatedR.SeletedImageInfo.ImagePath);
                        // Model results are appended to the existing drawings; ChangeDraw and
                        // Replace then refresh the tags and the control.
                        AItoPoint(annotatedR.SeletedImageInfo, points);
                        annotatedR.ChangeDraw();
                        cvControl.Replace(annotatedR.SeletedImageInfo.cvDraws);
                    }
                    e.Handled = true;
                    break;

                case Key.Escape:
                    if (annotatedR.SeletedImageInfo != null)
                    {
                        // Escape drops the polygon being built. EndBuildingPoints closes it, then
                        // it and its label name are removed at the same index, keeping cvDraws and
                        // LabelName parallel.
                        if (MeanIconIncident.IsDraw(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws, out int selectIndex))//检查是否已经绘制过
                        {
                            CvDrawPolygon cvDrawPolygon = mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws[selectIndex] as CvDrawPolygon;
                            cvDrawPolygon.EndBuildingPoints();
                            mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws.Remove(cvDrawPolygon);//把取消的舍弃
                            mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.LabelName.RemoveAt(selectIndex);
                            mainWindow.AnnotatedResult.ViewModel.ChangeDraw();
                            cvControl.Replace(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.W:
                    if (mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo != null)
                    {
                        if (MeanIconIncident.IsDraw(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws, out int selectIndex))//检查是否已经绘制过
                        {
                            CvDrawPolygon cvDrawPolygon = mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws[selectIndex] as CvDrawPolygon;
                            // Only Invalidate is needed here: the polygon stays in the list and
                            // just redraws with one point fewer.
                            cvDrawPolygon.ReturnBackPoint();
                            cvControl.Invalidate();
                        }
                    }
                    e.Handled = true;
                    break;

                case Key.R://改变轮廓
                    // R works on the polygon selected in the control; with none selected, the key
                    // is still consumed.
                    CvDrawPolygon select = cvControl.GetSelectDraw();
                    if (select != null)
                        select.StartBuildingPoints();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Each predicted shape becomes a polygon appended after the current ones, with its label
        /// name added to LabelName at the same position.
        /// </summary>
        public static void AItoPoint(ImageInfo imageInfo, List<AiPoint> aiPoints)
        {
            for (int i = 0; i < aiPoints.Count; i++)
            {
                CvDrawPolygon cvDrawPolygon = new CvDrawPolygon(aiPoints[i].CvPoints);
                int index = 0;
                // The model's class index is used only when it is a valid label position;
                // otherwise label 0 is used. With three labels, Index 2 stays 2, Index 3 passes
                // this test but fails the next and becomes 0, and Index 5 fails this test and
                // stays 0.
                if (!(imageInfo.JsonPara.Labels.Label.Count < aiPoints[i].Index))
                {
                    index = aiPoints[i].Index;
                }

                if (!(index < imageInfo.JsonPara.Labels.Label.Count))
                {
                    index = 0;
                }

                System.Windows.Media.SolidColorBrush color = imageInfo.JsonPara.Labels.Label[index].Color;
                string labelName = imageInfo.JsonPara.Labels.Label[index].Name;
                System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(
                        color.Color.A,
                        color.Color.R,
                        color.Color.G,
                        color.Color.B
                    );
                cvDrawPolygon.ChangeColor(drawingColor);
                imageInfo.LabelName.Add(labelName);

                // The id equals the new polygon's position in cvDraws, the value that polygon
                // events match against a tag's cvPolygonsIndex.
                cvDrawPolygon.Changeid(imageInfo.cvDraws.Count());
                cvDrawPolygon.Verify += MeanIconIncident.CvDrawPolygon_Verify;//绑定验证和事件
                imageInfo.cvDraws.Add(cvDrawPolygon);
            }
        }


    }
}
