/*
 * Makes sure a Revit document has line subcategories for the X, Y and Z axes and for other lines,
 * plus a named arrow material, and caches their ids in static fields. UpdateGraphicsStyles first
 * collects the existing graphics styles by category name and creates any missing subcategory under
 * Lines. It then finds or creates the material and scans the styles again to record their ids.
 * Until it runs, every property returns InvalidElementId. Because the fields are static, they hold
 * the ids from the last document passed in.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Alviria.Revit.SphericalShotsAPI.Utils
{
    internal class CustomGraphicsStyles
    {

        static string X_AXIS_GRAPHICS_STYLE_NAME = "ZenveRix.FishEye.CameraVisualisation.XAxis";
        static string Y_AXIS_GRAPHICS_STYLE_NAME = "ZenveRix.FishEye.CameraVisualisation.YAxis";
        static string Z_AXIS_GRAPHICS_STYLE_NAME = "ZenveRix.FishEye.CameraVisualisation.ZAxis";
        static string OTHER_GRAPHICS_STYLE_NAME = "ZenveRix.FishEye.CameraVisualisation.Other";

        static string DIRECTION_ARROW_MATERIAL_NAME = "ZenveRix.FishEye.CameraVisualisation.Arrow";

        static ElementId s_XAxeGraphicsStyleId = ElementId.InvalidElementId;
        static ElementId s_YAxeGraphicsStyleId = ElementId.InvalidElementId;
        static ElementId s_ZAxeGraphicsStyleId = ElementId.InvalidElementId;
        static ElementId s_OtherLinesGraphicsStyleId = ElementId.InvalidElementId;

        static ElementId s_ArrowMaterialId = ElementId.InvalidElementId;

        public static ElementId XAxeGraphicsStyleId {
            get { return s_XAxeGraphicsStyleId; }
        }

        public static ElementId YAxeGraphicsStyleId {
            get { return s_YAxeGraphicsStyleId; }
        }

        public static ElementId ZAxeGraphicsStyleId {
            get { return s_ZAxeGraphicsStyleId; }
        }

        public static ElementId OtherLinesGraphicsStyleId {
            get { return s_OtherLinesGraphicsStyleId; }
        }

        public static ElementId ArrowMaterialId {
            get { return s_ArrowMaterialId; }
        }
        /*  ZenveRix.FishEye.CameraVisualisation.XAxis
         *  ZenveRix.FishEye.CameraVisualisation.YAxis
         *  ZenveRix.FishEye.CameraVisualisation.ZAxis
         */

        public static void UpdateGraphicsStyles(Document document) {

            //сбор всех существующих стилей Graphic Style

            // select all graphic styles
            Dictionary<string, GraphicsStyle> graphicStyles = new Dictionary<string, GraphicsStyle>();
            // Only the first style per category name is kept, since this map is used just to test
            // which names already exist.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // Styles without a category are skipped here and in the later scan, because they have
            // no name to compare.
            foreach (GraphicsStyle gs in collector.OfClass(typeof(GraphicsStyle)).ToElements()) {
                if (gs.GraphicsStyleCategory is null) continue;
                if (!graphicStyles.ContainsKey(gs.GraphicsStyleCategory.Name)) graphicStyles.Add(gs.GraphicsStyleCategory.Name, gs);
            }
            collector.Dispose();

            // select the Lines category
            Categories allCat = document.Settings.Categories;      // Category Manager
            // Creating subcategories and the material changes the document, so the caller must
            // have a transaction open. The SubTransaction below also needs one.
            Category linesCategory = allCat.get_Item(BuiltInCategory.OST_Lines);

            //X AXIS
            if (!graphicStyles.ContainsKey(X_AXIS_GRAPHICS_STYLE_NAME)) {
                // Each missing subcategory gets a projection line weight of 3 and its own colour:
                // X red, Y green, Z blue and other lines black.
                Category catXAxis = allCat.NewSubcategory(linesCategory, X_AXIS_GRAPHICS_STYLE_NAME);
                catXAxis.SetLineWeight(3, GraphicsStyleType.Projection);
                catXAxis.LineColor = new Color(200, 0, 0);
            }

            //Y AXIS
            if (!graphicStyles.ContainsKey(Y_AXIS_GRAPHICS_STYLE_NAME)) {
                Category catYAxis = allCat.NewSubcategory(linesCategory, Y_AXIS_GRAPHICS_STYLE_NAME);
                catYAxis.SetLineWeight(3, GraphicsStyleType.Projection);
                catYAxis.LineColor = new Color(0, 200, 0);
            }

            //Z AXIS
            if (!graphicStyles.ContainsKey(Z_AXIS_GRAPHICS_STYLE_NAME)) {
                Category catZAxis = allCat.NewSubcategory(linesCategory, Z_AXIS_GRAPHICS_STYLE_NAME);
                catZAxis.SetLineWeight(3, GraphicsStyleType.Projection);
                catZAxis.LineColor = new Color(0, 0, 200);
            }

            //OTHER
            if (!graphicStyles.ContainsKey(OTHER_GRAPHICS_STYLE_NAME)) {
                Category catOther = allCat.NewSubcategory(linesCategory, OTHER_GRAPHICS_STYLE_NAME);
                catOther.SetLineWeight(3, GraphicsStyleType.Projection);
                catOther.LineColor = new Color(0, 0, 0);
            }


            //create new material
            FilteredElementCollector materialsCollector = new FilteredElementCollector(document);

            // The material is looked up by exact name; the first match wins. An id found in another
            // document doesn't count.
            s_ArrowMaterialId = ElementId.InvalidElementId;
            foreach (Material material in materialsCollector.OfClass(typeof(Material)).ToElements()) {
                if (material.Name == DIRECTION_ARROW_MATERIAL_NAME) {
                    s_ArrowMaterialId = material.Id;
                    break;
                }

            }
            materialsCollector.Dispose();

            // A material is created only when none has that name. It is made blue and opaque
            // inside a SubTransaction that commits before the lookup continues.
            if (s_ArrowMaterialId == ElementId.InvalidElementId) {
                SubTransaction subTransaction = new SubTransaction(document);
                subTransaction.Start();

                s_ArrowMaterialId = Material.Create(document, DIRECTION_ARROW_MATERIAL_NAME);
                // Material.Create returns only the id, so the element is fetched to set its colour
                // and transparency.
                Material material1 = (Material)document.GetElement(s_ArrowMaterialId);
                material1.Color = new Color(0, 0, 200);
                material1.Transparency = 0;

                subTransaction.Commit();
            }

            // A fresh scan is needed because subcategories created above only now appear as
            // graphics styles with ids.
            collector = new FilteredElementCollector(document);


            foreach (GraphicsStyle gs in collector.OfClass(typeof(GraphicsStyle)).ToElements()) {
                if (gs.GraphicsStyleCategory is null) continue;
                // If several styles share a name, the last one scanned wins. A name that is not
                // found leaves the previously cached id unchanged.
                if (gs.GraphicsStyleCategory.Name == X_AXIS_GRAPHICS_STYLE_NAME) s_XAxeGraphicsStyleId = gs.Id;
                else if (gs.GraphicsStyleCategory.Name == Y_AXIS_GRAPHICS_STYLE_NAME) s_YAxeGraphicsStyleId = gs.Id;
                else if (gs.GraphicsStyleCategory.Name == Z_AXIS_GRAPHICS_STYLE_NAME) s_ZAxeGraphicsStyleId = gs.Id;
                else if (gs.GraphicsStyleCategory.Name == OTHER_GRAPHICS_STYLE_NAME) s_OtherLinesGraphicsStyleId = gs.Id;

            }
            collector.Dispose();

            /*  ZenveRix.FishEye.CameraVisualisation.XAxis
             *  ZenveRix.FishEye.CameraVisualisation.YAxis
             *  ZenveRix.FishEye.CameraVisualisation.ZAxis
             */


        }
    }
}
