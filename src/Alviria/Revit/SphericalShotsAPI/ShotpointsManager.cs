/*
 * Finds and deletes shot point markers through one shared instance. GetViewShotpoints scans every
 * DirectShape in the document and keeps those that Shotpoint.Init accepts and whose options name
 * the given view. It then sorts them by element id. ShotpointProjection names projection value 1.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Alviria.Revit.SphericalShotsAPI
{
    /// <summary>
    /// Projection values of ShotpointCreationOptions.Projection.
    /// </summary>
    public static class ShotpointProjection
    {
        public const int Circular = 1;
    }

    public class ShotpointsManager
    {
        private static readonly ShotpointsManager instance_ = new ShotpointsManager();

        public static ShotpointsManager Instance => instance_;

        /// <summary>
        /// The markers whose parent is the view, oldest first.
        /// </summary>
        public List<Shotpoint> GetViewShotpoints(Document document, ElementId viewId)
        {
            var shotpoints = new List<Shotpoint>();
            var collector = new FilteredElementCollector(document);
            foreach (DirectShape shape in collector.OfClass(typeof(DirectShape)).ToElements())
            {
                var shotpoint = Shotpoint.Init(shape);
                // Shapes for which Init gives null are skipped, so other DirectShapes in the view
                // never appear in the list.
                if (shotpoint != null && shotpoint.Options.View.Id == viewId) shotpoints.Add(shotpoint);
            }
            collector.Dispose();
            // Sorting by the integer id gives the same order on every call, whatever order the
            // collector returns.
            shotpoints.Sort((a, b) => a.Id.IntegerValue.CompareTo(b.Id.IntegerValue));
            return shotpoints;
        }

        /// <summary>
        /// Must run inside an open transaction.
        /// </summary>
        public void DeleteShotpoints(Document document, ICollection<ElementId> shotpointIds)
        {
            document.Delete(shotpointIds);
        }
    }
}
