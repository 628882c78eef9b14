// Stand-in for Revit's document, element and unit API: only the members the add-in calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { OST_Cameras = -2000500, OST_Lines = -2000051 }
    public enum BuiltInParameter { ALL_MODEL_INSTANCE_COMMENTS = -1010106 }
    public enum GraphicsStyleType { Projection, Cut }

    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) : this((int)category) { }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public bool Equals(ElementId other) => !(other is null) && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class ElementSet { }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class Category
    {
        internal Category(string name) { Name = name; }
        public string Name { get; }
        public Color LineColor { get; set; }
        /// <summary>
        /// Does nothing in this stub, while Revit sets the line weight of the category for that
        /// graphics style type.
        /// </summary>
        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) { }
    }

    public class Categories
    {
        readonly Document m_Document;
        readonly Dictionary<BuiltInCategory, Category> m_BuiltIn = new Dictionary<BuiltInCategory, Category>();
        internal Categories(Document document) { m_Document = document; }

        public Category get_Item(BuiltInCategory category)
        {
            // Any built-in category is made on first request and named by its enum member, while
            // Revit returns the existing category under its display name.
            if (!m_BuiltIn.ContainsKey(category)) m_BuiltIn[category] = new Category(category.ToString());
            return m_BuiltIn[category];
        }

        /// <summary>The new subcategory comes with its projection graphics style, which a later collector finds.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            // The parent is ignored and a repeated name is accepted, while Revit files the
            // subcategory under the parent and rejects a name already in use there.
            var category = new Category(name);
            new GraphicsStyle(m_Document, category);
            return category;
        }
    }

    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public class SiteLocation
    {
        /// <summary>Latitude and longitude in radians, as Revit keeps them.</summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string PlaceName { get; set; }
    }

    public class ProjectLocation
    {
        readonly SiteLocation m_Site = new SiteLocation();
        public SiteLocation GetSiteLocation() => m_Site;
    }

    /// <summary>An element store with rising ids; every change needs an open transaction, as in Revit.</summary>
    public class Document
    {
        readonly SortedDictionary<int, Element> m_Elements = new SortedDictionary<int, Element>();
        int m_NextId = 1000;
        internal int m_OpenTransactions;

        public Document(string title, string pathName)
        {
            Title = title;
            PathName = pathName;
            Settings = new Settings(this);
        }

        public string Title { get; }
        public string PathName { get; }
        public Settings Settings { get; }
        public View ActiveView { get; set; }
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();
        internal IEnumerable<Element> Elements => m_Elements.Values;

        public Element GetElement(ElementId id) => m_Elements.TryGetValue(id.IntegerValue, out var element) ? element : null;

        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            CheckModifiable();
            foreach (var id in ids.ToList())
            {
                if (m_Elements.TryGetValue(id.IntegerValue, out var element)) element.IsValidObject = false;
                m_Elements.Remove(id.IntegerValue);
            }
            // Gives back the ids as passed, even ones that were not found, while Revit returns the
            // ids of all elements it deleted, dependents included.
            return ids;
        }

        internal ElementId Add(Element element)
        {
            CheckModifiable();
            var id = new ElementId(m_NextId++);
            m_Elements[id.IntegerValue] = element;
            return id;
        }

        internal void CheckModifiable()
        {
            if (m_OpenTransactions == 0) throw new InvalidOperationException("Modification of the document is forbidden outside of an open transaction.");
        }
    }

    public class Transaction
    {
        readonly Document m_Document;
        public Transaction(Document document, string name) { m_Document = document; }
        /// <summary>
        /// Only counts open transactions, so a Transaction may start inside another, while Revit
        /// refuses a nested Transaction and returns a status from Start and Commit.
        /// </summary>
        public void Start() { m_Document.m_OpenTransactions++; }
        public void Commit() { m_Document.m_OpenTransactions--; }
    }

    public class SubTransaction
    {
        readonly Document m_Document;
        public SubTransaction(Document document) { m_Document = document; }
        public void Start() { m_Document.CheckModifiable(); m_Document.m_OpenTransactions++; }
        public void Commit() { m_Document.m_OpenTransactions--; }
    }

    public class Parameter
    {
        readonly Element m_Element;
        string m_Value;
        internal Parameter(Element element) { m_Element = element; }
        public string AsString() => m_Value;
        /// <summary>
        /// Always reports success in this stub, while Revit returns false where the value could not
        /// be set.
        /// </summary>
        public bool Set(string value) { m_Element.Document.CheckModifiable(); m_Value = value; return true; }
    }

    public class Element
    {
        string m_Name = string.Empty;
        bool m_Pinned;
        Entity m_Entity;
        readonly Parameter m_Comments;
        internal List<GeometryObject> m_Geometry = new List<GeometryObject>();

        internal Element(Document document, Category category)
        {
            Document = document;
            Category = category;
            m_Comments = new Parameter(this);
            Id = document.Add(this);
        }

        public ElementId Id { get; }
        public Document Document { get; }
        public Category Category { get; }
        public bool IsValidObject { get; internal set; } = true;
        public string Name { get => m_Name; set { Document.CheckModifiable(); m_Name = value; } }
        public bool Pinned { get => m_Pinned; set { Document.CheckModifiable(); m_Pinned = value; } }

        public Parameter get_Parameter(BuiltInParameter parameter) => parameter == BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS ? m_Comments : null;

        /// <summary>A copy of the stored entity, or an invalid entity where the element holds none of that schema.</summary>
        public Entity GetEntity(Schema schema) => m_Entity != null && m_Entity.Schema == schema ? new Entity(m_Entity) : new Entity();

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            // One entity is held per element, so an entity of another schema replaces it, while
            // Revit keeps one entity per schema.
            m_Entity = new Entity(entity);
        }

        /// <summary>
        /// The options are ignored in this stub, while Revit gives faces references only when
        /// ComputeReferences is true.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => m_Geometry.Count > 0 ? new GeometryElement(m_Geometry) : null;

        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference.GeometryObject;

        public bool CanBeHidden(View view) => Category != null;

        public bool IsHidden(View view) => view.m_Hidden.Contains(Id);
    }

    public class View : Element
    {
        internal readonly HashSet<ElementId> m_Hidden = new HashSet<ElementId>();

        /// <summary>The stand-in's way to make a view: a named view added to the document.</summary>
        public View(Document document, string name) : base(document, null) { Name = name; }

        public string Title => Name;

        public void HideElements(ICollection<ElementId> ids) { Document.CheckModifiable(); m_Hidden.UnionWith(ids); }

        public void UnhideElements(ICollection<ElementId> ids) { Document.CheckModifiable(); m_Hidden.ExceptWith(ids); }
    }

    public class DirectShape : Element
    {
        DirectShape(Document document, Category category) : base(document, category) { }

        public static DirectShape CreateElement(Document document, ElementId categoryId) =>
            new DirectShape(document, document.Settings.Categories.get_Item((BuiltInCategory)categoryId.IntegerValue));

        /// <summary>Keeps the shape as the element's geometry; its faces get references to this element.</summary>
        public void SetShape(IList<GeometryObject> shape)
        {
            Document.CheckModifiable();
            m_Geometry = new List<GeometryObject>(shape);
            foreach (var face in m_Geometry.OfType<Solid>().SelectMany(s => s.Faces)) face.Reference = new Reference(Id, face);
        }
    }

    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(Document document, Category category) : base(document, null) { GraphicsStyleCategory = category; }
        public Category GraphicsStyleCategory { get; }
    }

    public class Material : Element
    {
        Material(Document document) : base(document, null) { }
        public Color Color { get; set; }
        public int Transparency { get; set; }

        /// <summary>
        /// A name already used by another material is accepted here, while Revit throws.
        /// </summary>
        public static ElementId Create(Document document, string name) => new Material(document) { Name = name }.Id;
    }

    public class FilteredElementCollector : IDisposable
    {
        IEnumerable<Element> m_Elements;

        public FilteredElementCollector(Document document) { m_Elements = document.Elements.ToList(); }

        /// <summary>The elements that the view shows: all but the view itself and those hidden in it.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            var view = (View)document.GetElement(viewId);
            m_Elements = document.Elements.Where(e => e != view && !e.IsHidden(view)).ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_Elements = m_Elements.Where(type.IsInstanceOfType).ToList();
            return this;
        }

        public IList<Element> ToElements() => m_Elements.ToList();

        public void Dispose() { }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMeters");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMeters");
        public static ForgeTypeId Custom { get; } = new ForgeTypeId("autodesk.unit.unit:custom");
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Custom { get; } = new ForgeTypeId("autodesk.spec:custom");
    }

    /// <summary>Internal units are feet, square feet and cubic feet.</summary>
    public static class UnitUtils
    {
        static double PerFoot(ForgeTypeId unit)
        {
            if (unit == UnitTypeId.Millimeters) return 304.8;
            if (unit == UnitTypeId.Meters) return 0.3048;
            if (unit == UnitTypeId.SquareMeters) return 0.3048 * 0.3048;
            if (unit == UnitTypeId.CubicMeters) return 0.3048 * 0.3048 * 0.3048;
            return 1;
        }

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * PerFoot(unitTypeId);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / PerFoot(unitTypeId);
    }
}
