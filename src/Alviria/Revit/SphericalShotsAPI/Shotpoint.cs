/*
 * Wraps a Revit DirectShape that marks a camera station. It draws a symbol of lines and arcs from
 * a position, a forward direction and a view-up vector. It stores those vectors, plus a name,
 * comment, context and parent view id, in an extensible-storage entity on the element. Create
 * makes an unbuilt object from options, and Build adds the element to the view's document and
 * attaches the entity. Init does the reverse for an existing element and rebuilds Options from the
 * stored entity. Options and Element are the state every other member reads. SetCommentProperty
 * and SetContextFilepath copy element data back into Options.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json.Linq;
using Alviria.Revit.ExtensibleStorage;
using Alviria.Revit.SphericalShotsAPI.Utils;
using Alviria.Revit.Utils;
using SnapshotLib.Base;
using SnapshotLib.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alviria.Revit.SphericalShotsAPI
{
    /// <summary>
    /// Holds one options object and at most one element. The two are kept in step only by Build,
    /// Init and SetContextFilepath.
    /// </summary>
    public class Shotpoint : IDisposable
    {
        /// <summary>
        /// Supplies every value Build draws and stores. For an object from Init, it is rebuilt from
        /// the stored entity instead.
        /// </summary>
        private ShotpointCreationOptions options;
        /// <summary>
        /// Stays null until Build or Init assigns it, so IsValid is false and Id is invalid before
        /// then.
        /// </summary>
        private DirectShape element;

        /// <summary>
        /// The private constructor forces callers through Create or Init, so every instance has
        /// passed the view check.
        /// </summary>
        private Shotpoint(){}

        /// <summary>
        /// Only the view is checked here. Build later dereferences Position, Direction and ViewUp,
        /// so they must be set before Build runs.
        /// </summary>
        public static Shotpoint Create(ShotpointCreationOptions options)
        {
            if (options.View != null && options.View.IsValidObject)
            {
                return new Shotpoint { Options = options };
            }
            else
            {
                throw ShotpointCreationExceptions.InvalidViewException;
            }
        }

        /// <summary>
        /// Returns null when the element has no valid entity of the shotpoint schema or its stored
        /// parent view no longer resolves. Otherwise it goes through Create and attaches the
        /// existing element instead of building a new one.
        /// </summary>
        public static Shotpoint Init(DirectShape element)
        {
            var shotpointEntity = element.GetEntity(EntitySchemaManager.Instance.ShotpointEntitySchema);
            if (shotpointEntity != null && shotpointEntity.IsValid())
            {
                var options = new ShotpointCreationOptions();

                // The field names "IntProperties", "DoubleProperties" and "StringProperties" must
                // match the ones Build writes, or Get will not find the data.
                var intShotpointProperties = shotpointEntity.Get<IDictionary<string, Int32>>("IntProperties");
                if (intShotpointProperties.ContainsKey("parent"))
                {
                    var parentId = new ElementId(intShotpointProperties["parent"]);
                    // The stored parent id may now point at a deleted element or at something
                    // other than a View. Either leaves View null, which the check below catches.
                    options.View = element.Document.GetElement(parentId) as View;
                }

                // Double fields in extensible storage are read with a unit spec, which must be the
                // same UnitTypeId.Custom used when Build sets them.
                var doubleShotpointProperties = shotpointEntity.Get<IDictionary<String, double>>("DoubleProperties", UnitTypeId.Custom);
                // A vector is restored only when all three of its components are stored. With only
                // position_x and position_y present, Position keeps whatever default
                // ShotpointCreationOptions gives it.
                if (doubleShotpointProperties.ContainsKey("position_x") && doubleShotpointProperties.ContainsKey("position_y") && doubleShotpointProperties.ContainsKey("position_z"))
                {
                    options.Position = new XYZ(doubleShotpointProperties["position_x"], doubleShotpointProperties["position_y"], doubleShotpointProperties["position_z"]);
                }
                if (doubleShotpointProperties.ContainsKey("direction_x") && doubleShotpointProperties.ContainsKey("direction_y") && doubleShotpointProperties.ContainsKey("direction_z"))
                {
                    options.Direction = new XYZ(doubleShotpointProperties["direction_x"], doubleShotpointProperties["direction_y"], doubleShotpointProperties["direction_z"]);
                }
                if (doubleShotpointProperties.ContainsKey("viewup_x") && doubleShotpointProperties.ContainsKey("viewup_y") && doubleShotpointProperties.ContainsKey("viewup_z"))
                {
                    options.ViewUp = new XYZ(doubleShotpointProperties["viewup_x"], doubleShotpointProperties["viewup_y"], doubleShotpointProperties["viewup_z"]);
                }

                // The "type" key is not copied into options. Only IsShotpoint reads it.
                var stringShotpointProperties = shotpointEntity.Get<IDictionary<String, String>>("StringProperties");
                    if (stringShotpointProperties.ContainsKey("name"))
                    {
                        options.Name = stringShotpointProperties["name"];
                    }
                    if (stringShotpointProperties.ContainsKey("comment"))
                    {
                        options.Comment = stringShotpointProperties["comment"];
                    }
                    if (stringShotpointProperties.ContainsKey("context"))
                    {
                        options.Context = stringShotpointProperties["context"];
                    }

                // With no valid view, the method falls through to return null rather than calling
                // Create, which would throw.
                if (options.View != null && options.View.IsValidObject)
                {
                    var shotpoint = Shotpoint.Create(options);
                    shotpoint.Element = element;
                    return shotpoint;
                }
            }
            return null;
        }

        /// <summary>
        /// This only tests that the shotpoint entity is present with the "type" that Build stores,
        /// since face properties share its schema. Unlike Init, it does not check that the parent
        /// view still exists.
        /// </summary>
        public static bool IsShotpoint(DirectShape element)
        {
            var shotpointEntity = element.GetEntity(EntitySchemaManager.Instance.ShotpointEntitySchema);
            if (shotpointEntity != null && shotpointEntity.IsValid()
                && shotpointEntity.Get<IDictionary<string, string>>("StringProperties").TryGetValue("type", out var type) && type == "shotpoint")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An object fresh from Create fails this check until Build sets Element. It also fails
        /// once the element or its parent view is deleted from the document.
        /// </summary>
        public bool IsValid()
        {
            if (this.Element != null && this.Element.IsValidObject 
                && this.Options != null && this.Options.View != null && this.Options.View.IsValidObject)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a new DirectShape to the view's document, which Revit allows only inside an open
        /// transaction. Calling it again creates a second element and repoints Element, and the
        /// earlier shape stays in the document. It returns true even when the arrow or the entity
        /// could not be added.
        /// </summary>
        public bool Build()
        {
            var currentDoc = this.Options.View.Document;
            // Graphics style and material ids are read right after this, so the styles must exist
            // in this document first.
            CustomGraphicsStyles.UpdateGraphicsStyles(currentDoc);

            var position = this.Options.Position;
            var direction = this.Options.Direction;
            var viewup = this.Options.ViewUp;
            var projection = this.Options.Projection;
            // For direction (1,0,0) and viewup (0,0,1), the cross product is (0,-1,0), so the
            // right axis runs along negative Y. The vectors are not normalized here, so every axis
            // length below scales with the input magnitude.
            var rightDirection = direction.CrossProduct(viewup);
            
            var shotpointGeometryObjects = new List<GeometryObject>();

            // axes
            var xNormLine = Line.CreateBound(position, position.Add(direction * 7f));
            // The forward line is one-sided and 7 units long, while the right axis spans 7 units
            // each way. The up axis spans 4.666… (14/3) each way.
            var endPoint = position.Add(rightDirection * 7f);
            var rightDirectionLine = Line.CreateBound(position.Add(rightDirection.Negate() * 7f), endPoint);
            endPoint = position.Add(viewup * 4.666666666666667);
            var viewUpLine = Line.CreateBound(position.Add(viewup.Negate() * 4.666666666666667), endPoint);

            // The forward line takes the Z-axis style, the right line the Y style and the up line
            // the X style.
            xNormLine.SetGraphicsStyleId(CustomGraphicsStyles.ZAxeGraphicsStyleId);
            rightDirectionLine.SetGraphicsStyleId(CustomGraphicsStyles.YAxeGraphicsStyleId);
            viewUpLine.SetGraphicsStyleId(CustomGraphicsStyles.XAxeGraphicsStyleId);

            shotpointGeometryObjects.Add(xNormLine);
            shotpointGeometryObjects.Add(rightDirectionLine);
            shotpointGeometryObjects.Add(viewUpLine);

            var tsb = new TessellatedShapeBuilder();
            // Builds a triangular arrowhead as a single open face.
            tsb.OpenConnectedFaceSet(false);

            // arrow
            var pts = new XYZ[3];
            // The apex is the forward tip. Each base point lies 20% of the way from the tip toward
            // one end of the up line.
            pts[0] = xNormLine.GetEndPoint(1);
            var middleLine = Line.CreateBound(xNormLine.GetEndPoint(1), viewUpLine.GetEndPoint(0));
            pts[1] = middleLine.Evaluate(0.2, true);
            var middleLine2 = Line.CreateBound(xNormLine.GetEndPoint(1), viewUpLine.GetEndPoint(1));
            pts[2] = middleLine2.Evaluate(0.2, true);
            var face = new TessellatedFace(new List<XYZ>(pts), CustomGraphicsStyles.ArrowMaterialId);
            tsb.AddFace(face);
            tsb.CloseConnectedFaceSet();
            // AnyGeometry with Salvage lets a lone open face through. If the result still has
            // invalid data, only the arrow is skipped and the rest of the symbol is drawn.
            tsb.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsb.Fallback = TessellatedShapeBuilderFallback.Salvage;
            tsb.Build();
            var buildResult = tsb.GetBuildResult();
            if (!buildResult.HasInvalidData)
            {
                shotpointGeometryObjects.AddRange(buildResult.GetGeometricalObjects());
            }

            // A Projection of 2 takes the rectangle branch. Any other value draws the concentric
            // arcs.
            if (projection != 2)
            {
                // inner sphere
                var v = viewup.Normalize();
                var n = rightDirection.Normalize();
                var v1 = position.Subtract(1f * n);
                var v2 = position.Add(1f * v);
                var arc3 = Arc.Create(position.Subtract(1f * v), v2, v1);
                var v3 = position.Add(1f * n);
                var v4 = position.Add(1f * v);
                var arc4 = Arc.Create(position.Subtract(1f * v), v4, v3);                

                var v5 = position.Subtract(2f * n);
                var v6 = position.Add(2f * v);
                var arc5 = Arc.Create(position.Subtract(2f * v), v6, v5);
                var v7 = position.Add(2f * n);
                var v8 = position.Add(2f * v);
                var arc6 = Arc.Create(position.Subtract(2f * v), v8, v7);

                var v9 = position.Subtract(3f * n);
                var v10 = position.Add(3f * v);
                var arc7 = Arc.Create(position.Subtract(3f * v), v10, v9);
                var v11 = position.Add(3f * n);
                var v12 = position.Add(3f * v);
                var arc8 = Arc.Create(position.Subtract(3f * v), v12, v11);

                // With a unit direction, this point lies 1.4 units ahead (0.2 × 7). Arc9 runs from
                // -3v to +3v through it, and arc10 from +3n to -3n through it, so both bulge
                // forward.
                var v13 = xNormLine.Evaluate(0.2, true);
                var v14 = position.Add(3f * v);
                var arc9 = Arc.Create(position.Subtract(3f * v), v14, v13);
                var v15 = xNormLine.Evaluate(0.2, true);
                var v16 = position.Subtract(3 * n);
                var arc10 = Arc.Create(position.Add(3f * n), v16, v15);


                arc3.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                arc4.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                arc5.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                arc6.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                arc7.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                arc8.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                arc9.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                arc10.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                shotpointGeometryObjects.Add(arc3);
                shotpointGeometryObjects.Add(arc4);
                shotpointGeometryObjects.Add(arc5);
                shotpointGeometryObjects.Add(arc6);
                shotpointGeometryObjects.Add(arc7);
                shotpointGeometryObjects.Add(arc8);
                shotpointGeometryObjects.Add(arc9);
                shotpointGeometryObjects.Add(arc10);
            }
            else
            {
                // Draws three nested rectangles centred on the position in the right/up plane.
                // Their half-widths are 1, 2 and 3 and their half-heights 0.5, 1 and 2, in
                // multiples of rightDirection and viewup.
                var topPoint = position.Add(rightDirection.Negate()).Add(viewup * (0.5f));
                var bottomPoint = position.Add(rightDirection.Negate()).Add(viewup.Negate() * (0.5f));
                var line1 = Line.CreateBound(bottomPoint, topPoint);
                topPoint = position.Add(rightDirection).Add(viewup * (0.5f));
                bottomPoint = position.Add(rightDirection).Add(viewup.Negate() * (0.5f));
                var line2 = Line.CreateBound(bottomPoint, topPoint);

                // Line3 joins the bottom ends of the two sides and line4 joins their top ends,
                // closing the rectangle.
                endPoint = line2.GetEndPoint(0);
                var line3 = Line.CreateBound(line1.GetEndPoint(0), endPoint);
                endPoint = line2.GetEndPoint(1);
                var line4 = Line.CreateBound(line1.GetEndPoint(1), endPoint);

                line1.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                line2.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                line3.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                line4.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                shotpointGeometryObjects.Add(line1);
                shotpointGeometryObjects.Add(line2);
                shotpointGeometryObjects.Add(line3);
                shotpointGeometryObjects.Add(line4);

                topPoint = position.Add(rightDirection.Negate() * 2f).Add(viewup);
                bottomPoint = position.Add(rightDirection.Negate() * 2f).Add(viewup.Negate());
                var line5 = Line.CreateBound(bottomPoint, topPoint);
                topPoint = position.Add(rightDirection * 2f).Add(viewup);
                bottomPoint = position.Add(rightDirection * 2f).Add(viewup.Negate());
                var line6 = Line.CreateBound(bottomPoint, topPoint);
                endPoint = line6.GetEndPoint(0);
                var line7 = Line.CreateBound(line5.GetEndPoint(0), endPoint);
                endPoint = line6.GetEndPoint(1);
                var line8 = Line.CreateBound(line5.GetEndPoint(1), endPoint);

                line5.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                line6.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                line7.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                line8.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                shotpointGeometryObjects.Add(line5);
                shotpointGeometryObjects.Add(line6);
                shotpointGeometryObjects.Add(line7);
                shotpointGeometryObjects.Add(line8);

                topPoint = position.Add(rightDirection.Negate().Multiply(3f)).Add(viewup.Multiply(2f));
                bottomPoint = position.Add(rightDirection.Negate().Multiply(3f)).Add(viewup.Negate().Multiply(2f));
                var line9 = Line.CreateBound(bottomPoint, topPoint);
                topPoint = position.Add(rightDirection.Multiply(3f)).Add(viewup.Multiply(2f));
                bottomPoint = position.Add(rightDirection.Multiply(3f)).Add(viewup.Negate().Multiply(2f));
                var line10 = Line.CreateBound(bottomPoint, topPoint);
                endPoint = line10.GetEndPoint(0);
                var line11 = Line.CreateBound(line9.GetEndPoint(0), endPoint);
                endPoint = line10.GetEndPoint(1);
                var line12 = Line.CreateBound(line9.GetEndPoint(1), endPoint);

                line9.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                line10.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                line11.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                line12.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                shotpointGeometryObjects.Add(line9);
                shotpointGeometryObjects.Add(line10);
                shotpointGeometryObjects.Add(line11);
                shotpointGeometryObjects.Add(line12);

                // Arc11 runs from the outer rectangle's bottom-left corner to its top-right,
                // through a point 2.1 units ahead when direction is unit (0.3 × 7). Arc12 spans
                // the other diagonal, from top-left to bottom-right.
                var point2 = xNormLine.Evaluate(0.3, true);
                var boundPoint = line12.GetEndPoint(1);
                var arc11 = Arc.Create(line11.GetEndPoint(0), boundPoint, point2);
                var point1 = xNormLine.Evaluate(0.3, true);
                var boundPoint1 = line10.GetEndPoint(0);
                var arc12 = Arc.Create(line9.GetEndPoint(1), boundPoint1, point1);

                arc11.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);
                arc12.SetGraphicsStyleId(CustomGraphicsStyles.OtherLinesGraphicsStyleId);

                shotpointGeometryObjects.Add(arc11);
                shotpointGeometryObjects.Add(arc12);
            }

            // The element is created in the Cameras category in the parent view's document.
            var shotpointShape = DirectShape.CreateElement(currentDoc, new ElementId(BuiltInCategory.OST_Cameras));
            Element = shotpointShape;

            // The element id exists only after CreateElement, so the name is set afterwards. For
            // example, Name "Kitchen" with id 12345 gives "Kitchen_12345". The entity keeps the
            // plain Name, which is what Init restores.
            var shotpointElementId = Element.Id.IntegerValue;            
            var shotpointName = Options.Name;
            shotpointName = $"{shotpointName}_{shotpointElementId}";
            Element.Name = shotpointName;
            shotpointShape.SetShape(shotpointGeometryObjects);

            // Pinning stops the symbol from being moved by accident in the model, while the stored
            // position stays unchanged.
            shotpointShape.Pinned = true;

            // add entity data schema to shotpoint
            var shotpointEntity = new Entity(EntitySchemaManager.Instance.ShotpointEntitySchema);
            // If the entity is not valid, the element keeps its shape but gets no data, and Init
            // will later return null for it.
            if (shotpointEntity != null && shotpointEntity.IsValid())
            {
                // integers
                var intShotpointProperties = new Dictionary<string, int>();
                // The view id is stored as a plain integer, and Init turns it back into an
                // ElementId to find the parent view.
                intShotpointProperties.Add("parent", this.Options.View.Id.IntegerValue);                
                shotpointEntity.Set<IDictionary<string, int>>("IntProperties", intShotpointProperties);

                // doubles
                var doubleShotpointProperties = new Dictionary<string, double>();
                doubleShotpointProperties.Add("position_x", this.Options.Position.X);
                doubleShotpointProperties.Add("position_y", this.Options.Position.Y);
                doubleShotpointProperties.Add("position_z", this.Options.Position.Z);
                doubleShotpointProperties.Add("direction_x", this.Options.Direction.X);
                doubleShotpointProperties.Add("direction_y", this.Options.Direction.Y);
                doubleShotpointProperties.Add("direction_z", this.Options.Direction.Z);
                doubleShotpointProperties.Add("viewup_x", this.Options.ViewUp.X);
                doubleShotpointProperties.Add("viewup_y", this.Options.ViewUp.Y);
                doubleShotpointProperties.Add("viewup_z", this.Options.ViewUp.Z);
                shotpointEntity.Set<IDictionary<string, double>>("DoubleProperties", doubleShotpointProperties, UnitTypeId.Custom);

                // strings
                var stringShotpointProperties = new Dictionary<string, string>();
                stringShotpointProperties.Add("name", this.Options.Name);
                stringShotpointProperties.Add("comment", this.Options.Comment);
                stringShotpointProperties.Add("context", this.Options.Context);
                // IsShotpoint matches on this exact value.
                stringShotpointProperties.Add("type", "shotpoint");
                shotpointEntity.Set<IDictionary<string, string>>("StringProperties", stringShotpointProperties);

                // add entity data schema to element
                shotpointShape.SetEntity(shotpointEntity);
            }

            return true;
        }

        /// <summary>
        /// Returns false when sceneCreator or its scene is null. Otherwise it copies position,
        /// direction and view-up into a Camera, in the same units the options hold, and returns
        /// true. Each temporary Vector3d is disposed right after its apply call.
        /// </summary>
        public unsafe bool MakeShot(SceneCreator sceneCreator)
        {
            if (sceneCreator != null && sceneCreator.getScene() != null)
            {
                using (Camera cam = new Camera())
                {                    
                    using (Vector3d position = new Vector3d(this.Options.Position.X, this.Options.Position.Y, this.Options.Position.Z))
                    {
                        cam.applyLocation(position);
                    }
                    using (Vector3d direction = new Vector3d(this.Options.Direction.X, this.Options.Direction.Y, this.Options.Direction.Z))
                    {
                        cam.applyDirection(direction);
                    }
                    using (Vector3d desiredUp = new Vector3d(this.Options.ViewUp.X, this.Options.ViewUp.Y, this.Options.ViewUp.Z))
                    {
                        cam.applyDesiredUp(desiredUp);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies Revit's instance Comments parameter into Options.Comment only when it is
        /// non-empty, so an empty parameter leaves the earlier comment in place. The stored entity
        /// changes only when Build writes it again.
        /// </summary>
        public void SetCommentProperty()
        {
            if (this.Element != null && this.Element.IsValidObject)
            {
                var commentParam = this.Element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                if (commentParam != null)
                {
                    var comment = commentParam.AsString();
                    if (!string.IsNullOrEmpty(comment))
                    {
                        this.Options.Comment = comment;
                    }
                }
            }   
        }

        /// <summary>
        /// Does nothing when Element is missing or has no valid entity of the shotpoint schema.
        /// When it acts, it changes the document, so it needs an open transaction.
        /// </summary>
        public void SetContextFilepath(string contextFilepath)
        {
            if (this.Element != null && this.Element.IsValidObject)
            {
                var entity = this.Element.GetEntity(EntitySchemaManager.Instance.ShotpointEntitySchema);
                if (entity != null && entity.IsValid())
                {
                    var stringShotpointProperties = entity.Get<IDictionary<string, string>>("StringProperties");
                    // Either branch leaves "context" holding the new path, and all other stored
                    // string keys are kept as read.
                    if (!stringShotpointProperties.ContainsKey("context"))
                    {
                        stringShotpointProperties.Add("context", contextFilepath);
                    }
                    else
                    {
                        stringShotpointProperties["context"] = contextFilepath;
                    }

                    // The changed dictionary must be set on the entity, and the entity on the
                    // element, before the change reaches the document.
                    entity.Set<IDictionary<string, string>>("StringProperties", stringShotpointProperties);

                    this.Options.Context = contextFilepath;

                    this.Element.SetEntity(entity);
                }
            }
        }

        /// <summary>
        /// Converts the position with UnitConverter.Meters and formats it with an en-US culture, so
        /// the decimal separator is a point on any machine. It keeps up to four decimals and drops
        /// trailing zeros: values 1.5, 2 and 0.12346 give "(1.5, 2, 0.1235)".
        /// </summary>
        public override string ToString()
        {
            var position = this.Options.Position;

            var posX = UnitConverter.Meters(position.X);
            var posY = UnitConverter.Meters(position.Y);
            var posZ = UnitConverter.Meters(position.Z);

            var usCulture = CultureInfo.CreateSpecificCulture("en-US");
            return String.Format(usCulture, "({0:0.####}, {1:0.####}, {2:0.####})", posX, posY, posZ);
        }

        /// <summary>
        /// Writes only name, position and direction, the vectors in the options' own units with no
        /// conversion. The output looks like {"name": "...", "position": [x, y, z], "direction":
        /// [x, y, z]}, with no view-up, comment or context.
        /// </summary>
        public string ToJsonString()
        {
            var root = new JObject();
            root.Add("name", this.Options.Name);
            var jsonPosition = new JArray();
            jsonPosition.Add(this.Options.Position.X);
            jsonPosition.Add(this.Options.Position.Y);
            jsonPosition.Add(this.Options.Position.Z);
            root.Add("position", jsonPosition);
            var jsonDirection = new JArray();
            jsonDirection.Add(this.Options.Direction.X);
            jsonDirection.Add(this.Options.Direction.Y);
            jsonDirection.Add(this.Options.Direction.Z);
            root.Add("direction", jsonDirection);
            return root.ToString();
        }

        /// <summary>
        /// This class holds nothing to release here. Element and Options are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // Follows the standard dispose pattern, so the garbage collector skips finalization
            // for this object.
            GC.SuppressFinalize(this);
        }

        // getters/setters

        public ShotpointCreationOptions Options 
        { 
            get{
                return options;
            } 
            set{
                options = value;
            } 
        }

        /// <summary>
        /// Returns InvalidElementId rather than null while Element is unset.
        /// </summary>
        public ElementId Id
        {
            get {
                return Element?.Id ?? ElementId.InvalidElementId;
            }
        }

        /// <summary>
        /// Init sets this after Create, and Build replaces it with the new shape. Assigning it
        /// never deletes a previous element from the document.
        /// </summary>
        public DirectShape Element
        {
            get
            {
                return element;
            }
            set
            {
                element = value;
            }
        }
    }
}
