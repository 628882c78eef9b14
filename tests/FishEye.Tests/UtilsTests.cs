/*
 * Checks the utility helpers against fixed expected values. The cases are foot-to-metric
 * conversions both ways, unique file names in a temporary folder, the custom graphics styles and
 * arrow material created in a document, and the settings file that MainCfg reads. Each test sets
 * up its own documents or files and puts back anything it shares: the temporary folder is deleted,
 * and the shipped MainCfg.txt is written back and re-read even when an assertion fails. The tests
 * depend on static ids in CustomGraphicsStyles and on the MainCfg singleton.
 */
using System;
using System.IO;
using System.Linq;
using Alviria.Revit.FishEye;
using Alviria.Revit.SphericalShotsAPI.Utils;
using Alviria.Revit.Utils;
using Autodesk.Revit.DB;
using Xunit;
using static FishEye.Tests.TestRevit;

namespace FishEye.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// The category and material names are this prefix followed by a short suffix such as
        /// "XAxis" or "Arrow".
        /// </summary>
        const string Prefix = "ZenveRix.FishEye.CameraVisualisation.";

        [Fact]
        public void UnitConverter_ConvertsFeetToMetricUnitsAndBack()
        {
            // One foot is 304.8 mm, and the area and volume factors are 0.3048 squared and cubed,
            // each compared to 9 decimal places.
            Assert.Equal(304.8, UnitConverter.Millimeters(1), 9);
            Assert.Equal(0.3048, UnitConverter.Meters(1), 9);
            Assert.Equal(0.09290304, UnitConverter.SquareMeters(1), 9);
            Assert.Equal(0.028316846592, UnitConverter.CubicMeters(1), 9);
            Assert.Equal(1, UnitConverter.FromMillimeters(304.8), 9);
            Assert.Equal(1, UnitConverter.FromMeters(0.3048), 9);
            Assert.Equal(1, UnitConverter.FromSquareMeters(0.09290304), 9);
            Assert.Equal(1, UnitConverter.FromCubicMeters(0.028316846592), 9);
        }

        [Fact]
        public void GetUniqueFilename_KeepsAFreeName_AndCountsUpPastTakenOnes()
        {
            // A new folder named after a GUID means no earlier files can collide with the names
            // being tested.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string In(string name) => Path.Combine(dir, name);
            try
            {
                Assert.Equal(In("pano.jpg"), StringUtils.GetUniqueFilename(In("pano.jpg")));
                File.WriteAllText(In("pano.jpg"), "");
                // Once pano.jpg exists, the counter goes before the extension, and with
                // pano(1).jpg also taken, counting moves on to (2).
                Assert.Equal(In("pano(1).jpg"), StringUtils.GetUniqueFilename(In("pano.jpg")));
                File.WriteAllText(In("pano(1).jpg"), "");
                Assert.Equal(In("pano(2).jpg"), StringUtils.GetUniqueFilename(In("pano.jpg")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UpdateGraphicsStyles_CreatesTheStylesOnce_AndFindsThemAgain()
        {
            var (doc, _) = NewDoc();
            Tx(doc, () => CustomGraphicsStyles.UpdateGraphicsStyles(doc));
            // Counts the elements after the first call, and the second call must add none, so
            // existing styles are found again rather than made twice.
            var count = Count(doc);
            Tx(doc, () => CustomGraphicsStyles.UpdateGraphicsStyles(doc));

            Assert.Equal(count, Count(doc));
            var ids = new[] { CustomGraphicsStyles.XAxeGraphicsStyleId, CustomGraphicsStyles.YAxeGraphicsStyleId, CustomGraphicsStyles.ZAxeGraphicsStyleId, CustomGraphicsStyles.OtherLinesGraphicsStyleId };
            var names = ids.Select(id => ((GraphicsStyle)doc.GetElement(id)).GraphicsStyleCategory.Name);
            // The expected names follow the order of the ids array: X, Y, Z, then Other.
            Assert.Equal(new[] { "XAxis", "YAxis", "ZAxis", "Other" }.Select(n => Prefix + n), names);
        }

        [Fact]
        public void UpdateGraphicsStyles_GivesEachDocumentItsBlueArrowMaterial()
        {
            // Two separate documents check that ArrowMaterialId points into each document in turn
            // rather than keeping the first one's material.
            foreach (var doc in new[] { NewDoc().doc, NewDoc().doc })
            {
                Tx(doc, () => CustomGraphicsStyles.UpdateGraphicsStyles(doc));
                var material = doc.GetElement(CustomGraphicsStyles.ArrowMaterialId) as Material;

                Assert.Equal(Prefix + "Arrow", material?.Name);
                Assert.Equal(200, material.Color.Blue);
            }
        }

        [Fact]
        public void MainCfgInit_ReadsOffsetInMillimetresAndAngleInDegrees_FromTheFileBesideTheAssembly()
        {
            // The settings are read from the file beside the assembly, so the test overwrites that
            // file and keeps the shipped text to restore.
            var path = Path.Combine(Path.GetDirectoryName(typeof(MainCfg).Assembly.Location), "MainCfg.txt");
            var shipped = File.ReadAllText(path);
            try
            {
                // The middle line is not a setting and must be skipped, and the spaces around "="
                // must be accepted, so 304.8 mm reads as 1 foot and 90 degrees as π/2.
                File.WriteAllText(path, "ShotpointOffset=304.8\nnot a setting\nFaceAngle = 90\n");
                MainCfg.Instance.Init();

                Assert.Equal(1, MainCfg.Instance.ShotpointOffset, 9);
                Assert.Equal(Math.PI / 2, MainCfg.Instance.FaceAngle, 9);
            }
            finally
            {
                File.WriteAllText(path, shipped);
                // Re-reading the restored file gives later tests the shipped values again.
                MainCfg.Instance.Init();
            }
        }
    }
}
