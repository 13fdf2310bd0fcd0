namespace LabelImge.Json
{
    /// <summary>
    /// 图片信息, the info block of a saved JSON.
    /// </summary>
    public class ImageInfo
    {
        public string description { get; set; }
        public string folder { get; set; }
        public string name { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public int depth { get; set; }
        public string note { get; set; }
    }
}
