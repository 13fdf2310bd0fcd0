/*
 * Enumerates annotation-view results: showing or switching images, and showing, selecting,
 * changing, double-clicking or saving labels.
 */
namespace LabelImge.control
{
    public enum functionalAnnotatedResultCategory
    {
        显示图片,
        切换图片,
        显示标签,
        选中标签,
        更改标签,
        双击标签,
        保存标签,
        更改全部标签
    }
}
