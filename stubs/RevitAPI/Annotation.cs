// Stand-in for Revit's API (Autodesk.Revit.DB): text notes, placed in a view at a point, and their types.
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A text type; its size, colour and font are its parameters (文字大小, 颜色, ...).</summary>
    public class TextNoteType : ElementType
    {
        public TextNoteType() { category = BuiltInCategory.OST_TextNotes; }
    }

    public class TextNote : Element
    {
        internal ElementId viewId = ElementId.InvalidElementId;
        internal XYZ coord = XYZ.Zero;
        internal string text = "";

        public TextNote() { category = BuiltInCategory.OST_TextNotes; }
        public TextNoteType TextNoteType => Document.GetElement(typeId) as TextNoteType;

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            if (!(document.GetElement(viewId) is View) || document.GetElement(viewId) is View3D)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view can't hold text notes.");
            if (!(document.GetElement(typeId) is TextNoteType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a text note type.");
            if (string.IsNullOrEmpty(text)) throw new Autodesk.Revit.Exceptions.ArgumentException("The text is empty.");
            var note = new TextNote { viewId = viewId, coord = position, text = text, typeId = typeId };
            document.AddElement(note);
            return note;
        }

        internal override void ReadXml(XElement x)
        {
            viewId = ModelFile.Id(x, "view");
            coord = ModelFile.Point((string)x.Attribute("point"));
            text = (string)x.Attribute("text");
        }
        internal override void WriteXml(XElement x)
        {
            x.SetAttributeValue("view", viewId);
            x.SetAttributeValue("point", ModelFile.Points(new[] { coord }));
            x.SetAttributeValue("text", text);
        }
    }
}
