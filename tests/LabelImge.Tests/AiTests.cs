/*
 * Tests of model loading, inference and project creation, run against the stub inference engine.
 * The constructor builds a model folder holding one empty seg.engine file and makes the test's
 * folder the working directory, since the model list is read relative to it. Dispose puts the old
 * working directory back before the folder is deleted. Each test then drives AILoadViewModel or
 * AI_WindowsViewMode and checks what they list, load, find or write.
 */
using System;
using System.IO;
using LabelImge.control;
using OpenCvSharp;
using Xunit;

namespace LabelImge.Tests
{
    /// <summary>
    /// The model list is read from ./model, so these tests run in a folder of their own.
    /// </summary>
    public class AiTests : TempFolderTests
    {
        private readonly string startFolder = Directory.GetCurrentDirectory();

        public AiTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "model"));
            Directory.SetCurrentDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "model", "seg.engine"), "");
        }

        public override void Dispose()
        {
            // Restored before base.Dispose deletes the folder, so the folder being removed is no
            // longer the process's working directory.
            Directory.SetCurrentDirectory(startFolder);
            base.Dispose();
        }

        [Fact]
        public void InitAiListsEngineFilesAndLoadsThenUnloads()
        {
            // This is not an .engine file, and the expected list holds only seg.engine, so it must
            // be filtered out.
            File.WriteAllText(Path.Combine(folder, "model", "notes.txt"), "");
            var ai = new AILoadViewModel();

            ai.Update();
            Assert.Equal(new[] { "seg.engine" }, ai.AiClasses);

            // No file stands behind this name, so the stub's Init reports it as missing and the
            // device is expected to stay off.
            ai.SelectAiClass = "missing.engine";
            ai.InitModel.Execute(null);
            Assert.False(ai.DeviceStatic);

            ai.SelectAiClass = "seg.engine";
            ai.InitModel.Execute(null);
            Assert.True(ai.DeviceStatic);
            // Running the command a second time on a loaded model is expected to unload it, so the
            // command toggles.
            ai.InitModel.Execute(null);
            Assert.False(ai.DeviceStatic);
        }

        [Fact]
        public void ModelRunGivesOnePolygonPerRegion()
        {
            string path = Path.Combine(folder, "two.png");
            // A black picture of 80 rows by 100 columns with two white rectangles, which a
            // thickness of -1 fills.
            using (var mat = new Mat(80, 100, MatType.CV_8UC3, Scalar.All(0)))
            {
                mat.Rectangle(new Rect(10, 10, 20, 30), Scalar.All(255), -1);
                mat.Rectangle(new Rect(60, 20, 25, 25), Scalar.All(255), -1);
                Cv2.ImWrite(path, mat);
            }
            var ai = new AILoadViewModel();
            // No model is loaded yet, so a run is expected to find nothing.
            Assert.Empty(ai.Run(path));

            ai.SelectAiClass = "seg.engine";
            ai.InitModel.Execute(null);
            var polygons = ai.Run(path);

            // Each white rectangle is expected to come back as one polygon of class 1, traced by
            // its four corners.
            Assert.Equal(2, polygons.Count);
            Assert.All(polygons, p => Assert.Equal(1, p.Index));
            Assert.All(polygons, p => Assert.Equal(4, p.CvPoints.Count));

            // An unreadable file must give an empty result rather than an exception.
            File.WriteAllText(path, "not an image");
            Assert.Empty(ai.Run(path));
        }

        [Fact]
        public void NewProjectMakesFoldersAndCopiesWeights()
        {
            // Weights are looked up in the Ststem folder beside the running program, not in the
            // test folder. Each file holds its own name so the copies can be told apart.
            string weights = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ststem");
            Directory.CreateDirectory(weights);
            string[] names = { "yolo11n.pt", "yolov8n.pt", "yolov8n-seg.pt" };
            foreach (var name in names)
                File.WriteAllText(Path.Combine(weights, name), name);
            string project = Path.Combine(folder, "project");

            AI_WindowsViewMode.CreateAiProject(project);

            Assert.Equal(project, AI_WindowsViewMode.markPath);
            Assert.True(Directory.Exists(Path.Combine(project, "images")));
            Assert.True(Directory.Exists(Path.Combine(project, "labels")));
            foreach (var name in names)
                Assert.Equal(name, File.ReadAllText(Path.Combine(project, name)));
        }
    }
}
