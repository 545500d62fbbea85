// The start: a short host example that plays Revit's part and no more. It reads the add-in manifest,
// creates the application and calls OnStartup, opens the model, runs the named command's Execute on
// the active document, saves the model back to its file and calls OnShutdown.
// Usage: mono RevitHost.exe <manifest .addin> <model .xml> [<full class name of a command>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

static class Program
{
    static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        if (args.Length < 2)
        {
            Console.WriteLine("usage: RevitHost.exe <manifest .addin> <model .xml> [<full class name of a command>]");
            return 2;
        }
        string manifestDir = Path.GetDirectoryName(Path.GetFullPath(args[0]));
        var addins = XElement.Load(args[0]).Elements("AddIn").Select(a => new
        {
            Type = (string)a.Attribute("Type"),
            Assembly = Assembly.LoadFrom(Path.Combine(manifestDir, (string)a.Element("Assembly"))),
            ClassName = (string)a.Element("FullClassName")
        }).ToList();

        var controlled = new UIControlledApplication();
        var applications = new List<IExternalApplication>();
        foreach (var a in addins.Where(a => a.Type == "Application"))
        {
            try
            {
                var app = (IExternalApplication)Activator.CreateInstance(a.Assembly.GetType(a.ClassName, true), true);
                applications.Add(app);
                app.OnStartup(controlled);
                foreach (var tab in controlled.Tabs)
                    foreach (var panel in tab.Value)
                        Console.WriteLine("ribbon: " + tab.Key + " / " + panel.Name + ": " + string.Join(", ", panel.GetItems().Select(i => i.ItemText)));
            }
            catch (Exception ex)
            {
                Console.WriteLine("application " + a.ClassName + ": the ribbon could not be built here (" + (ex.InnerException ?? ex).GetType().Name + ": " + (ex.InnerException ?? ex).Message + ")");
            }
        }

        var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
        Document doc = uiapp.Application.OpenDocumentFile(args[1]);
        uiapp.ActiveUIDocument = new UIDocument(doc);
        Console.WriteLine("model: " + doc.Title + ", active view: " + doc.ActiveView?.Name);

        int code = 0;
        if (args.Length > 2)
        {
            Type type = addins.Select(a => a.Assembly.GetType(args[2])).FirstOrDefault(t => t != null);
            if (type == null || !typeof(IExternalCommand).IsAssignableFrom(type))
            {
                Console.WriteLine("no command " + args[2] + " in the add-in");
                return 2;
            }
            var command = (IExternalCommand)Activator.CreateInstance(type, true);
            string message = "";
            Result result;
            try
            {
                result = command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                result = Result.Cancelled;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                result = Result.Failed;
            }
            Console.WriteLine("Result: " + result + (string.IsNullOrEmpty(message) ? "" : ", message: " + message));
            code = result == Result.Succeeded ? 0 : 1;
        }
        // Revit undoes what a command did when it fails or is cancelled; what a command did that succeeded is saved.
        if (code == 0) doc.Save();
        foreach (var app in applications) app.OnShutdown(controlled);
        return code;
    }
}
