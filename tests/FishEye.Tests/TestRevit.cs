/*
 * Builds the fixtures that the tests share: a named document with one 3D view, committed
 * transactions, shotpoint markers, coloured materials and single-face DirectShape elements. It
 * also reads element counts, element geometry and the triangles of a created scene. Document
 * changes in NewDoc, Marker, Material and Face go through Tx, which starts a transaction and
 * commits it even when the change throws, so callers never open a transaction themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alviria.Revit.ExtensibleStorage;
using Alviria.Revit.SphericalShotsAPI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using SnapshotLib.Scene;
using Xunit;

// The library keeps static state (graphics style ids, singletons), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FishEye.Tests
{
    /// <summary>A caller's side on the Revit stand-in: a document with a view, markers and face elements.</summary>
    static class TestRevit
    {
        /// <summary>
        /// A, B and C are the corners of a right triangle in the z = 0 plane, with legs of length 4
        /// along X and Y.
        /// </summary>
        public static readonly XYZ A = new XYZ(0, 0, 0), B = new XYZ(4, 0, 0), C = new XYZ(0, 4, 0);

        /// <summary>
        /// Takes the midpoint as (p + q) / 2, so Mid(A, B) is (2, 0, 0).
        /// </summary>
        public static XYZ Mid(XYZ p, XYZ q) => p.Add(q).Multiply(0.5);

        public static double[] Xyz(XYZ p) => new[] { p.X, p.Y, p.Z };

        public static (Document doc, View view) NewDoc()
        {
            var doc = new Document("Test", "test.rvt");
            View view = null;
            // The view is created inside the transaction, so the lambda assigns the captured
            // local, and it holds the view once Tx returns.
            Tx(doc, () => view = new View(doc, "3D"));
            return (doc, view);
        }

        public static void Tx(Document doc, Action change)
        {
            var transaction = new Transaction(doc, "test");
            transaction.Start();
            // The commit runs in finally, so a throwing change still commits before the exception
            // propagates, and no transaction is left open.
            try { change(); }
            finally { transaction.Commit(); }
        }

        /// <summary>
        /// When no position is given, it defaults to (1, 2, 3), with the direction along +X and up
        /// along +Z.
        /// </summary>
        public static ShotpointCreationOptions Options(View view, int projection = 1, string name = "Hall", XYZ position = null) =>
            new ShotpointCreationOptions { View = view, Name = name, Projection = projection, Position = position ?? new XYZ(1, 2, 3), Direction = XYZ.BasisX, ViewUp = XYZ.BasisZ };

        public static Shotpoint Marker(View view, int projection = 1, string name = "Hall")
        {
            // Create runs outside any transaction, and only Build is wrapped in one.
            var shotpoint = Shotpoint.Create(Options(view, projection, name));
            Tx(view.Document, () => shotpoint.Build());
            return shotpoint;
        }

        public static ElementId Material(Document doc, byte red, byte green, byte blue)
        {
            ElementId id = null;
            Tx(doc, () => id = Autodesk.Revit.DB.Material.Create(doc, "Paint"));
            ((Material)doc.GetElement(id)).Color = new Color(red, green, blue);
            return id;
        }

        /// <summary>A DirectShape with one face; its DoubleProperties, where given, as FacesManager reads them.</summary>
        public static PlanarFace Face(Document doc, ElementId materialId, IDictionary<string, double> properties, params XYZ[] outline)
        {
            var face = new PlanarFace(outline, materialId);
            Tx(doc, () =>
            {
                var shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Lines));
                shape.SetShape(new List<GeometryObject> { new Solid(new[] { face }) });
                // Without properties, the shape keeps only its geometry and gets no entity, and
                // returning from the lambda still lets Tx commit.
                if (properties == null) return;
                var entity = new Entity(EntitySchemaManager.Instance.ShotpointEntitySchema);
                // The dictionary is stored in the "DoubleProperties" field of the shotpoint entity
                // schema, with the custom unit.
                entity.Set<IDictionary<string, double>>("DoubleProperties", properties, UnitTypeId.Custom);
                shape.SetEntity(entity);
            });
            return face;
        }

        public static List<GeometryObject> Geometry(Element element) => element.get_Geometry(new Options()).ToList();

        /// <summary>
        /// Counts every element in the document, which lets a test check that a repeated call added
        /// nothing.
        /// </summary>
        public static int Count(Document doc) => new FilteredElementCollector(doc).ToElements().Count;

        /// <summary>Each triangle of the created scene as its brush colour (0xRRGGBB) and excluded-edge bits.</summary>
        public static unsafe List<(uint colour, int excluded)> Triangles(SceneCreator creator)
        {
            // getScene's result is cast to a Scene3D pointer, so reading it needs an unsafe
            // context.
            var scene = (Scene3D*)creator.getScene();
            var triangles = new List<(uint, int)>();
            for (int i = 0; i < scene->Objects->Count; i++)
            {
                var triangle = scene->Objects->get(i);
                // Each object's Brush is an index into the scene's brush list, which turns it into
                // that triangle's colour.
                triangles.Add((scene->Brushes->get(triangle.Brush), triangle.ExcludedEdges));
            }
            return triangles;
        }
    }
}
