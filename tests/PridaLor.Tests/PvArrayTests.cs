/*
 * Tests two commands on copies of site.xml and pvarray.xml, run through RevitRun. SinglePvModule
 * builds a tilted array DirectShape from the settings form, and SelectOneOrMoreSolarToMoveVer
 * redraws a picked array shifted along Y and deletes the old one. Corners lifts each corner above
 * the planar Ground by the mounting height, and AssertCorners matches those points against the
 * first face of each solid in both directions. Timers answer the forms: Run closes every visible
 * form its callback does not take, while RevitRun.WhenShown answers only the first form of one
 * type.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace PridaLor.Tests
{
    /// <summary>SinglePvModule draws a fixed-tilt array on the terrain; SelectOneOrMoreSolarToMoveVer moves arrays along Y.</summary>
    public class PvArrayTests
    {
        /// <summary>
        /// 1.65 / 0.3048 ≈ 5.413 ft; each array's low edge stands this far above the ground at its
        /// own plan point.
        /// </summary>
        const double Mount = 1.65 / 0.3048; // the 1.65 m mounting height, in ft

        /// <summary>
        /// At the pick (50, 40) this gives 2.5 + 4 = 6.5 ft, so the first corner lies at z ≈ 6.5 +
        /// 5.413 = 11.913.
        /// </summary>
        static double Ground(double x, double y) => 0.05 * x + 0.1 * y; // the 地形 of both models

        /// <summary>The four corners an array of width w and height h (ft) tilted by deg degrees gets at (x, y).</summary>
        static XYZ[] Corners(double x, double y, double w, double h, double deg)
        {
            // The tilt splits h into a plan depth h·cos a and a rise h·sin a; with h = 5 ft at
            // 30°, the far edge lies 4.330 ft further along Y and 2.5 ft above Mount, on top of
            // its own ground.
            double a = deg * Math.PI / 180, y2 = y + h * Math.Cos(a), rise = Mount + h * Math.Sin(a);
            return new[] { new XYZ(x, y, Ground(x, y) + Mount), new XYZ(x, y2, Ground(x, y2) + rise),
                new XYZ(x + w, y2, Ground(x + w, y2) + rise), new XYZ(x + w, y, Ground(x + w, y) + Mount) };
        }

        /// <summary>
        /// The check runs both ways: every expected corner must appear among the vertices, and
        /// every vertex must be within 1e-6 ft of some corner. Corner order does not matter.
        /// </summary>
        static void AssertCorners(XYZ[] expected, DirectShape ds)
        {
            // Cast<Solid> throws on any geometry object that is not a Solid, so such an object
            // fails the test.
            var solids = ds.get_Geometry(new Options()).Cast<Solid>().ToList();
            Assert.Equal(2, solids.Count);
            var points = solids.SelectMany(s => ((Face)s.Faces.get_Item(0)).Triangulate().Vertices).ToList();
            foreach (var p in expected) Assert.Contains(points, q => q.DistanceTo(p) < 1e-6);
            Assert.All(points, q => Assert.Contains(expected, p => q.DistanceTo(p) < 1e-6));
        }

        /// <summary>
        /// The button is looked up by control name among the form's top-level controls; an unknown
        /// name yields null and PerformClick throws.
        /// </summary>
        static void Click(Form f, string button) => ((Button)f.Controls[button]).PerformClick();

        /// <summary>A copy of the model, made to show a floor plan, to name no topography 地形, or to lack the 安装 binding.</summary>
        static string Model(string name, string edit) => RevitRun.Model(name, m =>
        {
            // "plan" adds floor plan view 20 and makes it the active view; "noTopo" renames every
            // 名称 value to 草地; "noKey" drops the binding element.
            if (edit == "plan") { m.Add(XElement.Parse("<element id=\"20\" class=\"ViewPlan\" name=\"p\" viewType=\"FloorPlan\" level=\"1\" />")); m.SetAttributeValue("activeView", 20); }
            if (edit == "noTopo") foreach (var p in m.Descendants("p").Where(p => (string)p.Attribute("n") == "名称")) p.Value = "草地";
            if (edit == "noKey") m.Element("binding").Remove();
        });

        /// <summary>Runs the command, answering each form that opens (a message box is closed unless answer takes it).</summary>
        static Result Run(IExternalCommand command, string path, string picks, Func<Form, bool> answer, out Document doc)
        {
            // With these usings this is the WinForms timer, so it ticks only while a message loop
            // runs, for example a modal form the command shows. The using disposes it once Execute
            // returns.
            using (var timer = new Timer { Interval = 100 })
            {
                // ToList snapshots the open forms because closing one changes
                // Application.OpenForms during the loop.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList()) if (!answer(f)) f.Close(); };
                timer.Start();
                return RevitRun.Execute(command, path, picks, out doc);
            }
        }

        /// <summary>
        /// Each row gives the model edit, whether the settings window is confirmed, the picked
        /// point, and the expected result.
        /// </summary>
        [Theory]
        [InlineData("plan", false, "50 40 0", Result.Failed)]
        [InlineData("noTopo", false, "50 40 0", Result.Failed)]
        [InlineData("", false, "50 40 0", Result.Cancelled)]       // the settings dialog closed
        [InlineData("", true, "290 40 0", Result.Succeeded)]        // the array's right edge is off the terrain: reported
        [InlineData("noKey", true, "50 40 0", Result.Succeeded)]    // no 安装 parameter: reported and rolled back
        public void SinglePvModuleDrawsNothingWhenItCannotDrawTheArray(string edit, bool confirm, string pick, Result expected)
        {
            Document doc;
            // When confirm is set, only the settings window is answered, by confirming it; every
            // other form, including report boxes, is closed.
            Assert.Equal(expected, Run(new SinglePvModule(), Model("site.xml", edit), pick + "\n",
                f => { if (!confirm || !(f is SydeTiaBanSettingWindow)) return false; Click(f, "button_MakeSure"); return true; }, out doc));
            // doc is the in-memory document from Execute, not a reopened file, so rolled-back work
            // also counts as nothing drawn.
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)));
        }

        [Theory]
        [InlineData("plan", "3000")]
        [InlineData("noTopo", "3000")]
        [InlineData("", "1000000")]    // moved off the terrain
        public void MoveFailsAndKeepsTheArrayWhenItCannotRedrawIt(string edit, string mm)
        {
            Document doc;
            // The move form gets the distance in mm and is confirmed; returning false closes any
            // other form.
            Assert.Equal(Result.Failed, Run(new SelectOneOrMoreSolarToMoveVer(), Model("pvarray.xml", edit), "6\n",
                f => { var m = f as MoveParameterInput; if (m != null) { m.textBox_NeedToMove.Text = mm; Click(f, "button_MakeSure"); } return m != null; }, out doc));
            // Assert.Single also returns the element, so this checks that the original DirectShape
            // 6 is still the only one.
            Assert.Equal(6, Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape))).Id.IntegerValue);
        }

        [Fact]
        public void SinglePvModuleDrawsTheArrayOnTheTerrainBelowThePickedPoint()
        {
            string path = RevitRun.Model("site.xml");
            RevitRun.WhenShown<SydeTiaBanSettingWindow>(f =>
            {
                // These settings give 10 panels per row, 4 rows, style 1000_2000 and a 30° tilt.
                f.comboBox_PvStyle.Text = "1000_2000";
                f.TextBox_RowCount.Text = "4";
                f.TextBox_SydeTiaBanCount.Text = "10";
                f.TextBox_Angle.Text = "30";
                Click(f, "button_MakeSure");
            });
            Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new SinglePvModule(), path, "50 40 0\n", out doc));

            // The saved file is reopened because Execute saves only on Succeeded, so this checks
            // what was written.
            doc = RevitRun.Open(path);
            var ds = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Cast<DirectShape>());
            // 10 panels of 1000 mm and 4 rows of 2000 mm, with 25 mm between neighbours.
            double w = 10225 / 304.8, h = 8075 / 304.8;
            // w = 10·1000 + 9·25 = 10225 mm and h = 4·2000 + 3·25 = 8075 mm, in feet, joined by
            // "_" in default double formatting.
            Assert.Equal(w + "_" + h, ds.LookupParameter("安装").AsString());
            Assert.Equal("光伏方阵_test", ds.Name);
            Assert.Equal(new ElementId(BuiltInCategory.OST_ElectricalEquipment), ds.Category.Id);
            var material = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Material)).Cast<Material>());
            Assert.Equal("ShadowMat11", material.Name);
            Assert.Equal(255, material.Color.Blue);
            Assert.All(ds.get_Geometry(new Options()).Cast<Solid>(), s => Assert.Equal(material.Id, s.Faces.get_Item(0).MaterialElementId));
            AssertCorners(Corners(50, 40, w, h, 30), ds);
        }

        [Theory]
        [InlineData("3000")]
        [InlineData("-3000")]
        public void MoveRedrawsThePickedArrayAlongYOnTheTerrainAndDeletesIt(string mm)
        {
            string path = RevitRun.Model("pvarray.xml");
            RevitRun.WhenShown<MoveParameterInput>(f =>
            {
                // The label shows that this form is set up for a move along Y.
                Assert.Equal("纵向向移动距离", f.Lable_MoveDir.Text);
                f.textBox_NeedToMove.Text = mm;
                f.textBox_Angle.Text = "30";
                Click(f, "button_MakeSure");
            });
            Document doc;
            // The topography 5 is picked too: only DirectShapes are moved.
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new SelectOneOrMoreSolarToMoveVer(), path, "6 5\n", out doc));

            doc = RevitRun.Open(path);
            // The old array 6 is gone, while topography 5 is kept.
            Assert.Null(doc.GetElement(new ElementId(6)));
            Assert.NotNull(doc.GetElement(new ElementId(5)));
            var ds = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Cast<DirectShape>());
            // The new array keeps the old array's size of 10 by 5 ft.
            Assert.Equal("10_5", ds.LookupParameter("安装").AsString());
            // The existing ShadowMat11 is reused.
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Material)));
            // Material 7 is the ShadowMat11 already in pvarray.xml.
            Assert.Equal(new ElementId(7), ds.get_Geometry(new Options()).Cast<Solid>().First().Faces.get_Item(0).MaterialElementId);
            // 3000 mm / 304.8 ≈ 9.843 ft, so the array is redrawn at Y ≈ 59.843 or 40.157, with
            // the tilt from the form's 30°.
            AssertCorners(Corners(50, 50 + double.Parse(mm) / 304.8, 10, 5, 30), ds);
        }

        [Fact]
        public void MoveCancelledLeavesTheArray()
        {
            string path = RevitRun.Model("pvarray.xml");
            RevitRun.WhenShown<MoveParameterInput>(f => Click(f, "button_Cancel"));
            Document doc;
            // Cancelling the move form still counts as success.
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new SelectOneOrMoreSolarToMoveVer(), path, "6\n", out doc));

            doc = RevitRun.Open(path);
            var ds = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)));
            Assert.Equal(6, ds.Id.IntegerValue);
        }
    }
}
