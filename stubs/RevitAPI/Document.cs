// Stand-in for Revit's API (Autodesk.Revit.DB): a document holding elements by id, its transactions,
// element collectors and unit conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A project parameter bound to a category: new elements of that category get it.</summary>
    internal class Binding
    {
        public string Name;
        public StorageType Storage;
        public bool IsLength;
        public BuiltInCategory Category;
    }

    public partial class Document
    {
        internal SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal List<Binding> bindings = new List<Binding>();
        internal int nextId = 1;
        internal int activeViewId = -1;
        internal Transaction openTransaction;

        internal Document() { Create = new Creation.Document(this); }

        public string Title { get; internal set; } = "";
        public string PathName { get; internal set; } = "";
        public bool IsFamilyDocument { get; internal set; }
        public View ActiveView => GetElement(new ElementId(activeViewId)) as View;
        public Creation.Document Create { get; }
        public ApplicationServices.Application Application { get; internal set; } = new ApplicationServices.Application();

        public Element GetElement(ElementId id)
        {
            if (id == null) return null;
            Element e;
            return elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            CheckModifiable();
            var deleted = new List<ElementId>();
            // Only the listed ids are removed. Revit also deletes dependent elements and returns
            // their ids.
            foreach (var id in ids.ToList())
            {
                if (!elements.ContainsKey(id.IntegerValue))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + id + " does not exist in the document.");
                elements.Remove(id.IntegerValue);
                deleted.Add(id);
            }
            return deleted;
        }

        internal void CheckModifiable()
        {
            if (openTransaction == null)
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        /// <summary>Gives a new element its id and the project parameters bound to its category.</summary>
        internal Element AddElement(Element e)
        {
            CheckModifiable();
            e.Document = this;
            e.Id = new ElementId(nextId++);
            foreach (var b in bindings.Where(b => b.Category == e.category)) e.AddParameter(b.Name, b.Storage, b.IsLength);
            elements[e.Id.IntegerValue] = e;
            return e;
        }

        /// <summary>A copy of an element under a new id (its data goes through the model file format).</summary>
        internal Element CopyElement(Element e)
        {
            CheckModifiable();
            XElement x = ModelFile.WriteElement(e);
            x.SetAttributeValue("id", nextId++);
            return ModelFile.ReadElement(this, x);
        }

        public void Save() => ModelFile.Save(this, PathName);
        public bool SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && (options == null || !options.OverwriteExistingFile))
                throw new Autodesk.Revit.Exceptions.FileAccessException("The file already exists.");
            ModelFile.Save(this, filepath);
            PathName = filepath;
            Title = Path.GetFileNameWithoutExtension(filepath);
            return true;
        }
        public void SaveAs(string filepath) => SaveAs(filepath, new SaveAsOptions());
        public bool Close(bool saveModified = true)
        {
            if (saveModified && !string.IsNullOrEmpty(PathName) && File.Exists(PathName)) Save();
            return true;
        }
        public bool Close() => Close(true);
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    /// <summary>A transaction: RollBack (or Dispose without Commit) undoes everything done since Start.</summary>
    public class Transaction : IDisposable
    {
        readonly Document doc;
        XElement snapshot;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public Transaction(Document document) : this(document, "") { }
        public Transaction(Document document, string name) { doc = document; Name = name; }
        public string Name { get; set; }
        public TransactionStatus GetStatus() => status;
        public TransactionStatus Start()
        {
            if (doc.openTransaction != null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet.");
            snapshot = ModelFile.ToXml(doc);
            doc.openTransaction = this;
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Start(string name) { Name = name; return Start(); }
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started yet.");
            doc.openTransaction = null;
            return status = TransactionStatus.Committed;
        }
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started yet.");
            ModelFile.Restore(doc, snapshot);
            doc.openTransaction = null;
            return status = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element e);
    }

    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        public override bool PassesFilter(Element e) => type.IsInstanceOfType(e);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> items;
        public FilteredElementCollector(Document document) { items = document.elements.Values.ToList(); }
        /// <summary>The elements of a view: those not hidden in it.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            // Revit keeps only the elements the view shows. This stub keeps every element that is
            // not a type or a view and is not hidden in it.
            items = document.elements.Values.Where(e => !e.hiddenIn.Contains(viewId.IntegerValue) && !(e is ElementType) && !(e is View)).ToList();
        }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector WherePasses(ElementFilter filter) { items = items.Where(filter.PassesFilter).ToList(); return this; }
        public ICollection<ElementId> ToElementIds() => items.Select(e => e.Id).ToList();
        /// <summary>
        /// Revit throws when a collector with no filter applied is iterated. This stub yields every
        /// element.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_METERS = 0, DUT_CENTIMETERS = 1, DUT_MILLIMETERS = 2, DUT_DECIMAL_FEET = 3, DUT_DECIMAL_INCHES = 6,
        DUT_SQUARE_FEET = 12, DUT_SQUARE_METERS = 14, DUT_SQUARE_MILLIMETERS = 16, DUT_DECIMAL_DEGREES = 25, DUT_RADIANS = 41
    }

    public static class UnitUtils
    {
        /// <summary>How many of Revit's internal units (feet, square feet, radians) one unit is.</summary>
        static double Internal(DisplayUnitType u)
        {
            switch (u)
            {
                case DisplayUnitType.DUT_METERS: return 1 / 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 1 / 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 1 / 304.8;
                case DisplayUnitType.DUT_DECIMAL_FEET: return 1;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 1 / 12.0;
                case DisplayUnitType.DUT_SQUARE_FEET: return 1;
                case DisplayUnitType.DUT_SQUARE_METERS: return 1 / (0.3048 * 0.3048);
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS: return 1 / (304.8 * 304.8);
                case DisplayUnitType.DUT_DECIMAL_DEGREES: return Math.PI / 180;
                case DisplayUnitType.DUT_RADIANS: return 1;
                default: throw new Autodesk.Revit.Exceptions.ArgumentException("Invalid display unit type.");
            }
        }
        public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit)
        {
            bool area(DisplayUnitType u) => u == DisplayUnitType.DUT_SQUARE_FEET || u == DisplayUnitType.DUT_SQUARE_METERS || u == DisplayUnitType.DUT_SQUARE_MILLIMETERS;
            // Only area units against non-area units are refused here. Revit also refuses other
            // mismatched kinds, such as millimetres to degrees, which this stub converts by their
            // factors.
            if (area(currentDisplayUnit) != area(desiredDisplayUnit)) throw new Autodesk.Revit.Exceptions.ArgumentException("The units are of different kinds.");
            return value * Internal(currentDisplayUnit) / Internal(desiredDisplayUnit);
        }
    }
}
