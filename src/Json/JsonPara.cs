/*
 * Defines the shapes of an annotation file. JsonPara pairs per-image data with a label collection.
 * The image data holds image info and a list of objects, each with a category, group, polygon
 * segmentation, area, layer, bbox, crowd flag and note. The label collection is serialized to YAML
 * with YamlDotNet, and each Label keeps its color as a raw string that is converted to a brush
 * only when read.
 */
using System.Collections.Generic;
using System.Windows.Media;
using YamlDotNet.Serialization;
 
namespace LabelImge.Json
{
    /// <summary>
    /// 标注文件的参数
    /// </summary>
    public class JsonPara
    {
        public ImageData imageData { get; set; }
        public LabelCollection Labels { get; set; }
    }
	//保存yaml格式相关的参数
	public class LabelCollection
	{
        [YamlMember(Alias = "label")]

        public List<Label> Label { get; set; }
    }
    public class ImageData
    {   
        public ImageInfo info { get; set; }

  
        public List<ObjectInfo> objects { get; set; }
    }
    public class ObjectInfo
    {
        public string category { get; set; }

        public int group { get; set; }

        public List<List<double>> segmentation { get; set; } 

        public double area { get; set; }

        public double layer { get; set; }

        public List<double> bbox { get; set; }

        public bool isCrowd { get; set; }

        public string note { get; set; }
    }
    public class Label
    {
        private string _color; // 原始字符串存储

        [YamlMember(Alias = "color", ApplyNamingConventions = false)]
        public string ColorString
        {
            get => _color;
            set => _color = value;
        }

        /// <summary>
        /// Not written to YAML, so only ColorString round-trips. Each read parses the string again
        /// and returns a new brush.
        /// </summary>
        [YamlIgnore]
        public SolidColorBrush Color
        {
            get
            {
                try
                {
                    // Accepts the color strings ColorConverter understands, such as "#FFFF0000". A
                    // string it cannot parse throws and lands in the catch below.
                    var color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(_color);
                    return new SolidColorBrush(color);
                }
                catch
                {
                    return new SolidColorBrush(Colors.Black); // 解析失败时返回黑色
                }
            }
        }

        [YamlMember(Alias = "name", ApplyNamingConventions = false)]
        public string Name { get; set; }
    }
}
