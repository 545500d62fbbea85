// Stand-in for Revit's UI API (Autodesk.Revit.UI, RevitAPIUI.dll): the command and application
// interfaces, the active document, console picks, TaskDialog and the ribbon.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application; ExternalEvent.host = this; }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new Selection.Selection(document); }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView
        {
            get => Document.ActiveView;
            // This stub only records the view's id in the document, while Revit's setter also
            // switches the view shown in the window.
            set => Document.activeViewId = value.Id.IntegerValue;
        }
    }

    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            // This stub writes the message to the console and returns Close at once, while Revit
            // shows a modal dialog and returns only when the user closes it.
            Console.WriteLine("[" + title + "] " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }

    // The ribbon: what OnStartup builds is kept so that the host can show it.
    public class UIControlledApplication
    {
        internal readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
        public IReadOnlyDictionary<string, List<RibbonPanel>> Tabs => tabs;
        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName)) throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " already exists.");
            tabs[tabName] = new List<RibbonPanel>();
        }
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!tabs.ContainsKey(tabName)) throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " does not exist.");
            var p = new RibbonPanel(panelName);
            tabs[tabName].Add(p);
            return p;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; }
        public string Text { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName; ClassName = className;
        }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class SplitButtonData : RibbonItemData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        public string Name { get; internal set; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; internal set; }
        public string ClassName { get; internal set; }
        internal static PushButton From(PushButtonData d) => new PushButton { Name = d.Name, ItemText = d.Text, AssemblyName = d.AssemblyName, ClassName = d.ClassName };
    }

    public class SplitButton : RibbonItem
    {
        readonly List<PushButton> buttons = new List<PushButton>();
        public IList<PushButton> GetItems() => buttons.ToList();
        public PushButton AddPushButton(PushButtonData data)
        {
            var b = PushButton.From(data);
            buttons.Add(b);
            return b;
        }
    }

    public class RibbonPanel
    {
        readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public IList<RibbonItem> GetItems() => items.ToList();
        public RibbonItem AddItem(RibbonItemData data)
        {
            if (items.Any(i => i.Name == data.Name)) throw new Autodesk.Revit.Exceptions.ArgumentException("An item named " + data.Name + " is already in the panel.");
            RibbonItem item = data is PushButtonData p ? PushButton.From(p) : (RibbonItem)new SplitButton { Name = data.Name, ItemText = data.Text };
            items.Add(item);
            return item;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    [Flags]
    public enum ObjectSnapTypes { None = 0, Endpoints = 1, Midpoints = 2, Nearest = 4, WorkPlaneGrid = 8, Intersections = 16, Centers = 32, Perpendicular = 64, Tangents = 128, Quadrants = 256, Points = 512 }

    /// <summary>Picks: Revit asks the user to click; the stand-in asks on the console. An empty answer cancels.</summary>
    public class Selection
    {
        readonly Document doc;
        internal Selection(Document doc) { this.doc = doc; }

        static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            string line = Console.ReadLine();
            if (string.IsNullOrWhiteSpace(line)) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return line.Trim();
        }

        static double[] Numbers(string line) =>
            line.Split(new[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        Reference PickOne(ObjectType type, string prompt)
        {
            if (type == ObjectType.PointOnElement)
            {
                double[] v = Numbers(Ask((prompt ?? "Pick a point on an element") + " (element id and point x y z in feet):"));
                var id = new ElementId((int)v[0]);
                if (doc.GetElement(id) == null) throw new Autodesk.Revit.Exceptions.ArgumentException("No element " + id + ".");
                return new Reference(id, new XYZ(v[1], v[2], v[3]));
            }
            var eid = new ElementId(int.Parse(Ask((prompt ?? "Pick an element") + " (element id):"), CultureInfo.InvariantCulture));
            if (doc.GetElement(eid) == null) throw new Autodesk.Revit.Exceptions.ArgumentException("No element " + eid + ".");
            return new Reference(eid);
        }

        public Reference PickObject(ObjectType objectType) => PickOne(objectType, null);
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickOne(objectType, statusPrompt);

        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null);
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            var ids = Numbers(Ask((statusPrompt ?? "Pick elements") + " (element ids on one line):")).Select(v => new ElementId((int)v)).ToList();
            foreach (var id in ids) if (doc.GetElement(id) == null) throw new Autodesk.Revit.Exceptions.ArgumentException("No element " + id + ".");
            return ids.Select(id => new Reference(id)).ToList();
        }

        public XYZ PickPoint() => PickPoint(ObjectSnapTypes.None, null);
        public XYZ PickPoint(string statusPrompt) => PickPoint(ObjectSnapTypes.None, statusPrompt);
        public XYZ PickPoint(ObjectSnapTypes snapSettings) => PickPoint(snapSettings, null);
        /// <summary>
        /// The snap settings are ignored in this stub, while in Revit they choose which snaps the
        /// user's click may use.
        /// </summary>
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            double[] v = Numbers(Ask((statusPrompt ?? "Pick a point") + " (x y z in feet):"));
            return new XYZ(v[0], v[1], v[2]);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>Opens a project or family file (the stand-in's XML model format).</summary>
        public Autodesk.Revit.DB.Document OpenDocumentFile(string fileName)
        {
            var doc = Autodesk.Revit.DB.ModelFile.Load(fileName);
            doc.Application = this;
            return doc;
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException { public ApplicationException(string m) : base(m) { } }
    public class OperationCanceledException : ApplicationException { public OperationCanceledException(string m) : base(m) { } }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException(string m) : base(m) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException(string m) : base(m) { } }
    public class ArgumentException : ApplicationException { public ArgumentException(string m) : base(m) { } }
    public class ArgumentNullException : ArgumentException { public ArgumentNullException(string m) : base(m) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string m) : base(m) { } }
    public class FileAccessException : ApplicationException { public FileAccessException(string m) : base(m) { } }
}
