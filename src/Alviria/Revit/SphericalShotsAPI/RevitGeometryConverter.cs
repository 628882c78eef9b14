/*
 * Keeps each point and material id of converted geometry once and numbers points by first
 * appearance. m_PointIndices maps a point to its place in m_Points, so the two stay in step:
 * adding (0,0,0), (1,0,0) and then (0,0,0) again gives indices 0 and 1 and a list of two.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Alviria.Revit.SphericalShotsAPI
{
    /// <summary>
    /// Collects the points and materials of converted faces, each once, numbered in the order they
    /// were first added.
    /// </summary>
    class RevitGeometryConverter
    {
        private Dictionary<AdvancedXYZ, int> m_PointIndices = new Dictionary<AdvancedXYZ, int>();
        private List<AdvancedXYZ> m_Points = new List<AdvancedXYZ>();
        private List<ElementId> m_MaterialIds = new List<ElementId>();

        public void addPoint(AdvancedXYZ point)
        {
            // A repeat keeps its first index. Equality is exact, so points that differ only by
            // rounding get separate indices.
            if (m_PointIndices.ContainsKey(point)) return;
            m_PointIndices.Add(point, m_Points.Count);
            m_Points.Add(point);
        }

        public void addMaterialId(ElementId materialId)
        {
            if (!m_MaterialIds.Contains(materialId)) m_MaterialIds.Add(materialId);
        }

        public List<AdvancedXYZ> getPoints() { return m_Points; }
        /// <summary>
        /// Throws for a point never passed to addPoint.
        /// </summary>
        public int getPointIndex(AdvancedXYZ point) { return m_PointIndices[point]; }
        public List<ElementId> getMaterialIds() { return m_MaterialIds; }
    }
}
