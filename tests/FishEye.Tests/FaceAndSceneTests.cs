/*
 * Tests how RevitFaceConverter splits faces into triangular regions and how SceneCreator turns the
 * visible faces of a view into coloured triangles. Region numbers start at 1 and continue across
 * faces. An edge of a triangle that does not lie on the face outline is marked as excluded. A
 * scene's colour comes from the face's material, unless a display property and scale are set.
 */
using System.Collections.Generic;
using System.Linq;
using Alviria.Revit.SphericalShotsAPI;
using Autodesk.Revit.DB;
using Xunit;
using static FishEye.Tests.TestRevit;

namespace FishEye.Tests
{
    public class FaceAndSceneTests
    {
        /// <summary>
        /// Six outline points: each corner A, B, C is followed by Mid of it and the next corner.
        /// The ear clipping below splits this outline into four triangles that have inner edges.
        /// </summary>
        static readonly XYZ[] Hexagon = { A, Mid(A, B), B, Mid(B, C), C, Mid(C, A) };

        [Fact]
        public void ConvertFace_GivesReversedTriangles_WithMaterialAndElementProperties()
        {
            var (doc, _) = NewDoc();
            var material = Material(doc, 10, 20, 30);
            var converter = new RevitFaceConverter(doc, new RevitGeometryConverter());
            converter.convertFace(Face(doc, material, new Dictionary<string, double> { ["lux"] = 250 }, A, B, C));

            // The only triangle becomes region 1 of face 1, so the face and region indices both
            // start at 1.
            Assert.Equal(new[] { 1 }, converter.getFaces()[1]);
            // Regions keep their points in reverse order: C, B, A.
            Assert.Equal(new[] { C, B, A }.Select(p => new AdvancedXYZ(p)), converter.getRegions()[1]);
            // All three edges lie on the outline, so none is excluded.
            Assert.Empty(converter.getRegionsExcludedEdges()[1]);
            Assert.Equal(material, converter.getMaterials()[1]);
            Assert.Equal(250, converter.getProperties()[1]["lux"]);
        }

        [Fact]
        public void ConvertFace_CountsRegionsOnAcrossFaces_AndExcludesEdgesOffTheOutline()
        {
            var (doc, _) = NewDoc();
            var converter = new RevitFaceConverter(doc, new RevitGeometryConverter());
            converter.convertFace(Face(doc, ElementId.InvalidElementId, null, A, B, C));
            converter.convertFace(Face(doc, ElementId.InvalidElementId, null, Hexagon));

            // Ear clipping gives (mCA, A, mAB), (mCA, mAB, B), (mCA, B, mBC), (mBC, C, mCA).
            Assert.Equal(new[] { 2, 3, 4, 5 }, converter.getFaces()[2]);
            // Edges are counted on the reversed points. For example, (mCA, A, mAB) is stored as
            // (mAB, A, mCA): edges 1 and 2 are on the outline, and edge 3, mCA to mAB, is inside,
            // giving [3]. The hexagon's regions continue at 2 to 5 after the first face's region
            // 1.
            var excluded = converter.getFaces()[2].Select(r => converter.getRegionsExcludedEdges()[r].ToArray());
            Assert.Equal(new[] { new[] { 3 }, new[] { 2, 3 }, new[] { 2, 3 }, new[] { 3 } }, excluded);
            // An invalid material id is kept as it is, not skipped.
            Assert.Equal(ElementId.InvalidElementId, converter.getMaterials()[5]);
            // Faces given null properties add no entries.
            Assert.Empty(converter.getProperties());
        }

        [Fact]
        public void DeleteLineFromRender_IsTrueOnlyForALineCoveringAnOutlineEdge()
        {
            var (doc, _) = NewDoc();
            var converter = new RevitFaceConverter(doc, new RevitGeometryConverter());
            var face = new PlanarFace(new[] { A, B, C }, ElementId.InvalidElementId);

            // The test relies on the first line covering an outline edge of A, B, C, and on the
            // parallel line one unit away covering none.
            Assert.True(converter.deleteLineFromRender(face, Line.CreateBound(new XYZ(-1, 0, 0), new XYZ(5, 0, 0))));
            Assert.False(converter.deleteLineFromRender(face, Line.CreateBound(new XYZ(-1, -1, 0), new XYZ(5, -1, 0))));
        }

        [Fact]
        public void CreateScene_HoldsTheVisibleFacesButNoMarkers_AndLetsMakeShotAim()
        {
            var (doc, view) = NewDoc();
            var marker = Marker(view);
            Face(doc, Material(doc, 10, 20, 30), null, Hexagon);
            var hidden = Face(doc, ElementId.InvalidElementId, null, A, B, new XYZ(4, 4, 0));
            Tx(doc, () => view.HideElements(new[] { hidden.Reference.ElementId }));
            var creator = new SceneCreator();

            // Before createScene there is no scene, so MakeShot reports false.
            Assert.False(marker.MakeShot(creator));
            // The hidden face and the marker's geometry add no triangles, so only the hexagon's
            // four remain.
            creator.createScene(view);
            Assert.True(marker.MakeShot(creator));
            // 0x0A141E is the material colour 10, 20, 30 packed as RRGGBB. The second number holds
            // the excluded-edge bits: edge 3 alone gives 4, and edges 2 and 3 give 2 + 4 = 6.
            Assert.Equal(new[] { (0x0A141Eu, 4), (0x0A141Eu, 6), (0x0A141Eu, 6), (0x0A141Eu, 4) }, Triangles(creator));
        }

        [Fact]
        public void CreateScene_ColoursFacesHavingTheProperty_ByTheHighestScaleStepNotAboveIt()
        {
            var (doc, view) = NewDoc();
            var material = Material(doc, 10, 20, 30);
            Face(doc, material, new Dictionary<string, double> { ["lux"] = 250 }, A, B, C);
            Face(doc, material, new Dictionary<string, double> { ["lux"] = -5 }, A, B, C);
            Face(doc, material, new Dictionary<string, double> { ["area"] = 250 }, A, B, C);
            var creator = new SceneCreator();
            creator.setDisplayPropertyName("lux");
            // The keys are given out of order. A lux of 250 takes step 100, which is green. A lux
            // of -5 lies below every key, yet the expected red shows it takes the lowest step, 0.
            // The face with only "area" keeps its material colour.
            creator.setDisplayScale("Lux", new Dictionary<double, Color> { [300] = new Color(0, 0, 255), [0] = new Color(255, 0, 0), [100] = new Color(0, 255, 0) });
            creator.createScene(view);

            Assert.Equal(new uint[] { 0x00FF00, 0xFF0000, 0x0A141E }, Triangles(creator).Select(t => t.colour));
        }
    }
}
