using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace PridaLor.Tests
{
    public class TrackerTests
    {
        static double Ground(XYZ p) => 0.05 * p.X + 0.1 * p.Y; // the test model's terrain

        static FamilyInstance[] Trackers(Document doc) =>
            new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToArray();

        static XYZ At(FamilyInstance fi) => ((LocationPoint)fi.Location).Point;

        [Fact]
        public void SingleAxisPvModulePlacesOneTrackerOnTheTerrain()
        {
            Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new SingleAxisPvModule(), RevitRun.Model("trackers.xml"), "100 100 0\n90 100 0\n", out doc));
            FamilyInstance fi = Trackers(RevitRun.Open(doc.PathName)).Single(t => t.Id.IntegerValue != 8);
            Assert.Equal("带参数控制平单轴支架", fi.Symbol.Name);
            Assert.True(fi.Host is ReferencePlane);
            // Half a width east of the first pick, 5 ft above the ground below it.
            Assert.Equal(100 + 6.5617 / 2, At(fi).X, 1);
            Assert.Equal(Ground(At(fi)) + 5, At(fi).Z, 3);
            Assert.Equal(-0.7 / 304.8, fi.LookupParameter("偏移").AsDouble(), 6);
        }

        static Result CopyHor(string count, bool sure, out Document doc)
        {
            RevitRun.WhenShown<CopyArrayParameterInput>(f =>
            {
                f.textBox_CopyCount.Text = count;
                f.textBox_UserDistance.Text = "600";
                ((Button)f.Controls.Find(sure ? "button_MakeSure" : "button_Cancel", true)[0]).PerformClick();
            });
            Result r = RevitRun.Execute(new SelectOneOrMoreSingleAxisPvModuleToCopyHor(), RevitRun.Model("trackers.xml"), "8\n", out doc);
            doc = RevitRun.Open(doc.PathName);
            return r;
        }

        [Fact]
        public void CopyHorPlacesCopiesEastOnTheGroundNumberedOn()
        {
            Document doc;
            Assert.Equal(Result.Succeeded, CopyHor("3", true, out doc));
            FamilyInstance[] all = Trackers(doc).OrderBy(t => At(t).X).ToArray();
            Assert.Equal(4, all.Length);
            // Each copy about one width (its box in X) and the 600 mm gap east of the one before, moved along X by their Z
            // difference, 3 ft above the ground below it: the template sits 5 ft above it, so the first copy comes nearer.
            for (int i = 1; i < 4; i++)
            {
                Assert.InRange(At(all[i]).X - At(all[i - 1]).X, (i == 1 ? 5 : 6) + 600 / 304.8, (i == 1 ? 6 : 7.5) + 600 / 304.8);
                Assert.Equal(Ground(At(all[i])) + 3, At(all[i]).Z, 3);
            }
            Assert.Equal(new[] { "A09", "A10", "A11", "A12" }, all.Select(t => t.LookupParameter("注释").AsString()));
            Assert.Equal("36", File.ReadAllText("D:/PvModuleSettingRecoder.txt").Split('&')[2]); // the angle is kept
        }

        [Fact]
        public void CopyHorAddsNothingWhenTheDialogIsCancelled()
        {
            Document doc;
            Assert.Equal(Result.Succeeded, CopyHor("3", false, out doc));
            Assert.Single(Trackers(doc));
        }

        /// <summary>Shows the dialog and lets act work in it as a user would, then closes it: what act noted, or the exception it met.</summary>
        static string[] InDialog(Action<CopyArrayParameterInput, List<string>> act)
        {
            var noted = new List<string>();
            RevitRun.WhenShown<CopyArrayParameterInput>(f =>
            {
                try { act(f, noted); }
                catch (Exception e) { noted.Add(e.GetType().Name); }
                f.Close();
            });
            new CopyArrayParameterInput().ShowDialog();
            return noted.ToArray();
        }

        /// <summary>Types the characters at the end of the box as the keyboard sends them, noting its text after each.</summary>
        static void Type(TextBox box, List<string> noted, string chars)
        {
            box.Focus();
            box.SelectionStart = box.Text.Length;
            foreach (char c in chars)
            {
                Message m = Message.Create(box.Handle, 0x102, (IntPtr)c, IntPtr.Zero); // WM_CHAR
                box.WindowTarget.OnMessage(ref m);
                noted.Add(box.Text);
            }
        }

        [Fact]
        public void CopyCountBoxErasesOnBackspaceBlocksAPeriodAndResetsOnDelete()
        {
            Assert.Equal(new[] { "", "2", "2", "0" }, InDialog((f, noted) => Type(f.textBox_CopyCount, noted, "\b2.\x7f")));
        }

        [Fact]
        public void CustomDistanceBoxErasesTakesDigitsOnlyAndBearsPastedText()
        {
            Assert.Equal(new[] { "60", "6", "", "0", "8", "80", "80", "80a", "80a1" }, InDialog((f, noted) =>
            {
                Type(f.textBox_UserDistance, noted, "\b\b\ba80."); // a letter into the emptied box is blocked, a digit replaces the "0"
                f.textBox_UserDistance.Paste("a");
                noted.Add(f.textBox_UserDistance.Text);
                Type(f.textBox_UserDistance, noted, "1");
            }));
        }

        [Fact]
        public void CopyArrayDialogStaysOpenOnConfirmWithEmptyOrNonNumericText()
        {
            Assert.Equal(new[] { "True", "True", "True" }, InDialog((f, noted) =>
            {
                foreach (string[] bad in new[] { new[] { "textBox_CopyCount", "" }, new[] { "textBox_UserDistance", "6a" }, new[] { "TextBox_Angle", "abc" } })
                {
                    Control box = f.Controls.Find(bad[0], true)[0];
                    string old = box.Text;
                    box.Text = bad[1];
                    ((Button)f.Controls.Find("button_MakeSure", true)[0]).PerformClick();
                    noted.Add(f.Visible.ToString());
                    box.Text = old;
                }
            }));
        }

        /// <summary>A fresh trackers.xml, changed by edit.</summary>
        static string EditedModel(System.Action<System.Xml.Linq.XElement> edit) => RevitRun.Model("trackers.xml", edit);

        static System.Xml.Linq.XElement Element(System.Xml.Linq.XElement model, string id) =>
            model.Elements("element").Single(e => (string)e.Attribute("id") == id);

        static Result CopyHorOn(string path, string count, string gap, out Document doc)
        {
            RevitRun.WhenShown<CopyArrayParameterInput>(f =>
            {
                f.textBox_CopyCount.Text = count;
                f.textBox_UserDistance.Text = gap;
                ((Button)f.Controls.Find("button_MakeSure", true)[0]).PerformClick();
            });
            Result r = RevitRun.Execute(new SelectOneOrMoreSingleAxisPvModuleToCopyHor(), path, "8\n", out doc);
            doc = RevitRun.Open(doc.PathName);
            return r;
        }

        [Fact]
        public void TrackerCommandsStopWithoutA3DViewOrATerrain()
        {
            Document doc;
            // A floor plan active: both stop before any pick (an empty answer would cancel the pick).
            string plan = EditedModel(m =>
            {
                m.Add(System.Xml.Linq.XElement.Parse("<element id=\"2\" class=\"ViewPlan\" name=\"标高 1\" viewType=\"FloorPlan\" level=\"1\" />"));
                m.SetAttributeValue("activeView", "2");
            });
            Assert.Equal(Result.Failed, RevitRun.Execute(new SingleAxisPvModule(), plan, "100 100 0\n90 100 0\n", out doc));
            Assert.Equal(Result.Failed, RevitRun.Execute(new SelectOneOrMoreSingleAxisPvModuleToCopyHor(), plan, "", out doc));
            // No topography named 地形.
            string noTerrain = EditedModel(m => Element(m, "4").Element("p").Value = "场地");
            Assert.Equal(Result.Failed, RevitRun.Execute(new SingleAxisPvModule(), noTerrain, "100 100 0\n90 100 0\n", out doc));
            Assert.Equal(Result.Failed, CopyHorOn(noTerrain, "1", "600", out doc));
        }

        [Fact]
        public void CopyHorStopsWhenACopyFallsBeyondTheTerrain()
        {
            Document doc;
            // The terrain ends at x = 117: the first copy fits, the second lies beyond it.
            string path = EditedModel(m =>
            {
                var tris = Element(m, "4").Elements("tri").ToArray();
                tris[0].Value = "0 0 0; 117 0 5.85; 117 300 35.85";
                tris[1].Value = "0 0 0; 117 300 35.85; 0 300 30";
            });
            Assert.Equal(Result.Failed, CopyHorOn(path, "3", "600", out doc));
        }

        [Fact]
        public void CopyHorCopiesWithNoGapAndAnUnnumberedLabel()
        {
            Document doc;
            string path = EditedModel(m => Element(m, "8").Elements("p").Single(p => (string)p.Attribute("n") == "注释").Value = "支架");
            Assert.Equal(Result.Succeeded, CopyHorOn(path, "2", "00", out doc));
            FamilyInstance[] all = Trackers(doc).OrderBy(t => At(t).X).ToArray();
            Assert.Equal(3, all.Length);
            for (int i = 1; i < 3; i++) // about one box width east of the one before, less their Z difference
                Assert.InRange(At(all[i]).X - At(all[i - 1]).X, 5, 7.5);
            // A label that does not end in two digits is copied as it is.
            Assert.All(all, t => Assert.Equal("支架", t.LookupParameter("注释").AsString()));
        }
    }
}
