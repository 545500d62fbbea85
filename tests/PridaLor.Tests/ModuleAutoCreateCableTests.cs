using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace PridaLor.Tests
{
    /// <summary>自动电缆 on models/cables.xml: inverter N13 (id 10) at the origin, eight boxes of N13, ground z = 0.005 x.</summary>
    public class ModuleAutoCreateCableTests
    {
        /// <summary>Runs the command with the inverter picked; the cables left in the saved model, by family name.</summary>
        static Dictionary<string, FamilyInstance> Run(out Document doc)
        {
            string model = RevitRun.Model("cables.xml");
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new ModuleAutoCreateCable(), model, "10\n", out doc));
            doc = RevitRun.Open(model);
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => i.Symbol.FamilyName.StartsWith("Cable_")).ToDictionary(i => i.Symbol.FamilyName);
        }

        static Curve Curve(FamilyInstance cable) =>
            ((GeometryInstance)cable.get_Geometry(new Options()).First()).GetInstanceGeometry().OfType<Curve>().Single();

        [Fact]
        public void EveryBoxOfThePickedInverterGetsACableFromItsCablePointToTheInverters()
        {
            Document doc;
            var cables = Run(out doc);
            List<XYZ> boxPoints = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => i.Name == "一级汇流箱" && i.LookupParameter("编号").AsString().StartsWith("13"))
                .Select(i => ((LocationPoint)i.Location).Point + new XYZ(0, 0, 6)).ToList();
            Assert.Equal(8, boxPoints.Count);
            Assert.Equal(8, cables.Count);
            foreach (FamilyInstance cable in cables.Values)
            {
                Curve curve = Curve(cable);
                Assert.Single(boxPoints, p => p.IsAlmostEqualTo(curve.GetEndPoint(0)));
                boxPoints.RemoveAll(p => p.IsAlmostEqualTo(curve.GetEndPoint(0)));
                Assert.True(curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(0, 0, 0.5)), cable.Symbol.FamilyName + " ends at " + curve.GetEndPoint(1));
                Assert.Equal(curve.Length * 0.3048, double.Parse(cable.LookupParameter("最大电缆长度").AsString(), CultureInfo.InvariantCulture), 6);
            }
            Assert.False(Directory.Exists("D:/cables"));
        }

        [Fact]
        public void CablesAreNamedByQuadrantAndRowAndLieCableDepthBelowTheGround()
        {
            Document doc;
            var cables = Run(out doc);
            // Every cable is named from characters 0-3 of its box's 编号, in rows of two boxes left of the
            // inverter (1301/1302 below, 1307/1308 above) as in single rows.
            Assert.Equal(new[] { "Cable_1301", "Cable_1302", "Cable_1303", "Cable_1304", "Cable_1305", "Cable_1306", "Cable_1307", "Cable_1308" },
                cables.Keys.OrderBy(n => n, StringComparer.Ordinal));
            foreach (FamilyInstance cable in cables.Values)
            {
                IList<XYZ> points = Curve(cable).Tessellate();
                XYZ start = points.First(), end = points.Last();
                // Off the legs down from the box and up to the inverter, the cable lies 0.8 m below the ground.
                foreach (XYZ p in points.Where(p => Math.Abs(p.X - start.X) + Math.Abs(p.Y - start.Y) > 1e-9 && Math.Abs(p.X - end.X) + Math.Abs(p.Y - end.Y) > 1e-9))
                    Assert.Equal(0.005 * p.X - 0.8 / 0.3048, p.Z, 6);
            }
        }

        /// <summary>Runs the command on models/cables.xml as edit changes it; the cables left, by family name.</summary>
        static Dictionary<string, FamilyInstance> RunOn(Action<XElement> edit)
        {
            string model = RevitRun.Model("cables.xml", edit);
            Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new ModuleAutoCreateCable(), model, "10\n", out doc));
            return new FilteredElementCollector(RevitRun.Open(model)).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => i.Symbol.FamilyName.StartsWith("Cable_")).ToDictionary(i => i.Symbol.FamilyName);
        }

        [Fact]
        public void OnlyBoxesCodedWithTheInvertersNumberGetCablesAndBoxesWithAShortCodeAreSkipped()
        {
            var cables = RunOn(x =>
            {
                XElement other = x.Elements().Single(e => (string)e.Attribute("id") == "19");
                other.Element("p").Value = "11301";   // box 30 of inverter 11: "1130" holds "13"
                XElement shortCode = new XElement(other);
                shortCode.SetAttributeValue("id", "22");
                shortCode.Element("p").Value = "13";
                x.Add(shortCode);
            });
            Assert.Equal(8, cables.Count);
            Assert.DoesNotContain("Cable_1130", cables.Keys);
        }

        [Fact]
        public void AScratchFolderThatWasThereKeepsItsFilesAndOnlyTheCableFamiliesAreDeleted()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory("D:/cables");
            File.WriteAllText("D:/cables/notes.txt", "mine");
            try
            {
                Assert.Equal(8, RunOn(x => { }).Count);
                Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles("D:/cables").Select(Path.GetFileName));
            }
            finally
            {
                Directory.Delete("D:/cables", true);
            }
        }

        /// <summary>Runs the command on a copy of the model whose boxes, by 编号, stand at the given plan points; an unknown 编号 adds a box.</summary>
        static Dictionary<string, FamilyInstance> RunWithBoxes(params (string code, double x, double y)[] boxes) => RunOn(root =>
        {
            foreach (var (code, x, y) in boxes)
            {
                XElement box = root.Elements("element").FirstOrDefault(e => (string)e.Element("p") == code);
                if (box == null)
                {
                    root.Add(box = new XElement(root.Elements("element").First(e => (string)e.Element("p") == "13011")));
                    box.SetAttributeValue("id", 100 + root.Elements().Count());
                    box.Element("p").Value = code;
                }
                box.Element("location").SetAttributeValue("point", x + " " + y + " 0");
            }
        });

        [Fact]
        public void RowsNearTheInvertersYGetTheirCables()
        {
            // Each quadrant's first row lies within 5 m of the inverter's Y: it still opens row 1.
            // The only box right of and below the inverter, 10 feet below it.
            Assert.Contains("Cable_1304", RunWithBoxes(("13041", 80, -10)).Keys);
            // All three boxes left of and below the inverter, in one row 10 feet below it.
            var cables = RunWithBoxes(("13011", -100, -10), ("13021", -60, -10), ("13031", -140, -10));
            Assert.Superset(new HashSet<string> { "Cable_1301", "Cable_1302", "Cable_1303" }, new HashSet<string>(cables.Keys));
            // The upper left row, 8 to 10 feet above the inverter.
            cables = RunWithBoxes(("13071", -90, 10), ("13081", -50, 8));
            Assert.Contains("Cable_1307", cables.Keys);
            Assert.Contains("Cable_1308", cables.Keys);
        }

        [Fact]
        public void ABoxBesideItsRowsLeadFollowsTheLeadsLinksWithOnlyStraightRuns()
        {
            // Below right of the inverter: a row of 13041 and its lead 13091 (the smaller X), then the leads 13101, 150 feet
            // east of 13091, and 13111.
            var cables = RunWithBoxes(("13041", 120, -305), ("13091", 50, -295), ("13101", 200, -200), ("13111", 140, -100));
            AssertStraightRuns(cables["Cable_1304"]);
        }

        static void AssertStraightRuns(FamilyInstance cable)
        {
            IList<XYZ> points = Curve(cable).Tessellate();
            for (int i = 1; i < points.Count; i++)
                Assert.True(Math.Abs(points[i].X - points[i - 1].X) < 1e-6 || Math.Abs(points[i].Y - points[i - 1].Y) < 1e-6, cable.Symbol.FamilyName + ": " + points[i - 1] + " to " + points[i]);
        }

        [Fact]
        public void ABoxBesideItsLowerLeftRowsLeadNearTheInvertersYRunsStraight()
        {
            // 13011 beside its lead 13021, 20 feet below the inverter; 13121 leads the next row, in line with 13021.
            AssertStraightRuns(RunWithBoxes(("13011", -50, -30), ("13021", -45, -20), ("13121", -40, -2))["Cable_1301"]);
        }

        [Fact]
        public void UpperLeftCablesTurningOntoTheInvertersYRunOnlyStraight()
        {
            // Upper left leads 1307 (one in its row), 1308 and 1312 stepping west; 1308 lies within 10 m of the inverter's Y.
            AssertStraightRuns(RunWithBoxes(("13071", -60, 100), ("13081", -70, 30), ("13121", -80, 0))["Cable_1307"]);
            // The lead of a row of 1307 and 1308, then the leads 1312, within 10 m of the inverter's Y, and 1313 stepping east.
            var cables = RunWithBoxes(("13071", -120, 100), ("13081", -100, 100), ("13121", -90, 30), ("13131", -80, 0));
            AssertStraightRuns(cables["Cable_1307"]);
        }

        [Fact]
        public void ABoxBesideItsUpperRowsLeadGoesThroughTheLeadWhateverTheirOrder()
        {
            // Rows of two above the inverter whose lead (the smaller X) lies 2 feet higher, so that it comes first in the list.
            var cables = RunWithBoxes(("13071", -90, 62), ("13081", -50, 60), ("13051", 80, 62), ("13061", 130, 60));
            Assert.Contains(Curve(cables["Cable_1308"]).Tessellate(), p => Math.Abs(p.X + 90) < 1e-6);
            Assert.Contains(Curve(cables["Cable_1306"]).Tessellate(), p => Math.Abs(p.X - 80) < 1e-6);
        }

        [Fact]
        public void AnUpperRightRunTurningOntoTheInvertersYRunsOnlyStraight()
        {
            // Above right of the inverter, 13051 steps towards a lead 30 feet above the inverter (a last lead follows at 10 feet)
            // and turns onto the inverter's Y line: leftward from a single box, then rightward from the lead of a row of two.
            foreach (var cables in new[] { RunWithBoxes(("13051", 200, 200), ("13061", 150, 30), ("13121", 5, 10)),
                RunWithBoxes(("13051", 100, 200), ("13061", 150, 200), ("13121", 200, 30), ("13131", 5, 10)) })
                AssertStraightRuns(cables["Cable_1305"]);
        }
    }
}
