/*
 * Runs DoTheNote, AutoCodingFuangFuFrame and AutoCableCount on the labels model and reads the
 * saved model back as XML. The checks cover the 标记 tags on arrays, the TextNote elements with
 * their text, type, view and point, and for AutoCableCount the exported workbook. The DoTheNote
 * tests first write the link workbook that the junction commands keep, so each case sets its own
 * array, cable and box rows. Cases that need a different model edit it through an XElement
 * callback before the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using OfficeOpenXml;
using Xunit;

namespace PridaLor.Tests
{
    /// <summary>DoTheNote, AutoCodingFuangFuFrame and AutoCableCount on models/labels.xml.</summary>
    public class LabelsTests
    {
        /// <summary>
        /// These folders are absolute on Windows; elsewhere they resolve against the current
        /// directory, which the tests first set to the base directory.
        /// </summary>
        const string LinkFolder = "C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/";
        const string ExportFolder = "C:/Program Files/LorlazaPlatform/资源文件夹/LorlazaBuliding/";

        /// <summary>The link workbook AutoCreateCable/ConnectCableAndBox keep: header, then array | cable | box.</summary>
        static void WriteLinks(params string[][] rows)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(LinkFolder);
            using (var p = new ExcelPackage())
            {
                var s = p.Workbook.Worksheets.Add("Sheet1");
                string[] header = { "光伏板ID", "电缆ID", "汇流箱ID" };
                for (int c = 0; c < 3; c++) s.Cells[1, c + 1].Value = header[c];
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < 3; c++) s.Cells[r + 2, c + 1].Value = rows[r][c] == "" ? null : rows[r][c];
                p.SaveAs(new FileInfo(LinkFolder + "labels.xlsx"));
            }
        }

        /// <summary>A fresh labels.xml, changed by edit.</summary>
        static string Model(Action<XElement> edit) => RevitRun.Model("labels.xml", edit);

        /// <summary>labels.xml without "2.5mm Arial" (its only text type renamed) and with a user's note in the ground plan.</summary>
        static void NoArialAndAUserNote(XElement model)
        {
            model.Elements("element").Single(e => (string)e.Attribute("id") == "5").SetAttributeValue("name", "仿宋");
            model.Add(XElement.Parse("<element id=\"50\" class=\"TextNote\" type=\"5\" view=\"14\" point=\"0 9 0\" text=\"说明\" />"));
        }

        static Result RunDoTheNote(out XElement model, Action<XElement> edit = null)
        {
            string path = Model(edit ?? (m => { }));
            // Registered before Execute because the box appears during the run.
            RevitRun.WhenShown<Form>(f => f.Close());   // MessageBox "find": the workbook is there
            Document doc;
            Result r = RevitRun.Execute(new DoTheNote(), path, "", out doc);
            // Results are read from the saved file; the Document that Execute gives back is not
            // used.
            model = XElement.Load(path);
            return r;
        }

        /// <summary>
        /// Single throws when the element has no 标记 parameter, which fails the test.
        /// </summary>
        static string Tag(XElement model, int id) =>
            (string)model.Elements("element").Single(e => (int)e.Attribute("id") == id).Elements("p").Single(p => (string)p.Attribute("n") == "标记");

        /// <summary>
        /// The notes keep document order, which the tests rely on when they compare note texts in
        /// sequence.
        /// </summary>
        static XElement[] Notes(XElement model) => model.Elements("element").Where(e => (string)e.Attribute("class") == "TextNote").ToArray();

        [Fact]
        public void DoTheNoteNumbersEachBoxsArraysByDistanceAndWritesTheirNotes()
        {
            // Box 12's array 33 lies nearer box 2 than box 2's own arrays; array 29 holds an emptied tag.
            WriteLinks(new[] { "31", "41", "2" }, new[] { "30", "40", "2" }, new[] { "33", "42", "12" });
            XElement model;
            Assert.Equal(Result.Succeeded, RunDoTheNote(out model));

            // Array 33 is tagged from its own box 12 (B101), not from the nearer box 2.
            Assert.Equal("A101", Tag(model, 30));
            Assert.Equal("A102~03", Tag(model, 31));
            Assert.Equal("B101", Tag(model, 33));
            XElement type = model.Elements("element").Single(e => (string)e.Attribute("name") == "光伏标记字体");
            Assert.Equal(new[] { "A101", "A102~03", "B101" }, Notes(model).Select(n => (string)n.Attribute("text")).ToArray());
            Assert.All(Notes(model), n => Assert.Equal((string)type.Attribute("id"), (string)n.Attribute("type")));
            Assert.Equal("30 -0.2 0", (string)Notes(model)[0].Attribute("point"));
        }

        [Fact]
        public void DoTheNoteSkipsBlankRowsAndClearsArraysWhoseCableIsGone()
        {
            WriteLinks(new[] { "33", "", "" }, new[] { "30", "99", "2" }, new[] { "31", "41", "2" }, new[] { "33", "42", "12" });
            XElement model;
            Assert.Equal(Result.Succeeded, RunDoTheNote(out model));

            // The blank row is skipped; cable 99 is not in the model, so array 30's tag is emptied
            // and only array 31 is numbered under box 2.
            Assert.Equal("", Tag(model, 30));
            Assert.Equal("A101~02", Tag(model, 31));
            // No note is written for the cleared array 30.
            Assert.Equal(new[] { "A101~02", "B101" }, Notes(model).Select(n => (string)n.Attribute("text")).ToArray());
        }

        [Fact]
        public void DoTheNoteKeepsOtherNotesAndBoxesTagsAndLabelsWithoutAnArialType()
        {
            // Box 12 (B1) has no rows: it clears only unlinked array 33, after box 2 has numbered its arrays.
            WriteLinks(new[] { "31", "41", "2" }, new[] { "30", "40", "2" });
            XElement model;
            Assert.Equal(Result.Succeeded, RunDoTheNote(out model, NoArialAndAUserNote));

            Assert.Equal("A101", Tag(model, 30));
            // The user's note 说明 stays first, and the array notes follow even without an Arial
            // type.
            Assert.Equal(new[] { "说明", "A101", "A102~03" }, Notes(model).Select(n => (string)n.Attribute("text")).ToArray());
        }

        [Fact]
        public void DoTheNoteFailsOnALinkRowWithoutItsArray()
        {
            // A row that has a cable and a box but no array id makes the whole command fail.
            WriteLinks(new[] { "", "41", "2" });
            XElement model;
            Assert.Equal(Result.Failed, RunDoTheNote(out model));
        }

        [Fact]
        public void AutoCodingFuangFuFrameNotesOnTheFirstFloorPlanWithoutALevelAtZeroOrAnArialType()
        {
            // Level 1 is raised to elevation 5, so no level sits at zero; the notes go to view 3
            // rather than the ground plan 14 of the next test.
            string path = Model(m => { NoArialAndAUserNote(m); m.Elements("element").Single(e => (string)e.Attribute("id") == "1").SetAttributeValue("elevation", "5"); });
            Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new AutoCodingFuangFuFrame(), path, "", out doc));

            XElement[] notes = Notes(XElement.Load(path));
            Assert.Equal(new[] { "说明", "S1", "S2", "S3" }, notes.Select(n => (string)n.Attribute("text")).ToArray());
            Assert.Equal("3", (string)notes[1].Attribute("view"));
        }

        [Fact]
        public void AutoCodingFuangFuFrameNotesEachNumberedPanelOnTheGroundPlan()
        {
            string path = RevitRun.Model("labels.xml");
            Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new AutoCodingFuangFuFrame(), path, "", out doc));

            XElement model = XElement.Load(path);
            XElement type = model.Elements("element").Single(e => (string)e.Attribute("name") == "桩基坐标标注");
            Assert.Equal("255", (string)type.Elements("p").Single(p => (string)p.Attribute("n") == "颜色"));
            XElement[] notes = Notes(model);
            Assert.Equal(new[] { "S1", "S2", "S3" }, notes.Select(n => (string)n.Attribute("text")).ToArray());
            Assert.All(notes, n => Assert.Equal("14", (string)n.Attribute("view")));
            Assert.Equal("33 3 0", (string)notes[0].Attribute("point"));
        }

        [Fact]
        public void AutoCableCountWritesOneSortedBlockPerArray()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(ExportFolder);   // the platform's resource folder, there on an installed machine
            string book = ExportFolder + "labels1kv电缆统计.xlsx";
            // Deleted first so the assertions read only what this run writes.
            File.Delete(book);
            Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new AutoCableCount(), RevitRun.Model("labels.xml"), "", out doc));

            using (var p = new ExcelPackage(new FileInfo(book)))
            {
                var s = p.Workbook.Worksheets[1];
                // Each array's block opens with a 阵列 heading row, followed by one row per cable
                // giving its number and length, sorted by number.
                Assert.Equal("13阵列", s.Cells[2, 1].Value);
                Assert.Equal(new object[] { "1301", 53.5, "1302", 21.4 }, new[] { s.Cells[3, 1].Value, s.Cells[3, 2].Value, s.Cells[4, 1].Value, s.Cells[4, 2].Value });
                Assert.Null(s.Cells[5, 1].Value);   // 1303 is hidden in the view
                // Blocks start 19 rows apart: array 13 at row 2, array 14 at row 21.
                Assert.Equal("14阵列", s.Cells[21, 1].Value);
                Assert.Equal(new object[] { "1401", 35.63 }, new[] { s.Cells[22, 1].Value, s.Cells[22, 2].Value });
                // Row 40, where a third block would start, is empty, so only two arrays are
                // exported.
                Assert.Null(s.Cells[40, 1].Value);
            }
        }
    }
}
