/*
 * Tests the life of a shotpoint. Build places a pinned marker in the camera category with stored
 * data, which Init reads back into options. Init gives null for plain shapes and for markers whose
 * parent view is gone. Changes need an open transaction. ToString gives metres, while the JSON
 * keeps internal feet. ShotpointsManager lists the markers of one view and deletes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alviria.Revit.ExtensibleStorage;
using Alviria.Revit.SphericalShotsAPI;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using Xunit;
using static FishEye.Tests.TestRevit;

namespace FishEye.Tests
{
    public class ShotpointTests
    {
        [Fact]
        public void Build_PlacesPinnedNamedCameraMarker_ThatInitReadsBack()
        {
            var (doc, view) = NewDoc();
            var element = Marker(view).Element;

            Assert.Same(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Cameras), element.Category);
            Assert.True(element.Pinned);
            // The element name is the shotpoint name, an underscore and the element id, for
            // example "Hall_42".
            Assert.Equal($"Hall_{element.Id.IntegerValue}", element.Name);
            // The first three geometry objects carry graphics styles whose category names end in
            // ZAxis, YAxis and XAxis, in that order; Split keeps only the part after the last dot.
            var axisStyles = Geometry(element).Take(3).Select(g => ((GraphicsStyle)doc.GetElement(g.GraphicsStyleId)).GraphicsStyleCategory.Name);
            Assert.Equal(new[] { "ZAxis", "YAxis", "XAxis" }, axisStyles.Select(n => n.Split('.').Last()));

            // Init rebuilds the options from the stored data: the same view object, the plain name
            // without the id suffix, the position (1, 2, 3), direction X and view-up Z.
            var read = Shotpoint.Init(element);
            Assert.True(Shotpoint.IsShotpoint(element));
            Assert.True(read.IsValid());
            Assert.Same(view, read.Options.View);
            Assert.Equal("Hall", read.Options.Name);
            Assert.Equal(new[] { 1.0, 2, 3 }, Xyz(read.Options.Position));
            Assert.Equal(Xyz(XYZ.BasisX), Xyz(read.Options.Direction));
            Assert.Equal(Xyz(XYZ.BasisZ), Xyz(read.Options.ViewUp));
        }

        [Theory]
        [InlineData(1, 3, 8)]
        [InlineData(2, 15, 2)]
        public void Build_DrawsWireSphere_OrThreeFramesForProjection2(int projection, int lines, int arcs)
        {
            var geometry = Geometry(Marker(NewDoc().view, projection).Element);

            Assert.Equal(lines, geometry.OfType<Line>().Count());
            Assert.Equal(arcs, geometry.OfType<Arc>().Count());
            Assert.Single(geometry.OfType<Solid>());
        }

        [Fact]
        public void Create_ThrowsInvalidView_WithNoViewOrADeletedOne()
        {
            var (doc, view) = NewDoc();
            // The view is deleted first, so the same object then stands for a deleted view.
            Tx(doc, () => doc.Delete(new[] { view.Id }));

            foreach (var badView in new[] { null, view })
            {
                // Assert.Throws needs the exact type Exception, and Assert.Same shows that both
                // cases throw one shared instance.
                var error = Assert.Throws<Exception>(() => Shotpoint.Create(Options(badView)));
                Assert.Same(ShotpointCreationExceptions.InvalidViewException, error);
            }
        }

        [Fact]
        public void Init_GivesNull_ForPlainShapesAndOnceTheParentViewIsDeleted()
        {
            var (doc, view) = NewDoc();
            var marker = Marker(view);
            DirectShape plain = null;
            // A plain DirectShape in the camera category carries no shotpoint entity, so it is
            // neither a shotpoint nor readable.
            Tx(doc, () => plain = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Cameras)));

            Assert.False(Shotpoint.IsShotpoint(plain));
            Assert.Null(Shotpoint.Init(plain));

            var other = Marker(view).Element;
            Tx(doc, () =>
            {
                var entity = other.GetEntity(EntitySchemaManager.Instance.ShotpointEntitySchema);
                // Pointing "parent" at the plain shape, which is not a view, is enough to make
                // Init give null.
                entity.Set<IDictionary<string, int>>("IntProperties", new Dictionary<string, int> { { "parent", plain.Id.IntegerValue } });
                other.SetEntity(entity);
            });
            Assert.Null(Shotpoint.Init(other));

            // Once its view is deleted, the marker still carries its entity, so IsShotpoint stays
            // true, but Init gives null and IsValid false.
            Tx(doc, () => doc.Delete(new[] { view.Id }));
            Assert.True(Shotpoint.IsShotpoint(marker.Element));
            Assert.Null(Shotpoint.Init(marker.Element));
            Assert.False(marker.IsValid());
        }

        [Fact]
        public void SetContextFilepath_IsStored_AndSetCommentProperty_TakesNonEmptyComments()
        {
            var (doc, view) = NewDoc();
            var marker = Marker(view);
            var comments = marker.Element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            Tx(doc, () =>
            {
                marker.SetContextFilepath("shots/hall.ctx");
                comments.Set("north door");
            });
            // SetCommentProperty copies the comments parameter into Options.Comment. The second
            // call, made after the comments were cleared, keeps "north door", because empty
            // comments are not taken.
            marker.SetCommentProperty();
            Tx(doc, () => comments.Set(""));
            marker.SetCommentProperty();

            Assert.Equal("shots/hall.ctx", Shotpoint.Init(marker.Element).Options.Context);
            Assert.Equal("north door", marker.Options.Comment);
        }

        [Fact]
        public void ChangesOutsideATransaction_Fail()
        {
            var (doc, view) = NewDoc();
            var marker = Marker(view);

            // Build, SetContextFilepath and DeleteShotpoints each throw when no transaction is
            // open, and the failed set leaves the stored context empty.
            Assert.Throws<InvalidOperationException>(() => Shotpoint.Create(Options(view)).Build());
            Assert.Throws<InvalidOperationException>(() => marker.SetContextFilepath("late.ctx"));
            Assert.Throws<InvalidOperationException>(() => ShotpointsManager.Instance.DeleteShotpoints(doc, new[] { marker.Id }));
            Assert.Equal(string.Empty, Shotpoint.Init(marker.Element).Options.Context);
        }

        [Fact]
        public void ToString_GivesMetresInAnyCulture_AndToJsonString_InternalUnits()
        {
            // The position is in feet: 3.28084 ft is 1 m, and -1.5 ft is -0.4572 m.
            var shotpoint = Shotpoint.Create(Options(NewDoc().view, position: new XYZ(3.28084, 0, -1.5)));
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Even under de-DE the output uses a dot and ", ", so ToString does not follow the
                // current culture. The finally block restores the culture for other tests.
                Assert.Equal("(1, 0, -0.4572)", shotpoint.ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var json = JObject.Parse(shotpoint.ToJsonString());
            Assert.Equal("Hall", (string)json["name"]);
            // The JSON keeps the raw feet values, not metres.
            Assert.Equal(new[] { 3.28084, 0, -1.5 }, json["position"].ToObject<double[]>());
            Assert.Equal(Xyz(XYZ.BasisX), json["direction"].ToObject<double[]>());
        }

        [Fact]
        public void GetViewShotpoints_ListsOnlyThatViewsMarkersOldestFirst_AndDeleteShotpointsRemovesThem()
        {
            var (doc, view) = NewDoc();
            View other = null;
            Tx(doc, () => other = new View(doc, "Other"));
            var first = Marker(view, name: "A");
            Marker(other, name: "B");
            var second = Marker(view, name: "C");
            // A plain face in the document checks that elements other than markers are left out.
            Face(doc, ElementId.InvalidElementId, null, A, B, C);
            var manager = ShotpointsManager.Instance;

            // Only this view's markers are listed, oldest first; B is left out because it belongs
            // to the other view.
            Assert.Equal(new[] { first.Id, second.Id }, manager.GetViewShotpoints(doc, view.Id).Select(s => s.Id));
            Tx(doc, () => manager.DeleteShotpoints(doc, new[] { first.Id }));
            Assert.False(first.IsValid());
            Assert.Equal(new[] { second.Id }, manager.GetViewShotpoints(doc, view.Id).Select(s => s.Id));
        }
    }
}
