/*
 * Places a text note with each photovoltaic panel's number above that panel on a floor plan. It
 * first logs the tool use, then finds or creates the text type for the labels, collects panel
 * instances by family name and picks the target plan. The panel size is read from the first panel,
 * so every label gets the same offset. The text type and the plan must both be resolved before the
 * labelling loop, which uses their ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

namespace PridaLor
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    class AutoCodingFuangFuFrame : IExternalCommand
    {
        /// <summary>
        /// Labels every panel family instance with its SydeTiaNumber on the first floor plan of a level at
        /// elevation zero, or on the first floor plan found if no level is at zero.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            String fileUrlPro = @"C:\Program Files\LorlazaPlatform\资源文件夹\LorlazaBuliding\";
            string LorlazaFileName = @"\\10.193.40.51\Revit\";
            #region 平台使用记录
            AddRecoder.AddRecoder recoder = new AddRecoder.AddRecoder();
            recoder.ToolsName = "标记板";
            recoder.PlatformName = "光伏设计平台";
            recoder.Do();
            #endregion

            //打开当前revit文档
            Document doc = commandData.Application.ActiveUIDocument.Document;
            View view = doc.ActiveView;

            //获取文字类型 如果设计者没有可用的文字类型 则创建一个固定大小字方便标记使用
            TextNoteType typenote = null;
            FilteredElementCollector filter = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType));
            List<String> selectTextList = new List<string>();

            //遍历所有类型元素获取名称
            foreach (TextNoteType rev in filter)
            { 
                selectTextList.Add(rev.Name);
            }

            // Reuses a text type named "桩基坐标标注" if one exists. Otherwise it is duplicated from
            // "2.5mm Arial", or from the first type if there is no "2.5mm Arial".
            foreach (TextNoteType fec in filter)
            {
                if (fec.Name == "桩基坐标标注")
                {
                    typenote = fec;
                    break;
                }
            }
            if (typenote == null)
            {
                foreach (TextNoteType fec in filter)
                {
                    if (fec.Name == "2.5mm Arial" || !selectTextList.Contains("2.5mm Arial"))
                    {
                        Transaction tran = new Transaction(doc, "CreateTextNote");
                        tran.Start();
                        // The duplicate is made in its own committed transaction before any label
                        // is created, so the new type already exists when the labels use its id.
                        typenote = fec.Duplicate("桩基坐标标注") as TextNoteType;
                        typenote.LookupParameter("颜色").Set(255);
                        tran.Commit();
                        break;
                    }
                }
            }
            //遍历获得 光伏板构件
            List<FamilyInstance> PVCom = new List<FamilyInstance>();
            FilteredElementCollector fec1 = new FilteredElementCollector(doc);
            fec1.OfClass(typeof(FamilyInstance));
            foreach (Element ele in fec1)
            {
                FamilyInstance showframe = ele as FamilyInstance;
                // Panels are recognised by family name alone; the collector has already limited
                // the elements to family instances.
                if (showframe.Symbol.Family.Name.Contains("光伏板"))
                {
                    PVCom.Add(showframe);
                }
            }
            View plan = null;
            FilteredElementCollector filter1 = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan));
            foreach (ViewPlan fec in filter1)
            {
                if (fec.ViewType == ViewType.FloorPlan)
                {
                    if (plan == null) plan = fec;
                    if (fec.GenLevel.Elevation == 0)
                    {
                        plan = fec;
                        break;
                    }
                }
            }
            double width = 0;
            double length = 0;
            if (PVCom.Count > 0)
            {
                // The size comes from the first panel's type only and is in Revit internal units
                // (feet); every label shares this offset.
                width = PVCom[0].Symbol.LookupParameter("组件宽度").AsDouble();
                length = PVCom[0].Symbol.LookupParameter("组件高度1").AsDouble();
            }
            for (int i = 0; i < PVCom.Count; i++)
            {
                // Each panel gets its own transaction, so every label is a separate undo step; a
                // panel with no number still opens and commits an empty transaction.
                Transaction tran = new Transaction(doc, "CreateCode");
                tran.Start();
                FamilyInstance showframe = PVCom[i];
                String number = showframe.LookupParameter("SydeTiaNumber").AsString();
                if (number != null && number != "")
                {
                    // The label sits half a panel width to the right of and one panel length above
                    // the instance's location point; for a width of 3.6 and a length of 7.5 the
                    // offset is (1.8, 7.5, 0).
                    TextNote marljg = TextNote.Create(doc, plan.Id, (showframe.Location as LocationPoint).Point + new XYZ(width / 2, length, 0), number, typenote.Id);
                }
                tran.Commit();
            }

            // Success is returned even when no panels were found and no label was placed.
            return Result.Succeeded;
        }
    }
}
