/*
 * Handles the toolbar's messages and the events raised by individual polygons. MeanIcon_Executed
 * maps each message text to navigation, zoom, save, delete, edit or one step of polygon drawing.
 * DrawPolygon starts a new polygon in the first ticked class and records the panel's view model in
 * annotatedResultViewModel. CvDrawPolygon_Verify reads that view model when a polygon reports a
 * right-click, selection, double-click or cancel. IsDraw finds the polygon still being built,
 * which finishing, cancelling and undoing all act on.
 */
using Newtonsoft.Json;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using LabelImge.control;
using LabelImge.HelperTools;
using LabelImge.Json;
using LabelImge.view;
using OpenCvSharp;
using static OpenCvSharp.CvDrawObj;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Serialization;

namespace LabelImge.incident
{
    /// <summary>
    /// Handles toolbar messages and polygon events; annotatedResultViewModel holds the view model
    /// the polygon events refer to.
    /// </summary>
    public static class MeanIconIncident
    {
        public static AnnotatedResultViewModel annotatedResultViewModel;

        public static void MeanIcon_Executed(ModelEventArgs e, MainWindow mainWindow, CvControl cvControl)
        {
            // Shared out variable for the IsDraw calls; it holds the position of the polygon being
            // built in both cvDraws and LabelName.
            int selectIndex = 0;
            switch (e.Message)
            {
                case "绘制多边形":
                    DrawPolygon(mainWindow, cvControl);
                    break;

                case "上一张图片":
                    mainWindow.AnnotatedResult.ViewModel.NextImage("last");
                    break;

                case "下一张图片":
                    mainWindow.AnnotatedResult.ViewModel.NextImage("next");
                    break;

                case "回退":
                    // Like key W: drops the last point of the polygon being built.
                    if (mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo != null)
                    {
                        if (IsDraw(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws, out selectIndex))//检查是否已经绘制过
                        {
                            CvDrawPolygon cvDrawPolygon = mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws[selectIndex] as CvDrawPolygon;
                            cvDrawPolygon.ReturnBackPoint();
                            cvControl.Invalidate();
                        }
                    }
                    break;

                case "标注完成":
                    if (mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo != null)
                    {
                        if (IsDraw(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws, out selectIndex))//检查是否已经绘制过
                        {
                            CvDrawPolygon cvDrawPolygon = mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws[selectIndex] as CvDrawPolygon;
                            // Ending the build first stops the polygon from taking points before
                            // it is kept or removed.
                            cvDrawPolygon.EndBuildingPoints();
                            if (cvDrawPolygon.cvPoints.Count <= 2)
                            {
                                mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws.Remove(cvDrawPolygon);//舍弃少于三个点的多边形
                                mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.LabelName.RemoveAt(selectIndex);
                                cvDrawPolygon.Verify += CvDrawPolygon_Verify;//绑定验证和事件
                            }
                            // ChangeDraw runs whether or not the outline was kept, and Replace
                            // then gives the control the updated list.
                            mainWindow.AnnotatedResult.ViewModel.ChangeDraw();

                            cvControl.Replace(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws);
                        }
                    }
                    break;

                case "标注取消":
                    if (mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo != null)
                    {
                        if (IsDraw(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws, out selectIndex))//检查是否已经绘制过
                        {
                            CvDrawPolygon cvDrawPolygon = mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws[selectIndex] as CvDrawPolygon;
                            cvDrawPolygon.EndBuildingPoints();
                            mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws.Remove(cvDrawPolygon);//把取消的舍弃
                            mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.LabelName.RemoveAt(selectIndex);
                            mainWindow.AnnotatedResult.ViewModel.ChangeDraw();
                            cvControl.Replace(mainWindow.AnnotatedResult.ViewModel.SeletedImageInfo.cvDraws);
                        }
                    }
                    break;

                case "编辑多边形":
                    AnnotatedResultIncident.MouseDoubleClick(mainWindow.ClassID.ClassIDViewModel, mainWindow.AnnotatedResult, 
                        mainWindow.AnnotatedResult.ViewModel.SelectedTagInfo);
                    break;

                case "删除多边形":
                    mainWindow.AnnotatedResult.ViewModel.ExecuteDeleteCommand();
                    break;

                case "保存":
                    AnnotatedResultIncident.SaveTag(mainWindow.AnnotatedResult.ViewModel, mainWindow.ClassID.ClassIDViewModel);
                    break;

                case "放大":
                    // 1.25 and 0.8 are reciprocals, so one zoom in followed by one zoom out
                    // returns to the same scale.
                    cvControl.Zoom(1.25f);
                    break;

                case "缩小":
                    cvControl.Zoom(0.8f);
                    break;

                case "适应窗口":
                    cvControl.FitImage();
                    break;

                case "显示隐藏":
                    // Same toggle as the V key: the flag is flipped, then hide_Disp applies it.
                    mainWindow.AnnotatedResult.ViewModel.IsDisp = !mainWindow.AnnotatedResult.ViewModel.IsDisp;
                    mainWindow.AnnotatedResult.ViewModel.hide_Disp();
                    break;
            }
        }

        public static void DrawPolygon(MainWindow mainWindow, CvControl cvControl)
        {
            // Stored for CvDrawPolygon_Verify, which uses this view model for every polygon's
            // events.
            annotatedResultViewModel = mainWindow.AnnotatedResult.ViewModel;
            if (annotatedResultViewModel.image != null && annotatedResultViewModel.SeletedImageInfo != null)
            {
                // Only one polygon may be under construction at a time; if one already is, this
                // call does nothing.
                if (IsDraw(annotatedResultViewModel.SeletedImageInfo.cvDraws, out int index)) return;//检查是否已经绘制过
                foreach (var classes in mainWindow.ClassID.ClassIDViewModel.Categories)
                {
                    if (classes.SelectClass)
                    {
                        // A ticked class whose brush is not solid is skipped, and the search moves
                        // on to the next ticked class.
                        if (classes.Foreground is SolidColorBrush solidColorBrush)
                        {
                            Color drawingColor = ConvertMediaColorToDrawingColor(solidColorBrush.Color);
                            annotatedResultViewModel.SeletedImageInfo.Set_Disp(false, -1); //关闭所有显示
                            // The label name is added before the polygon so both lists grow
                            // together; the polygon's id is the count before adding, which is its
                            // index.
                            annotatedResultViewModel.SeletedImageInfo.LabelName.Add(classes.ClassName);
                            annotatedResultViewModel.SeletedImageInfo.cvDraws.Add(new CvDrawPolygon(drawingColor, annotatedResultViewModel.SeletedImageInfo.cvDraws.Count));
                            CvDrawPolygon cvDrawPolygon = annotatedResultViewModel.SeletedImageInfo.cvDraws[annotatedResultViewModel.SeletedImageInfo.cvDraws.Count - 1] as CvDrawPolygon;
                            cvDrawPolygon.Verify += CvDrawPolygon_Verify;//绑定验证和事件
                            cvControl.Replace(annotatedResultViewModel.SeletedImageInfo.cvDraws);//绘制到控制

                            break;//绘制一个就跑
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the event's message. A right-click refreshes the tags, sets IsDisp and
        /// reapplies display through hide_Disp.
        /// </summary>
        public static void CvDrawPolygon_Verify(object sender, CvDrawPolygon.ModelEventArgs e)
        {
            if (e.Message == "鼠标右键")
            {
                annotatedResultViewModel.ChangeDraw();
                annotatedResultViewModel.IsDisp = true;
                annotatedResultViewModel.hide_Disp();
            }
            else if (e.Message == "鼠标选中")
            {
                // Selection and double-click find the tag whose cvPolygonsIndex equals the
                // polygon's id; an id with no matching tag changes nothing.
                foreach (var tagInfo in annotatedResultViewModel.TagInfoss)
                {
                    if (tagInfo.cvPolygonsIndex == e.ID)
                    {
                        annotatedResultViewModel.SelectedTagInfo = tagInfo;
                        break;
                    }
                }
            }
            else if (e.Message == "双击鼠标")
            {
                foreach (var tagInfo in annotatedResultViewModel.TagInfoss)
                {
                    if (tagInfo.cvPolygonsIndex == e.ID)
                    {
                        annotatedResultViewModel.SelectedTagInfo = tagInfo;
                        // Double-click raises 双击标签 through the view model, the same message text
                        // that AnnotatedResult_Executed handles with MouseDoubleClick.
                        annotatedResultViewModel.SetEventHandler(tagInfo, "双击标签");
                        break;
                    }
                }
            }
            else if (e.Message == "标注取消")
            {
                annotatedResultViewModel.Info(e.Message);
            }
        }

        /// <summary>
        /// Returns true with index set to the first polygon still being built. Example: with three
        /// polygons where the third is building, index is 2; with none building, it returns false
        /// and index ends equal to the count.
        /// </summary>
        public static bool IsDraw(Collection<CvDrawObj> cvDraws, out int index)
        {
            index = 0;
            //是否已经绘制
            foreach (CvDrawObj cvDrawObj in cvDraws)
            {
                CvDrawPolygon selectCvDrawObj = cvDrawObj as CvDrawPolygon;
                if (selectCvDrawObj.IsBuildingPoints)
                {
                    return true;
                }
                index += 1;
            }

            return false;
        }

        /// <summary>
        /// Copies alpha, red, green and blue unchanged between the WPF and System.Drawing colour
        /// types.
        /// </summary>
        private static Color ConvertMediaColorToDrawingColor(System.Windows.Media.Color mediaColor)
        {
            return Color.FromArgb(
                mediaColor.A,
                mediaColor.R,
                mediaColor.G,
                mediaColor.B
            );
        }
    }
}
