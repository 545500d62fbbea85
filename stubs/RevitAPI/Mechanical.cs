// Stand-in for Revit's API (Autodesk.Revit.DB.Mechanical and MEPSystemType): flex ducts (the cables) laid
// through points, their types and duct system types.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class MEPSystemType : ElementType { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class FlexDuctType : ElementType { }
    public class MechanicalSystemType : MEPSystemType { }

    /// <summary>A flex duct through its points; its length (长度) is measured along them, its diameter is 直径.</summary>
    public class FlexDuct : Element
    {
        internal List<XYZ> points = new List<XYZ>();
        internal FlexDuct() { category = BuiltInCategory.OST_FlexDuctCurves; }

        public static FlexDuct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId,
            XYZ startTangent, XYZ endTangent, IList<XYZ> points)
        {
            if (!(document.GetElement(systemTypeId) is MechanicalSystemType) || !(document.GetElement(ductTypeId) is FlexDuctType) || points.Count < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The system type, the duct type or the points are not valid.");
            var d = new FlexDuct { typeId = ductTypeId, points = points.ToList() };
            document.AddElement(d);
            d.AddParameter("直径", StorageType.Double, true);
            var length = d.AddParameter("长度", StorageType.Double, true);
            length.Load(new HermiteSpline { pts = d.points }.Length);
            length.IsReadOnly = true;
            return d;
        }

        internal override GeometryElement OwnGeometry() => new GeometryElement { items = { new HermiteSpline { pts = points } } };
        internal override void ReadXml(XElement x) { points = ((Curve)ModelFile.ReadGeometry(x).Single()).pts; }
        internal override void WriteXml(XElement x) { ModelFile.WriteGeometry(x, new[] { new HermiteSpline { pts = points } }); }
    }
}
