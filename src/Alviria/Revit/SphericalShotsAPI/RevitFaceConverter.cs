/*
 * Turns Revit faces into triangle regions for a shared geometry store. Each convertFace call
 * triangulates one face and passes every vertex and the face's material to the
 * RevitGeometryConverter. It files the resulting region ids under a new face id. For each region
 * it keeps the three vertices, the material and the numbers of edges that lie on no boundary curve
 * of the face; properties from FacesManager are kept per face. Face and region ids are counters
 * starting at 1, and callers read the results through the getters once all faces are converted.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Alviria.Revit.SphericalShotsAPI
{
        class RevitFaceConverter
        {
            private Document m_Document;
            private RevitGeometryConverter m_GeometryConverter;

            /// <summary>
            /// Maps each face id to its region ids in triangle order. Region ids keep counting
            /// across faces: if face 1 has two triangles, face 2 starts at region 3.
            /// </summary>
            private Dictionary<int, List<int>> m_Faces;
            private Dictionary<int, List<AdvancedXYZ>> m_Regions;
            /// <summary>
            /// Maps each region id to its edge numbers 1 to 3 that match no boundary curve of the
            /// face.
            /// </summary>
            private Dictionary<int, List<int>> m_RegionsExcludedEdges;
            private Dictionary<int, ElementId> m_Materials;
            private Dictionary<int, Dictionary<string, double>> m_Properties;

            public RevitFaceConverter(Document document, RevitGeometryConverter geometryConverter) {

                m_Document = document;
                m_GeometryConverter = geometryConverter;

                m_Faces = new Dictionary<int, List<int>>();
                m_Regions = new Dictionary<int, List<AdvancedXYZ>>();

                m_Materials = new Dictionary<int, ElementId>();
                m_RegionsExcludedEdges = new Dictionary<int, List<int>>();
                m_Properties = new Dictionary<int, Dictionary<string, double>>();

        }

        public void convertFace(Face revitFace) {

            try {
                // Ids follow the count, so they stay 1, 2, 3 and so on while entries are only
                // added here.
                int id = m_Faces.Count + 1;

                if (!m_Faces.ContainsKey(id)) m_Faces.Add(id, new List<int>());

                Mesh mesh = revitFace.Triangulate();

                ElementId materialId = ElementId.InvalidElementId;

                // The face's own material comes first and the mesh's material is the fallback. If
                // both are missing, InvalidElementId is still passed on and stored.
                if (revitFace.MaterialElementId != ElementId.InvalidElementId) {
                    materialId = revitFace.MaterialElementId;
                }
                else {
                    if (mesh.MaterialElementId != ElementId.InvalidElementId) materialId = mesh.MaterialElementId;
                }

                m_GeometryConverter.addMaterialId(materialId);

                for (int i = 0; i < mesh.NumTriangles; i++) {

                    int new_region_id = m_Regions.Count + 1;
                    MeshTriangle triangle = mesh.get_Triangle(i);

                    // The vertices are stored in reverse order, 2-1-0, which flips the triangle's
                    // winding relative to the mesh.
                    AdvancedXYZ v1 = new AdvancedXYZ(triangle.get_Vertex(2));

                    AdvancedXYZ v2 = new AdvancedXYZ(triangle.get_Vertex(1));
                    AdvancedXYZ v3 = new AdvancedXYZ(triangle.get_Vertex(0));

                    if (!m_Regions.ContainsKey(new_region_id)) m_Regions.Add(new_region_id, new List<AdvancedXYZ>());

                    m_GeometryConverter.addPoint(v1);
                    m_GeometryConverter.addPoint(v2);
                    m_GeometryConverter.addPoint(v3);

                    m_Regions[new_region_id].Add(v1);
                    m_Regions[new_region_id].Add(v2);
                    m_Regions[new_region_id].Add(v3);

                    if (!m_RegionsExcludedEdges.ContainsKey(new_region_id)) m_RegionsExcludedEdges.Add(new_region_id, new List<int>());

                    
                    // With point1, point2 and point3 being vertices 0, 1 and 2, edge 1 joins
                    // stored v1 and v2, edge 2 joins v2 and v3, and edge 3 joins v3 and v1.
                    XYZ point1 = triangle.get_Vertex(0);
                    XYZ point2 = triangle.get_Vertex(1);
                    XYZ point3 = triangle.get_Vertex(2);

                    Line edge1 = Line.CreateBound(point3, point2);
                    Line edge2 = Line.CreateBound(point2, point1);
                    Line edge3 = Line.CreateBound(point1, point3);

                    bool edge1Finded = false;
                    bool edge2Finded = false;
                    bool edge3Finded = false;

                    foreach (CurveLoop curveLoop in revitFace.GetEdgesAsCurveLoops()) {

                        foreach (Curve curve in curveLoop) {


                            // An edge counts as boundary only when both of its ends lie within
                            // 0.001 of the same curve. For a rectangle split into two triangles,
                            // the diagonal ends are corners, but no single side holds both, so
                            // each triangle gets one excluded number.
                            if (!edge1Finded && curve.Distance(point3) < 0.001 && curve.Distance(point2) < 0.001) {
                                edge1Finded = true;
                            }
                            if (!edge2Finded && curve.Distance(point2) < 0.001 && curve.Distance(point1) < 0.001) {
                                edge2Finded = true;
                            }
                            if (!edge3Finded && curve.Distance(point1) < 0.001 && curve.Distance(point3) < 0.001) {
                                edge3Finded = true;
                            }
                            if (edge1Finded && edge2Finded && edge3Finded) break;
                        }

                        if (edge1Finded && edge2Finded && edge3Finded) break;
                    }

                    if (!edge1Finded) m_RegionsExcludedEdges[new_region_id].Add(1);
                    if (!edge2Finded) m_RegionsExcludedEdges[new_region_id].Add(2);
                    if (!edge3Finded) m_RegionsExcludedEdges[new_region_id].Add(3);

                    if (!m_Materials.ContainsKey(new_region_id)) m_Materials.Add(new_region_id, materialId);


                    m_Faces[id].Add(new_region_id);

                }

                Dictionary<string, double> props = FacesManager.Instance.GetFaceProperties(m_Document, revitFace.Reference);
                // Properties are stored only when non-empty, so a face id can be absent from this
                // map.
                if (props.Count > 0) if (!m_Properties.ContainsKey(id)) m_Properties.Add(id, props);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// The getters return the live dictionaries, so later convertFace calls change what a
        /// caller already holds.
        /// </summary>
        public Dictionary<int, List<int>> getFaces() { return m_Faces; }
        public Dictionary<int, List<AdvancedXYZ>> getRegions() { return m_Regions; }
        public Dictionary<int, List<int>> getRegionsExcludedEdges() { return m_RegionsExcludedEdges; }
        public Dictionary<int, ElementId> getMaterials() { return m_Materials; }
        public Dictionary<int, Dictionary<string, double>> getProperties() { return m_Properties; }

        /// <param name="revitFace">Face from where we want to delete line</param>
        /// <param name="line">Line that we want to delete from render</param>
        public bool deleteLineFromRender(Face revitFace, Line line) {
            // Nothing is removed here. The method only reports whether any boundary curve compares
            // as Subset to the line, stops at the first match and returns false when there is
            // none.
            foreach (CurveLoop curveLoop in revitFace.GetEdgesAsCurveLoops()) {

                foreach (Curve curve in curveLoop) {

                    if(curve.Intersect(line) == SetComparisonResult.Subset) {
                        return true;
                    }

                }
            }
            return false;
        }
    }
}
