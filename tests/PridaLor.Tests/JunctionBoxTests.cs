/*
 * Runs AutoCreateCable and ConnectCableAndBox on the junction model file that RevitRun.Model
 * gives, with pick answers written as text. The checks cover what the commands leave behind: boxes
 * found by family name, flex-duct cables with their routes and length parameters, the link
 * parameters on arrays and boxes, and the rows of the link workbook. The constructor deletes that
 * workbook, and xUnit makes a new instance for each test, so every test starts without it. Several
 * tests chain runs, placing a box with AutoCreateCable first and then rerunning it or moving
 * arrays with ConnectCableAndBox, and compare the second run's result with the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using OfficeOpenXml;
using Xunit;

namespace PridaLor.Tests
{
    /// <summary>AutoCreateCable and ConnectCableAndBox on models/junction.xml: arrays 13, 14 (left of the pick
    /// point at x 30) and 15 (right of it), the inverter 12 at (60, -40), a box 16 already placed, a plan view 17.</summary>
    public class JunctionBoxTests
    {
        /// <summary>
        /// Element 3 and the point (30, -10, 0) in feet, in the order PickObject reads for
        /// ObjectType.PointOnElement; the new box is expected at that point.
        /// </summary>
        const string Pick = "3 30 -10 0\n";
        /// <summary>
        /// Path.Combine returns the second path alone when it is rooted, as on Windows; elsewhere
        /// it lands under the test's base directory.
        /// </summary>
        static readonly string Workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/junction.xlsx");

        public JunctionBoxTests() { File.Delete(Workbook); }

        /// <summary>Closes the message boxes the commands show ("find", the cable length) as a user would.</summary>
        static Timer CloseMessageBoxes()
        {
            // A Windows Forms timer raises Tick only while the thread's message loop runs, as it
            // does while a modal form is shown during Execute.
            var timer = new Timer { Interval = 100 };
            // The visible forms are copied to a list first because closing one changes
            // Application.OpenForms while it is being enumerated.
            timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList()) f.Close(); };
            timer.Start();
            return timer;
        }

        static Result Run(IExternalCommand command, string model, string picks, out Document doc)
        {
            // Disposing the timer when Execute returns stops it, so it closes nothing in later
            // code.
            using (CloseMessageBoxes()) return RevitRun.Execute(command, model, picks, out doc);
        }

        /// <summary>The workbook's rows under the header: array id, cable id, box id.</summary>
        static List<string[]> Rows()
        {
            using (var p = new ExcelPackage(new FileInfo(Workbook)))
            {
                var ws = p.Workbook.Worksheets[1];
                // Rows 2 to Dimension.Rows are read, three cells each, with an empty cell giving
                // null; a header-only sheet has Dimension.Rows of 1 and gives an empty list.
                return Enumerable.Range(2, ws.Dimension.Rows - 1).Select(r => new[] { 1, 2, 3 }.Select(c => ws.Cells[r, c].Value?.ToString()).ToArray()).ToList();
            }
        }

        /// <summary>
        /// Boxes are told apart from other family instances only by a symbol name containing
        /// Ball_JiXianXiang.
        /// </summary>
        static List<FamilyInstance> Boxes(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(f => f.Symbol.Name.Contains("Ball_JiXianXiang")).ToList();

        static List<FlexDuct> Cables(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(FlexDuct)).Cast<FlexDuct>().ToList();

        static string Param(Element e, string name) => e.LookupParameter(name).AsValueString();

        /// <summary>The route's points are all different: the cable neither repeats a point nor turns back to a point it has left.</summary>
        static void AssertRunsWithoutTurningBack(FlexDuct cable)
        {
            // The cable's geometry must be exactly one curve; its tessellated points are compared
            // pairwise, so n points take n(n-1)/2 checks, and any coinciding pair fails with both
            // indices.
            IList<XYZ> route = ((Curve)cable.get_Geometry(new Options()).Single()).Tessellate();
            for (int i = 0; i < route.Count; i++)
                for (int j = i + 1; j < route.Count; j++)
                    Assert.False(route[i].IsAlmostEqualTo(route[j]), "cable " + cable.Id + " comes back to point " + i + " at point " + j);
        }

        /// <summary>
        /// The sixteen link slots are read in order and empty ones dropped, so the result keeps
        /// slot order, which the first test compares with the workbook's row order.
        /// </summary>
        static string[] Links(FamilyInstance box) => Enumerable.Range(1, 16).Select(i => box.LookupParameter("连接光伏板" + i).AsString()).Where(v => !string.IsNullOrEmpty(v)).ToArray();

        [Fact]
        public void AutoCreateCablePlacesABoxCablesItAndRecordsTheLinks()
        {
            string model = RevitRun.Model("junction.xml");
            Document doc;
            Assert.Equal(Result.Succeeded, Run(new AutoCreateCable(), model, Pick, out doc));

            doc = RevitRun.Open(model);
            // Box 16 was in the model already, so the only other box is the one the command
            // placed.
            FamilyInstance box = Boxes(doc).Single(b => b.Id.IntegerValue != 16);
            Assert.True(((LocationPoint)box.Location).Point.IsAlmostEqualTo(new XYZ(30, -10, 0)));
            List<FlexDuct> cables = Cables(doc);
            // Three array cables plus the one cable to the inverter.
            Assert.Equal(4, cables.Count);
            Assert.All(cables, c => Assert.Equal("电缆", doc.GetElement(c.GetTypeId()).Name));
            // The inverter cable: 10 ft down, 30 ft along Y, 30 ft along X, 10 ft up (80 ft = 24384 mm), with no leg run twice.
            FlexDuct inverterCable = cables.Single(c => string.IsNullOrEmpty(c.LookupParameter("连接光伏板").AsString()));
            Assert.Equal("24384", Param(inverterCable, "长度"));
            Assert.Equal("24384", Param(box, "逆变器电缆长度"));

            List<FlexDuct> arrayCables = cables.Where(c => c != inverterCable).ToList();
            Assert.All(arrayCables, c => Assert.Equal(box.Id.ToString(), c.LookupParameter("连接汇流箱").AsString()));
            Assert.All(arrayCables, AssertRunsWithoutTurningBack);
            Assert.Equal(new[] { "13", "14", "15" }, arrayCables.Select(c => c.LookupParameter("连接光伏板").AsString()).OrderBy(v => v));
            foreach (int array in new[] { 13, 14, 15 }) Assert.Equal(box.Id.ToString(), doc.GetElement(new ElementId(array)).LookupParameter("连接汇流箱").AsString());
            double arrayLength = arrayCables.Sum(c => double.Parse(Param(c, "长度")));
            Assert.Equal(arrayLength.ToString(), Param(box, "光伏板连接电缆长度"));
            // The weighted length is 1.5 times the inverter cable plus 0.9 times the array cables,
            // rounded: with arrays totalling 10000 mm that is 36576 + 9000 = 45576.
            Assert.Equal(Math.Round(24384 * 1.5 + arrayLength * 0.9).ToString(), Param(box, "加权长度"));

            // The workbook holds one row per array cable (array id, cable id, box id); both sides
            // are sorted by array id before they are compared.
            Assert.Equal(arrayCables.Select(c => new[] { c.LookupParameter("连接光伏板").AsString(), c.Id.ToString(), box.Id.ToString() }).OrderBy(r => r[0]),
                Rows().OrderBy(r => r[0]));
            Assert.Equal(Rows().Select(r => r[0]), Links(box));
        }

        [Fact]
        public void AutoCreateCableAgainAddsASecondBoxAndLeavesTheCabledArraysToTheFirst()
        {
            string model = RevitRun.Model("junction.xml");
            Document doc;
            // The first run's rows are kept to show that the second run adds none.
            Run(new AutoCreateCable(), model, Pick, out doc);
            List<string[]> rows = Rows();
            Assert.Equal(Result.Succeeded, Run(new AutoCreateCable(), model, "3 10 30 0\n", out doc));

            doc = RevitRun.Open(model);
            FamilyInstance first = Boxes(doc).Single(b => ((LocationPoint)b.Location).Point.IsAlmostEqualTo(new XYZ(30, -10, 0)));
            FamilyInstance second = Boxes(doc).Single(b => ((LocationPoint)b.Location).Point.IsAlmostEqualTo(new XYZ(10, 30, 0)));
            // Four cables from the first run plus the inverter cable of the second box.
            Assert.Equal(5, Cables(doc).Count);
            Assert.Equal(rows, Rows());
            Assert.Equal(new[] { "13", "14", "15" }, Links(first).OrderBy(v => v));
            Assert.Empty(Links(second));
            Assert.Equal("0", Param(second, "光伏板连接电缆长度"));
            // From (10, 30) to the inverter at (60, -40): 10 ft down, 70 along Y, 50 along X and
            // 10 up, 140 ft in all, at 304.8 mm per foot.
            Assert.Equal(((10 + 70 + 50 + 10) * 304.8).ToString(), Param(second, "逆变器电缆长度"));
            // The copied types are found, not copied again.
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(FlexDuctType)), t => t.Name == "电缆");
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(MEPSystemType)), t => t.Name == "电缆敷设");
        }

        [Fact]
        public void ConnectCableAndBoxMovesTheArraysToThePickedBoxReplacingTheirCables()
        {
            string model = RevitRun.Model("junction.xml");
            Document doc;
            Run(new AutoCreateCable(), model, Pick, out doc);
            Dictionary<string, string> oldCables = Rows().ToDictionary(r => r[0], r => r[1]);
            // The first answer line lists the arrays to pick (13 and 14) and the second gives the
            // box (16).
            Assert.Equal(Result.Succeeded, Run(new ConnectCableAndBox(), model, "13 14\n16\n", out doc));

            doc = RevitRun.Open(model);
            FamilyInstance first = Boxes(doc).Single(b => b.Id.IntegerValue != 16);
            FamilyInstance picked = (FamilyInstance)doc.GetElement(new ElementId(16));
            // The moved arrays' old cables are deleted; array 15 was not picked, so its cable
            // stays.
            Assert.Null(doc.GetElement(new ElementId(int.Parse(oldCables["13"]))));
            Assert.Null(doc.GetElement(new ElementId(int.Parse(oldCables["14"]))));
            Assert.NotNull(doc.GetElement(new ElementId(int.Parse(oldCables["15"]))));
            // Two new cables, array 15's old one and the inverter cable: still four.
            Assert.Equal(4, Cables(doc).Count);
            foreach (string[] row in Rows().Where(r => r[0] != "15"))
            {
                var cable = (FlexDuct)doc.GetElement(new ElementId(int.Parse(row[1])));
                AssertRunsWithoutTurningBack(cable);
                Assert.Equal("16", row[2]);
                Assert.Equal("16", cable.LookupParameter("连接汇流箱").AsString());
                Assert.Equal(row[0], cable.LookupParameter("连接光伏板").AsString());
                Assert.Equal("16", doc.GetElement(new ElementId(int.Parse(row[0]))).LookupParameter("连接汇流箱").AsString());
            }
            // The moved arrays' rows are changed in place rather than added, so three rows remain.
            Assert.Equal(3, Rows().Count);
            Assert.Equal(new[] { "13", "14" }, Links(picked).OrderBy(v => v));
            Assert.Equal(new[] { "15" }, Links(first));
        }

        [Fact]
        public void ConnectCableAndBoxOnTheProjectsFirstUseCablesEveryArray()
        {
            // The workbook is copied from the header-only template: no rows to read the array's row count from.
            // Box 16 is moved to x 30, so array 13 lies left of it and array 15 right of it. A piping system type
            // comes before the duct system type 送风.
            string model = RevitRun.Model("junction.xml");
            File.WriteAllText(model, File.ReadAllText(model).Replace("\"70 20 0\"", "\"30 20 0\"").Replace("<element id=\"11\" class=\"MechanicalSystemType\"",
                "<element id=\"11\" class=\"MEPSystemType\" name=\"家用冷水\" /><element id=\"18\" class=\"MechanicalSystemType\""));
            Document doc;
            Assert.Equal(Result.Succeeded, Run(new ConnectCableAndBox(), model, "13 15\n16\n", out doc));

            doc = RevitRun.Open(model);
            Assert.Equal(new[] { "13", "15" }, Cables(doc).Select(c => c.LookupParameter("连接光伏板").AsString()).OrderBy(v => v));
            Assert.All(Cables(doc), AssertRunsWithoutTurningBack);
            Assert.Equal(Cables(doc).Select(c => new[] { c.LookupParameter("连接光伏板").AsString(), c.Id.ToString(), "16" }).OrderBy(r => r[0]), Rows().OrderBy(r => r[0]));
            Assert.Equal(new[] { "13", "15" }, Links((FamilyInstance)doc.GetElement(new ElementId(16))).OrderBy(v => v));
        }

        [Fact]
        public void EachBoxKeepsOnlyItsOwnArraysWhenOneBoxsIdIsContainedInTheOthers()
        {
            // New elements are numbered from 160 on, so the new box's id starts with 16, the id of the box already placed.
            string model = RevitRun.Model("junction.xml");
            File.WriteAllText(model, File.ReadAllText(model).Replace("<model ", "<model nextId=\"160\" "));
            Document doc;
            Run(new AutoCreateCable(), model, Pick, out doc);
            FamilyInstance placed = (FamilyInstance)RevitRun.Open(model).GetElement(new ElementId(16));
            // The first run links all three arrays to the new box and none to box 16.
            Assert.Empty(Links(placed));

            Assert.Equal(Result.Succeeded, Run(new ConnectCableAndBox(), model, "13\n16\n", out doc));
            doc = RevitRun.Open(model);
            FamilyInstance added = Boxes(doc).Single(b => b.Id.IntegerValue != 16);
            Assert.StartsWith("16", added.Id.ToString());
            // Box 16 must list array 13 alone and the new box 14 and 15; reading 16 as a text
            // prefix of 160-range ids would mix the two boxes up.
            Assert.Equal(new[] { "13" }, Links((FamilyInstance)doc.GetElement(new ElementId(16))));
            Assert.Equal(new[] { "14", "15" }, Links(added).OrderBy(v => v));
        }

        [Fact]
        public void BothCommandsLeaveAModelOutsideA3DViewAlone()
        {
            string model = RevitRun.Model("junction.xml");
            // Makes the plan view 17 the active view.
            File.WriteAllText(model, File.ReadAllText(model).Replace("activeView=\"2\"", "activeView=\"17\""));
            Document doc;
            Assert.Equal(Result.Succeeded, Run(new AutoCreateCable(), model, Pick, out doc));
            Assert.Equal(Result.Succeeded, Run(new ConnectCableAndBox(), model, "13\n16\n", out doc));

            doc = RevitRun.Open(model);
            // Box 16 is the only box, there are no cables and no workbook was written, even though
            // both runs reported success.
            Assert.Single(Boxes(doc));
            Assert.Empty(Cables(doc));
            Assert.False(File.Exists(Workbook));
        }
    }
}
