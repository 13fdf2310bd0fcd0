/*
 * Tests of Tools.SetJson, which fills a saved record from an image's path, its polygons and their
 * label names, and of hiding one outline by index. Each test draws a fresh 60 × 40 black image
 * with a 10 × 20 rectangle and a right triangle, named cat and dog in that order. The tests then
 * check the size, categories, groups, areas, boxes and points that are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LabelImge.HelperTools;
using LabelImge.Json;
using Newtonsoft.Json;
using OpenCvSharp;
using Xunit;

namespace LabelImge.Tests
{
    public class SaveTests : TempFolderTests
    {
        /// <summary>
        /// The rectangle encloses 10 × 20 = 200 pixels and the triangle, with legs of 10, encloses
        /// 50. Label names pair with polygons by position.
        /// </summary>
        private control.ImageInfo DrawnImage()
        {
            string path = Path.Combine(folder, "img.png");
            using (var mat = new Mat(40, 60, MatType.CV_8UC3, Scalar.All(0)))
                Cv2.ImWrite(path, mat);
            var image = new control.ImageInfo { ImagePath = path };
            image.cvDraws.Add(new CvDrawObj.CvDrawPolygon(new List<CvPoint> { new CvPoint(0, 0), new CvPoint(10, 0), new CvPoint(10, 20), new CvPoint(0, 20) }));
            image.cvDraws.Add(new CvDrawObj.CvDrawPolygon(new List<CvPoint> { new CvPoint(20, 5), new CvPoint(30, 5), new CvPoint(20, 15) }));
            image.LabelName.AddRange(new[] { "cat", "dog" });
            return image;
        }

        [Fact]
        public void SaveDescribesTheImageAndItsPolygons()
        {
            ImageData data = Tools.SetJson(new ImageData(), DrawnImage());

            Assert.Equal(folder, data.info.folder);
            Assert.Equal("img.png", data.info.name);
            Assert.Equal(60, data.info.width);
            Assert.Equal(40, data.info.height);
            // Depth is the channel count of the three-channel picture.
            Assert.Equal(3, data.info.depth);
            Assert.Equal(2, data.objects.Count);
            ObjectInfo cat = data.objects[0];
            // The group is the 1-based position: cat comes first and gets 1, dog comes second and
            // gets 2.
            Assert.Equal(("cat", 1, 200.0), (cat.category, cat.group, cat.area));
            // The box is [x1, y1, x2, y2], here the rectangle's corners (0, 0) and (10, 20).
            Assert.Equal(new List<double> { 0, 0, 10, 20 }, cat.bbox);
            Assert.Equal(new List<double> { 10, 20 }, cat.segmentation[2]);
            Assert.Equal(("dog", 2, 50.0, 3), (data.objects[1].category, data.objects[1].group, data.objects[1].area, data.objects[1].segmentation.Count));
            Assert.Contains("\"depth\": 3", JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        [Fact]
        public void SaveKeepsObjectsTheRecordAlreadyHolds()
        {
            var loaded = new ImageData { objects = new List<ObjectInfo> { new ObjectInfo { category = "old" } } };

            ImageData data = Tools.SetJson(loaded, DrawnImage());

            // A record that already has objects keeps only those, while its info block is still
            // filled.
            Assert.Equal("old", Assert.Single(data.objects).category);
            Assert.Equal(3, data.info.depth);
        }

        [Fact]
        public void SaveOfAnImageThatCannotBeReadGivesZeroSize()
        {
            control.ImageInfo image = DrawnImage();
            File.WriteAllText(image.ImagePath, "not an image");

            ImageData data = Tools.SetJson(new ImageData(), image);

            // An unreadable image gives a size of zero, but the polygons are still saved.
            Assert.Equal((0, 0, 0), (data.info.width, data.info.height, data.info.depth));
            Assert.Equal(2, data.objects.Count);
        }

        /// <summary>
        /// A shape that is not a polygon, placed at an index that Set_Disp must pass over without
        /// error.
        /// </summary>
        private class OtherShape : CvDrawObj { }

        [Fact]
        public void HidingOneOutlineByIndexLeavesTheOthers()
        {
            control.ImageInfo image = DrawnImage();
            image.cvDraws.Add(new OtherShape());

            image.Set_Disp(false, 0);
            // Index 2 is the non-polygon shape, and the call is expected to leave it alone and not
            // throw.
            image.Set_Disp(false, 2);

            Assert.False(((CvDrawObj.CvDrawPolygon)image.cvDraws[0]).IsDisp);
            Assert.True(((CvDrawObj.CvDrawPolygon)image.cvDraws[1]).IsDisp);
        }
    }
}
