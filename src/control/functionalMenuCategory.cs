/*
 * Enumerates menu actions: new or open project, image folder, conversions, AI setup, smart
 * labeling and settings.
 */
namespace LabelImge.control
{
    public enum functionalMenuCategory
    {
        新建工程,
        读取工程,
        图片文件夹,
        数据转换,
        批量转换,
        初始化AI,
        智能标注,
        设置
    }
}
