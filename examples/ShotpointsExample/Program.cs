using System;
using System.Collections.Generic;
using System.Linq;
using Alviria.Revit.SphericalShotsAPI;
using Autodesk.Revit.DB;

namespace ShotpointsExample
{
    /// <summary>
    /// Does a caller's part for the library: places shot points of both projections in a view,
    /// reads them back, prints them, and aims a shot at a scene of one face element.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var document = new Document("Example", @"C:\Projects\Example.rvt");

            // Every change to the document happens inside a transaction, as in Revit.
            var transaction = new Transaction(document, "Place shot points");
            transaction.Start();
            var view = new View(document, "{3D}");
            document.ActiveView = view;

            // Projection 1 draws a wire sphere around the marker, projection 2 three nested frames.
            foreach (var projection in new[] { 1, 2 })
            {
                var options = new ShotpointCreationOptions
                {
                    View = view,
                    Name = projection == 1 ? "Hall" : "Stairs",
                    Projection = projection,
                    Position = new XYZ(3.28084 * projection, 0, 5), // feet, Revit's internal unit
                    Direction = new XYZ(1, 0, 0),
                    ViewUp = new XYZ(0, 0, 1),
                };
                Shotpoint.Create(options).Build();
            }

            // One face element for the scene: a DirectShape holding a solid of one coloured face.
            var materialId = Material.Create(document, "Concrete");
            ((Material)document.GetElement(materialId)).Color = new Color(160, 160, 150);
            var outline = new List<XYZ> { new XYZ(20, -10, 0), new XYZ(20, 10, 0), new XYZ(20, 0, 12) };
            var wall = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_Lines));
            wall.SetShape(new List<GeometryObject> { new Solid(new[] { new PlanarFace(outline, materialId) }) });
            transaction.Commit();

            // Read the markers back from the document, as the pane does for the active view.
            var shotpoints = ShotpointsManager.Instance.GetViewShotpoints(document, view.Id);
            Console.WriteLine($"{shotpoints.Count} shot points in view '{view.Title}':");
            foreach (var shotpoint in shotpoints)
            {
                var parts = shotpoint.Element.get_Geometry(new Options()).ToList();
                Console.WriteLine($"{shotpoint.Element.Name} at {shotpoint} m: {parts.OfType<Line>().Count()} lines, {parts.OfType<Arc>().Count()} arcs");
                Console.WriteLine(shotpoint.ToJsonString());
            }

            // A shot needs a scene of the view; the markers themselves are left out of it.
            var sceneCreator = new SceneCreator();
            var first = shotpoints[0];
            Console.WriteLine($"MakeShot before createScene: {first.MakeShot(sceneCreator)}");
            sceneCreator.createScene(view);
            Console.WriteLine($"MakeShot after createScene: {first.MakeShot(sceneCreator)}");
        }
    }
}
