// Stand-in for Revit's API (Autodesk.Revit.DB): elements, parameters and the element kinds the add-in
// reads and creates. Each kind reads and writes its own data in the model file (see ModelFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public override bool Equals(object o) => o is ElementId e && e.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public int Compare(ElementId o) => IntegerValue.CompareTo(o.IntegerValue);
        public int CompareTo(ElementId o) => IntegerValue.CompareTo(o.IntegerValue);
        public override string ToString() => IntegerValue.ToString(CultureInfo.InvariantCulture);
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_GenericModel = -2000151,
        OST_ElectricalEquipment = -2001040,
        OST_Topography = -2001340,
        OST_TextNotes = -2000300,
        OST_FlexDuctCurves = -2008020
    }

    public enum BuiltInParameter { INVALID = -1, PROJECTED_SURFACE_AREA = -1001222 }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public class Category
    {
        internal Category(BuiltInCategory c) { Id = new ElementId(c); Name = c.ToString(); }
        public ElementId Id { get; }
        public string Name { get; }
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class Parameter
    {
        internal Element owner;
        object value;
        internal bool isLength;
        internal Parameter(Element owner, string name, StorageType type, bool isLength = false)
        {
            this.owner = owner; Definition = new Definition(name); StorageType = type; this.isLength = isLength;
        }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }
        public bool HasValue => value != null;

        public string AsString() => StorageType == StorageType.String ? (string)value : null;
        public double AsDouble() => StorageType == StorageType.Double && value != null ? (double)value : 0.0;
        public int AsInteger() => StorageType == StorageType.Integer && value != null ? (int)value : 0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)value ?? ElementId.InvalidElementId : null;

        /// <summary>The value as shown to the user: lengths in millimetres (a metric template), other numbers as they are.</summary>
        public string AsValueString()
        {
            if (value == null) return null;
            switch (StorageType)
            {
                case StorageType.Double:
                    double d = (double)value;
                    // Lengths are always turned from feet into whole millimetres with no unit
                    // symbol, whatever the document's units are; Revit formats the value by the
                    // document's unit settings.
                    return isLength ? Math.Round(d * 304.8).ToString(CultureInfo.InvariantCulture) : d.ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId:
                    return owner.Document.GetElement((ElementId)value)?.Name;
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Only invariant-culture numbers are parsed, and length text is always read as
        /// millimetres; Revit reads the text by the document's units, and this stub never sets an
        /// ElementId parameter from text.
        /// </summary>
        public bool SetValueString(string text)
        {
            double d;
            if (StorageType == StorageType.Double && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return Set(isLength ? d / 304.8 : d);
            if (StorageType == StorageType.Integer && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return Set((int)Math.Round(d));
            if (StorageType == StorageType.String) return Set(text);
            return false;
        }

        public bool Set(string v) => Assign(StorageType.String, v);
        public bool Set(double v) => Assign(StorageType.Double, v);
        public bool Set(int v) => Assign(StorageType.Integer, v);
        public bool Set(ElementId v) => Assign(StorageType.ElementId, v);

        bool Assign(StorageType type, object v)
        {
            if (IsReadOnly) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            owner.Document?.CheckModifiable();
            if (type != StorageType) return false;
            value = v;
            return true;
        }

        internal void Load(object v) { value = v; }
        internal object Raw => value;
    }

    public class ParameterSet : IEnumerable
    {
        internal List<Parameter> items;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ElementSet : IEnumerable
    {
        readonly List<Element> items = new List<Element>();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class Element
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        internal ElementId typeId = ElementId.InvalidElementId;
        internal BuiltInCategory category = BuiltInCategory.INVALID;
        internal readonly HashSet<int> hiddenIn = new HashSet<int>();
        string name = "";

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public virtual string Name { get => name; set { Document?.CheckModifiable(); name = value; } }
        internal void LoadName(string n) { name = n; }
        public Category Category => category == BuiltInCategory.INVALID ? null : new Category(category);
        public virtual Location Location => null;
        public ParameterSet Parameters => new ParameterSet { items = parameters };
        public ElementId GetTypeId() => typeId;

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        /// <summary>
        /// Every kind except TopographySurface gives null here for any built-in parameter, while
        /// Revit gives an element's built-in parameters where it has them.
        /// </summary>
        public virtual Parameter get_Parameter(BuiltInParameter parameter) => null;

        /// <summary>Adds a parameter of this element (as a family, a shared or a project parameter gives it).</summary>
        internal Parameter AddParameter(string name, StorageType type, bool isLength = false)
        {
            var p = LookupParameter(name);
            if (p != null) return p;
            p = new Parameter(this, name, type, isLength);
            parameters.Add(p);
            return p;
        }

        /// <summary>Geometry in the element's own coordinates, or null.</summary>
        internal virtual GeometryElement OwnGeometry() => null;
        /// <summary>Geometry where the element stands in the model.</summary>
        internal virtual GeometryElement WorldGeometry() => OwnGeometry() ?? new GeometryElement();

        /// <summary>
        /// The options are ignored in this stub, so detail level and view have no effect on the
        /// geometry, unlike Revit.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => OwnGeometry();

        /// <summary>
        /// The view argument is ignored, so the box always encloses the world geometry, whereas
        /// Revit gives a view-specific box when a view is passed.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBoxXYZ.Of(WorldGeometry().Points());

        public bool IsHidden(View view) => view != null && hiddenIn.Contains(view.Id.IntegerValue);

        /// <summary>Reads this kind's own data from its XML element.</summary>
        internal virtual void ReadXml(XElement x) { }
        /// <summary>Writes this kind's own data to its XML element.</summary>
        internal virtual void WriteXml(XElement x) { }
        /// <summary>Moves the element by a vector (Location.Move, ElementTransformUtils).</summary>
        internal virtual void MoveBy(XYZ v) { throw new Autodesk.Revit.Exceptions.InvalidOperationException("This element can't be moved."); }
    }

    public abstract class Location
    {
        internal Element owner;
        public bool Move(XYZ translation)
        {
            owner.Document.CheckModifiable();
            owner.MoveBy(translation);
            return true;
        }
    }

    public class LocationPoint : Location
    {
        public XYZ Point => ((FamilyInstance)owner).transform.Origin;
    }

    public class ElementType : Element
    {
        /// <summary>A copy of this type with a new name, and the same parameters and geometry.</summary>
        public virtual ElementType Duplicate(string name)
        {
            // No check is made that the new name is free; Revit throws an ArgumentException when
            // the name is already in use.
            Document.CheckModifiable();
            var copy = (ElementType)Document.CopyElement(this);
            copy.LoadName(name);
            return copy;
        }
    }

    public class Level : Element
    {
        public double Elevation { get; internal set; }
        internal override void ReadXml(XElement x) { Elevation = ModelFile.D(x, "elevation"); }
        internal override void WriteXml(XElement x) { x.SetAttributeValue("elevation", ModelFile.F(Elevation)); }
    }

    public enum ViewType { Undefined, FloorPlan, CeilingPlan, Elevation, Section, ThreeD, AreaPlan, DraftingView, Schedule }

    public partial class View : Element
    {
        public ViewType ViewType { get; internal set; }
        public void HideElements(ICollection<ElementId> ids)
        {
            Document.CheckModifiable();
            foreach (var id in ids) Document.GetElement(id)?.hiddenIn.Add(Id.IntegerValue);
        }
        internal override void ReadXml(XElement x) { ViewType = (ViewType)Enum.Parse(typeof(ViewType), (string)x.Attribute("viewType") ?? "Undefined"); }
        internal override void WriteXml(XElement x) { x.SetAttributeValue("viewType", ViewType); }
    }

    public class View3D : View
    {
        public View3D() { ViewType = ViewType.ThreeD; }
    }

    public class ViewPlan : View
    {
        internal ElementId levelId = ElementId.InvalidElementId;
        public Level GenLevel => Document.GetElement(levelId) as Level;
        internal override void ReadXml(XElement x) { base.ReadXml(x); levelId = ModelFile.Id(x, "level"); }
        internal override void WriteXml(XElement x) { base.WriteXml(x); x.SetAttributeValue("level", levelId); }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class Material : Element
    {
        Color color = new Color(127, 127, 127);
        public Color Color { get => color; set { Document.CheckModifiable(); color = value; } }
        public static ElementId Create(Document document, string name)
        {
            if (new FilteredElementCollector(document).OfClass(typeof(Material)).Any(m => m.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use.");
            var m = new Material();
            m.LoadName(name);
            return document.AddElement(m).Id;
        }
        internal override void ReadXml(XElement x)
        {
            var c = ((string)x.Attribute("color") ?? "127 127 127").Split(' ').Select(byte.Parse).ToArray();
            color = new Color(c[0], c[1], c[2]);
        }
        internal override void WriteXml(XElement x) { x.SetAttributeValue("color", $"{color.Red} {color.Green} {color.Blue}"); }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>A topography as triangles (its mesh).</summary>
    public class TopographySurface : Element
    {
        internal Mesh mesh = new Mesh();
        public TopographySurface() { category = BuiltInCategory.OST_Topography; }
        internal override GeometryElement OwnGeometry() => new GeometryElement { items = { mesh } };
        public override Parameter get_Parameter(BuiltInParameter parameter)
        {
            if (parameter != BuiltInParameter.PROJECTED_SURFACE_AREA) return null;
            var p = new Parameter(this, "投影面积", StorageType.Double) { IsReadOnly = true };
            // The area of the triangles seen from above, in square feet.
            p.Load(mesh.tris.Sum(t => Math.Abs((t[1].X - t[0].X) * (t[2].Y - t[0].Y) - (t[2].X - t[0].X) * (t[1].Y - t[0].Y)) / 2));
            return p;
        }
        internal override void ReadXml(XElement x) { mesh.tris = x.Elements("tri").Select(t => ModelFile.Points((string)t).ToArray()).ToList(); }
        internal override void WriteXml(XElement x) { foreach (var t in mesh.tris) x.Add(new XElement("tri", ModelFile.Points(t))); }
    }
}
