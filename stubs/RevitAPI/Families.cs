// Stand-in for Revit's API (Autodesk.Revit.DB): families, their types (whose geometry is boxes in the
// type's own coordinates), placed instances, DirectShapes and reference planes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Family : Element
    {
        /// <summary>The instance parameters the family gives each placed instance (name, storage, length, default).</summary>
        internal List<XElement> instanceParameters = new List<XElement>();
        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(new FilteredElementCollector(Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.familyId == Id).Select(s => s.Id));
        internal override void ReadXml(XElement x) { instanceParameters = x.Elements("ip").Select(e => new XElement(e)).ToList(); }
        internal override void WriteXml(XElement x) { foreach (var e in instanceParameters) x.Add(new XElement(e)); }
    }

    public partial class FamilySymbol : ElementType
    {
        internal ElementId familyId = ElementId.InvalidElementId;
        internal List<GeometryObject> geometry = new List<GeometryObject>();
        public bool IsActive { get; internal set; } = true;
        public Family Family => Document.GetElement(familyId) as Family;
        public string FamilyName => Family?.Name;
        public void Activate() { Document.CheckModifiable(); IsActive = true; }
        internal override GeometryElement OwnGeometry() => new GeometryElement { items = geometry.ToList() };
        internal override GeometryElement WorldGeometry() => new GeometryElement();
        internal override void ReadXml(XElement x)
        {
            familyId = ModelFile.Id(x, "family");
            IsActive = (string)x.Attribute("active") != "false";
            geometry = ModelFile.ReadGeometry(x);
        }
        internal override void WriteXml(XElement x)
        {
            x.SetAttributeValue("family", familyId);
            if (!IsActive) x.SetAttributeValue("active", "false");
            ModelFile.WriteGeometry(x, geometry);
        }
    }

    public partial class FamilyInstance : Element
    {
        internal Transform transform = Transform.Identity;
        internal ElementId hostId = ElementId.InvalidElementId;
        public FamilySymbol Symbol => Document.GetElement(typeId) as FamilySymbol;
        public override string Name { get => Symbol?.Name ?? base.Name; set => base.Name = value; }
        public override Location Location => new LocationPoint { owner = this };
        public Element Host => Document.GetElement(hostId);
        public Transform GetTransform() => new Transform { Origin = transform.Origin, BasisX = transform.BasisX, BasisY = transform.BasisY, BasisZ = transform.BasisZ };
        internal override GeometryElement OwnGeometry() =>
            new GeometryElement { items = { new GeometryInstance { symbolGeometry = Symbol.OwnGeometry(), Transform = GetTransform() } } };
        internal override GeometryElement WorldGeometry() => ((GeometryInstance)OwnGeometry().items[0]).GetInstanceGeometry();
        internal override void MoveBy(XYZ v) { transform.Origin = transform.Origin + v; }
        internal override void ReadXml(XElement x)
        {
            hostId = ModelFile.Id(x, "host");
            var l = x.Element("location");
            if (l == null) return;
            transform = new Transform { Origin = ModelFile.Point((string)l.Attribute("point")) };
            if (l.Attribute("basisX") != null)
            {
                transform.BasisX = ModelFile.Point((string)l.Attribute("basisX"));
                transform.BasisY = ModelFile.Point((string)l.Attribute("basisY"));
                transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY);
            }
            else
            {
                double r = ModelFile.D(l, "rotation") * Math.PI / 180;
                transform = Transform.CreateRotation(XYZ.BasisZ, r);
                transform.Origin = ModelFile.Point((string)l.Attribute("point"));
            }
        }
        internal override void WriteXml(XElement x)
        {
            if (hostId != ElementId.InvalidElementId) x.SetAttributeValue("host", hostId);
            var l = new XElement("location", new XAttribute("point", ModelFile.Points(new[] { transform.Origin })));
            if (Math.Abs(transform.BasisZ.Z - 1) < 1e-12)
                l.SetAttributeValue("rotation", ModelFile.F(Math.Atan2(transform.BasisX.Y, transform.BasisX.X) * 180 / Math.PI));
            else
            {
                l.SetAttributeValue("basisX", ModelFile.Points(new[] { transform.BasisX }));
                l.SetAttributeValue("basisY", ModelFile.Points(new[] { transform.BasisY }));
            }
            x.Add(l);
        }

        /// <summary>A new instance of a symbol, with the family's instance parameters.</summary>
        internal static FamilyInstance Place(Document doc, FamilySymbol symbol, Transform t, ElementId host)
        {
            doc.CheckModifiable();
            if (!symbol.IsActive) throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not active.");
            var fi = new FamilyInstance { typeId = symbol.Id, transform = t, hostId = host ?? ElementId.InvalidElementId, category = symbol.category };
            foreach (var ip in symbol.Family?.instanceParameters ?? new List<XElement>()) ModelFile.ReadParameter(fi, ip);
            doc.AddElement(fi);
            return fi;
        }
    }

    public partial class DirectShape : Element
    {
        internal List<GeometryObject> shape = new List<GeometryObject>();
        /// <summary>
        /// No transaction is needed here, while Revit throws when the document is not modifiable;
        /// the category is also not checked as one a DirectShape may use.
        /// </summary>
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            var ds = new DirectShape { category = (BuiltInCategory)categoryId.IntegerValue };
            document.AddElement(ds);
            return ds;
        }
        public void AppendShape(IList<GeometryObject> items) { Document.CheckModifiable(); shape.AddRange(items); }
        public void SetShape(IList<GeometryObject> items) { Document.CheckModifiable(); shape = items.ToList(); }
        internal override GeometryElement OwnGeometry() => new GeometryElement { items = shape.ToList() };
        internal override void MoveBy(XYZ v) { shape = shape.Select(g => g.Transformed(Transform.CreateTranslation(v))).ToList(); }
        internal override void ReadXml(XElement x) { shape = ModelFile.ReadGeometry(x); }
        internal override void WriteXml(XElement x) { ModelFile.WriteGeometry(x, shape); }
    }

    /// <summary>A reference plane through its bubble end and free end, tilted towards a third point.</summary>
    public class ReferencePlane : Element
    {
        internal XYZ bubbleEnd, freeEnd, thirdPoint;
        public XYZ Direction => (freeEnd - bubbleEnd).Normalize();
        public XYZ Normal => Direction.CrossProduct(thirdPoint - bubbleEnd).Normalize();
        public Plane GetPlane() => new Plane { Origin = bubbleEnd, XVec = Direction, Normal = Normal, YVec = Normal.CrossProduct(Direction) };
        public Reference GetReference() => new Reference(Id);
        internal override void ReadXml(XElement x)
        {
            var p = ModelFile.Points((string)x.Attribute("points")).ToList();
            bubbleEnd = p[0]; freeEnd = p[1]; thirdPoint = p[2];
        }
        internal override void WriteXml(XElement x) { x.SetAttributeValue("points", ModelFile.Points(new[] { bubbleEnd, freeEnd, thirdPoint })); }
        internal override void MoveBy(XYZ v) { bubbleEnd += v; freeEnd += v; thirdPoint += v; }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    /// <summary>The project document's factory (Document.Create).</summary>
    public partial class Document
    {
        readonly DB.Document doc;
        internal Document(DB.Document doc) { this.doc = doc; }

        /// <summary>
        /// The structural type is ignored in this stub; Revit uses it to set the structural role of
        /// the new instance.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) =>
            FamilyInstance.Place(doc, symbol, Transform.CreateTranslation(location), null);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            FamilyInstance.Place(doc, symbol, Transform.CreateTranslation(location), level?.Id);

        /// <summary>An instance hosted on a plane's face: placed at the location projected onto the plane, its X along the
        /// reference direction (projected onto the plane) and its Z along the plane's normal.</summary>
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            // Only a reference plane can host here; Revit also accepts references to faces of
            // other elements.
            var host = doc.GetElement(reference) as ReferencePlane
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The reference is not a face that can host the family.");
            Plane p = host.GetPlane();
            XYZ origin = location - p.Normal * (location - p.Origin).DotProduct(p.Normal);
            XYZ x = (referenceDirection - p.Normal * referenceDirection.DotProduct(p.Normal)).Normalize();
            if (x.IsZeroLength()) throw new Autodesk.Revit.Exceptions.ArgumentException("The reference direction is perpendicular to the face.");
            var t = new Transform { Origin = origin, BasisX = x, BasisZ = p.Normal, BasisY = p.Normal.CrossProduct(x) };
            return FamilyInstance.Place(doc, symbol, t, host.Id);
        }

        /// <summary>
        /// The view is ignored and no transaction is needed, whereas Revit throws when the document
        /// is not modifiable.
        /// </summary>
        public ReferencePlane NewReferencePlane2(XYZ bubbleEnd, XYZ freeEnd, XYZ thirdPnt, View pView)
        {
            if (bubbleEnd.IsAlmostEqualTo(freeEnd) || (freeEnd - bubbleEnd).CrossProduct(thirdPnt - bubbleEnd).IsZeroLength())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The three points do not define a plane.");
            var rp = new ReferencePlane { bubbleEnd = bubbleEnd, freeEnd = freeEnd, thirdPoint = thirdPnt };
            doc.AddElement(rp);
            return rp;
        }
    }
}
