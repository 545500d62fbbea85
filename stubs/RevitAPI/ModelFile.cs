// Stand-in for Revit's .rvt/.rfa files: a project or family is read from, and written back to, a plain
// XML file, one XML element per Revit element. See stubs/models/example.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    internal static class ModelFile
    {
        /// <summary>The namespaces whose element classes the file names by their class name.</summary>
        static readonly string[] kindNamespaces = { "Autodesk.Revit.DB", "Autodesk.Revit.DB.Architecture", "Autodesk.Revit.DB.Mechanical" };
        static Type Kind(string cls) => kindNamespaces.Select(n => typeof(Element).Assembly.GetType(n + "." + cls))
            .FirstOrDefault(t => t != null && typeof(Element).IsAssignableFrom(t) && !t.IsAbstract);

        public static Document Load(string path)
        {
            var doc = new Document { PathName = path, Title = Path.GetFileNameWithoutExtension(path) };
            Restore(doc, XElement.Load(path));
            return doc;
        }

        public static void Save(Document doc, string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            ToXml(doc).Save(path);
        }

        public static XElement ToXml(Document doc)
        {
            var root = new XElement("model", new XAttribute("nextId", doc.nextId));
            if (doc.IsFamilyDocument) root.SetAttributeValue("family", "true");
            if (doc.activeViewId >= 0) root.SetAttributeValue("activeView", doc.activeViewId);
            foreach (var b in doc.bindings)
                root.Add(new XElement("binding", new XAttribute("n", b.Name), new XAttribute("t", b.Storage),
                    b.IsLength ? new XAttribute("unit", "length") : null, new XAttribute("category", b.Category)));
            foreach (var e in doc.elements.Values) root.Add(WriteElement(e));
            return root;
        }

        /// <summary>Puts the document back as the XML holds it (opening a file, or a transaction's RollBack).</summary>
        public static void Restore(Document doc, XElement root)
        {
            doc.elements.Clear();
            doc.IsFamilyDocument = (string)root.Attribute("family") == "true";
            doc.activeViewId = (int?)root.Attribute("activeView") ?? -1;
            doc.bindings = root.Elements("binding").Select(b => new Binding
            {
                Name = (string)b.Attribute("n"),
                Storage = (StorageType)Enum.Parse(typeof(StorageType), (string)b.Attribute("t")),
                IsLength = (string)b.Attribute("unit") == "length",
                Category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)b.Attribute("category"))
            }).ToList();
            foreach (var x in root.Elements("element")) ReadElement(doc, x);
            doc.nextId = Math.Max((int?)root.Attribute("nextId") ?? 1, doc.elements.Count == 0 ? 1 : doc.elements.Keys.Max() + 1);
        }

        public static Element ReadElement(Document doc, XElement x)
        {
            string cls = (string)x.Attribute("class");
            Type kind = Kind(cls);
            if (kind == null) throw new InvalidDataException("Unknown element class " + cls);
            var e = (Element)Activator.CreateInstance(kind, true);
            e.Document = doc;
            e.Id = new ElementId((int)x.Attribute("id"));
            e.LoadName((string)x.Attribute("name") ?? "");
            e.typeId = Id(x, "type");
            if (x.Attribute("category") != null) e.category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)x.Attribute("category"));
            foreach (var v in ((string)x.Attribute("hiddenIn") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) e.hiddenIn.Add(int.Parse(v));
            foreach (var p in x.Elements("p")) ReadParameter(e, p);
            e.ReadXml(x);
            doc.elements[e.Id.IntegerValue] = e;
            return e;
        }

        public static XElement WriteElement(Element e)
        {
            var x = new XElement("element", new XAttribute("id", e.Id), new XAttribute("class", e.GetType().Name));
            if (!(e is FamilyInstance)) x.SetAttributeValue("name", e.Name);
            if (e.typeId != ElementId.InvalidElementId) x.SetAttributeValue("type", e.typeId);
            if (e.category != BuiltInCategory.INVALID) x.SetAttributeValue("category", e.category);
            if (e.hiddenIn.Count > 0) x.SetAttributeValue("hiddenIn", string.Join(" ", e.hiddenIn));
            foreach (var p in e.parameters) x.Add(WriteParameter(p));
            e.WriteXml(x);
            return x;
        }

        /// <summary>A parameter: &lt;p n="name" t="String|Double|Integer|ElementId" [unit="length"]&gt;value&lt;/p&gt;; doubles in feet.</summary>
        public static Parameter ReadParameter(Element e, XElement p)
        {
            var type = (StorageType)Enum.Parse(typeof(StorageType), (string)p.Attribute("t"));
            var par = e.AddParameter((string)p.Attribute("n"), type, (string)p.Attribute("unit") == "length");
            par.IsReadOnly = (string)p.Attribute("readonly") == "true";
            string v = p.Value;
            if (p.IsEmpty && type != StorageType.String) return par;
            switch (type)
            {
                case StorageType.String: par.Load(p.IsEmpty ? null : v); break;
                case StorageType.Double: par.Load(double.Parse(v, CultureInfo.InvariantCulture)); break;
                case StorageType.Integer: par.Load(int.Parse(v, CultureInfo.InvariantCulture)); break;
                case StorageType.ElementId: par.Load(new ElementId(int.Parse(v, CultureInfo.InvariantCulture))); break;
            }
            return par;
        }

        static XElement WriteParameter(Parameter p)
        {
            var x = new XElement("p", new XAttribute("n", p.Definition.Name), new XAttribute("t", p.StorageType));
            if (p.isLength) x.SetAttributeValue("unit", "length");
            if (p.IsReadOnly) x.SetAttributeValue("readonly", "true");
            object v = p.Raw;
            if (v is double d) x.Value = F(d);
            else if (v != null) x.Value = Convert.ToString(v, CultureInfo.InvariantCulture);
            return x;
        }

        /// <summary>Geometry: &lt;box min="x y z" max="x y z"/&gt;, &lt;solid&gt;&lt;face&gt;points&lt;/face&gt;...&lt;/solid&gt;, &lt;curve&gt;points&lt;/curve&gt;.</summary>
        public static List<GeometryObject> ReadGeometry(XElement x)
        {
            var list = new List<GeometryObject>();
            foreach (var g in x.Elements())
            {
                if (g.Name == "box") list.Add(Solid.Box(Point((string)g.Attribute("min")), Point((string)g.Attribute("max"))));
                else if (g.Name == "solid")
                    list.Add(new Solid { faces = g.Elements("face").Select(f => Face.Of(Points((string)f).ToList(), Id(f, "material"))).ToList() });
                else if (g.Name == "curve") list.Add(new HermiteSpline { pts = Points((string)g).ToList() });
            }
            return list;
        }

        public static void WriteGeometry(XElement x, IEnumerable<GeometryObject> geometry)
        {
            foreach (var g in geometry)
            {
                if (g is Solid s)
                    x.Add(new XElement("solid", s.faces.Select(f => new XElement("face",
                        f.MaterialElementId != ElementId.InvalidElementId ? new XAttribute("material", f.MaterialElementId) : null, Points(f.poly)))));
                else if (g is Curve c) x.Add(new XElement("curve", Points(c.pts)));
            }
        }

        public static string F(double d) => d.ToString("R", CultureInfo.InvariantCulture);
        public static double D(XElement x, string attr) => double.Parse((string)x.Attribute(attr) ?? "0", CultureInfo.InvariantCulture);
        public static ElementId Id(XElement x, string attr) => new ElementId((int?)x.Attribute(attr) ?? -1);
        public static XYZ Point(string s) => Points(s).First();
        public static IEnumerable<XYZ> Points(string s) => s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p =>
        {
            var c = p.Split(new[] { ' ', '\n', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(c[0], c[1], c[2]);
        });
        public static string Points(IEnumerable<XYZ> pts) => string.Join("; ", pts.Select(p => F(p.X) + " " + F(p.Y) + " " + F(p.Z)));
    }
}
