/*
 * Enumerates editing actions: image navigation, drawing, editing or deleting polygons, saving,
 * zooming, fitting and showing or hiding.
 */
namespace LabelImge.control
{
    public enum functionalCategory
    {
        上一张图片,
        下一张图片,
        绘制多边形,
        回退,
        标注完成,
        标注取消,
        编辑多边形,
        删除多边形,
        保存,
        放大,
        缩小,
        适应窗口,
        显示隐藏

    }
}
