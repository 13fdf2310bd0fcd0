/*
 * Checks the two routes that turn a saved annotation into label text, where each line is a class
 * number followed by point coordinates divided by the image size. MeanIncident.JsonToText writes
 * the text to labels/<image name>.txt under the image's folder, and AI_WindowsViewMode.JsonToText
 * returns it as a string. Both get the same record and must give the same lines, and an image with
 * no saved data gives no output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LabelImge.control;
using LabelImge.incident;
using LabelImge.Json;
using Xunit;

namespace LabelImge.Tests
{
    public class ConversionTests : TempFolderTests
    {
        /// <summary>
        /// A segmentation point, stored as the list [x, y].
        /// </summary>
        private static List<double> Point(double x, double y) => new List<double> { x, y };

        /// <summary>
        /// A 640 × 480 image with a dog, an unknown bird and a cat; the label list numbers dog 2 and cat 1.
        /// </summary>
        private JsonPara Para()
        {
            return new JsonPara
            {
                Labels = new LabelCollection { Label = new List<Label> { new Label { Name = "__background__" }, new Label { Name = "cat" }, new Label { Name = "dog" } } },
                imageData = new ImageData
                {
                    info = new Json.ImageInfo { folder = folder, name = "a.png", width = 640, height = 480 },
                    objects = new List<ObjectInfo>
                    {
                        new ObjectInfo { category = "dog", segmentation = new List<List<double>> { Point(320, 240), Point(640, 0) } },
                        new ObjectInfo { category = "bird", segmentation = new List<List<double>> { Point(1, 1) } },
                        new ObjectInfo { category = "cat", segmentation = new List<List<double>> { Point(64, 48), Point(0, 480) } },
                    }
                }
            };
        }

        /// <summary>
        /// Dog is at index 2 of the label list, and its points divide by 640 × 480: (320, 240)
        /// gives 0.5 0.5 and (640, 0) gives 1 0. Cat, at index 1, gives 0.1 0.1 from (64, 48) and 0
        /// 1 from (0, 480). Bird has no entry in the list, so it gets no line.
        /// </summary>
        private static readonly string Expected = "2 0.5 0.5 1 0" + Environment.NewLine + "1 0.1 0.1 0 1" + Environment.NewLine;

        [Fact]
        public void DataConversionWritesOneLabelFilePerImage()
        {
            MeanIncident.JsonToText(Para());

            Assert.Equal(Expected, File.ReadAllText(Path.Combine(folder, "labels", "a.txt")));
        }

        [Fact]
        public void TrainingLabelTextMatchesTheConversion()
        {
            Assert.Equal(Expected, AI_WindowsViewMode.JsonToText(Para()));
        }

        [Fact]
        public void AnImageWithoutSavedOutlinesGetsNoLabels()
        {
            JsonPara para = Para();
            para.imageData = null;

            MeanIncident.JsonToText(para);

            // With no image data, no labels folder may be created and the text route returns an
            // empty string.
            Assert.False(Directory.Exists(Path.Combine(folder, "labels")));
            Assert.Equal("", AI_WindowsViewMode.JsonToText(para));
        }
    }
}
