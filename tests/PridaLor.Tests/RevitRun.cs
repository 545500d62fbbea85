using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PridaLor.Tests
{
    /// <summary>Runs a command as the host does: on a copy of a test model, with console picks.</summary>
    static class RevitRun
    {
        /// <summary>A fresh copy of models/name in the working folder (the drives C: and D: lie under it).</summary>
        public static string Model(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "PridaLorTests", Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "models", name), path);
            return path;
        }

        /// <summary>A fresh copy of models/name, changed by edit.</summary>
        public static string Model(string name, Action<XElement> edit)
        {
            string path = Model(name);
            XElement model = XElement.Load(path);
            edit(model);
            model.Save(path);
            return path;
        }

        public static Document Open(string path) => new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);

        /// <summary>Opens the model, runs the command with the picks given as console lines, saves on success.</summary>
        public static Result Execute(IExternalCommand command, string modelPath, string picks, out Document doc)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Console.SetIn(new StringReader(picks ?? ""));
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            doc = uiapp.Application.OpenDocumentFile(modelPath);
            uiapp.ActiveUIDocument = new UIDocument(doc);
            string message = "";
            Result result = command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
            if (result == Result.Succeeded) doc.Save();
            return result;
        }

        /// <summary>Answers the first form of type T that opens on this thread, as a user would.</summary>
        public static void WhenShown<T>(Action<T> answer) where T : Form
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }
    }
}
