/*
 * Exports the visible cable family instances of the active document into an Excel template and
 * saves the result as a new workbook named after the document, which is then opened. Cables are
 * grouped by a two-digit array code taken from each cable type name and sorted by length within a
 * group. Each of twelve codes scans the same filtered list, so a cable whose code falls outside 13
 * to 24 is never written. Each code owns a fixed 19-row block on the worksheet: a header row, then
 * one row per cable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using OfficeOpenXml;
using System.IO;


namespace PridaLor
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    class AutoCableCount : IExternalCommand
    {
        public FamilyInstance NeedToCreateColObject;

        /// <summary>
        /// Exports cables to the template and opens the saved copy; a failure to export fails the
        /// command with its message.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document Revit_Document = commandData.Application.ActiveUIDocument.Document;
            FilteredElementCollector Revit_fec_Element = new FilteredElementCollector(Revit_Document);
            Revit_fec_Element.OfClass(typeof(FamilyInstance));
            // Filters on the instance name and on visibility in the active view only, so cables
            // hidden in that view are left out of every group.
            var ElementList = from element in Revit_fec_Element where element.Name.Contains("Cable") && !element.IsHidden(Revit_Document.ActiveView) select element;
            List<FamilyInstance> ComponentList = ElementList.Cast<FamilyInstance>().ToList();
            //主阵数量
            int MainAreaNumber = 12;

            try
            {
                //模板文件路径
                string FilePath = @"D:/新能源开发.xlsx";
                //导出位置
                string codingfilepath = @"C:/Program Files/LorlazaPlatform/资源文件夹/LorlazaBuliding/";
                FileInfo codingfile = new FileInfo(FilePath);

                using (ExcelPackage package = new ExcelPackage(codingfile))
                {
                    ExcelWorkbook workbook = package.Workbook;
                    ExcelWorksheet worksheet = workbook.Worksheets[1]; // 假设数据在第一个工作表中

                    //遍历每个阵列类型
                    for (int i = 1; i < MainAreaNumber+1; i++)
                    {
                        // Codes run from i + 12, so i = 1 gives "13" and i = 12 gives "24"; the
                        // padding has no effect in this range.
                        string Num = (i + MainAreaNumber).ToString().PadLeft(2, '0');
                        List<FamilyInstance> OneTypeList = new List<FamilyInstance>();
                        //获取该阵列类型的所有电缆
                        foreach (FamilyInstance instance in ComponentList)
                        {
                            //根据名称分支
                            string nameCode = instance.Symbol.Name.Split('_')[1].Substring(0, 2);
                            // The code is the first two characters of the second
                            // underscore-separated part of the type name, so a type named "X_1305"
                            // belongs to group "13".
                            if (nameCode == Num)
                            {
                                OneTypeList.Add(instance);
                            }
                        }
                        // Block start for this group: i = 1 gives 0 and i = 2 gives 19, so the
                        // header lands on row 2 or 21 and the cables start on row 3 or 22.
                        int row = (i - 1) * 19;
                        if (OneTypeList.Count > 0)
                        {
                            //电缆的长度进行排序
                            for (int p = 0; p < OneTypeList.Count; p++)
                            {
                                // Bubble sort, ascending, by characters three and four of the same
                                // name part read as a number; "1305" reads as 5 and so sorts
                                // before "1312", which reads as 12.
                                for (int h = 0; h < OneTypeList.Count - p - 1; h++)
                                {
                                    FamilyInstance temp = null;
                                    double length1 = Convert.ToDouble(OneTypeList[h].Symbol.Name.Split('_')[1].Substring(2, 2));
                                    double length2 = Convert.ToDouble(OneTypeList[h + 1].Symbol.Name.Split('_')[1].Substring(2, 2));

                                    if (length2 < length1)
                                    {
                                        temp = OneTypeList[h + 1];
                                        OneTypeList[h + 1] = OneTypeList[h];
                                        OneTypeList[h] = temp;
                                    }
                                }
                            }
                            //导出表格
                            for (int z = 0; z < OneTypeList.Count; z++)
                            {
                                FamilyInstance instance = OneTypeList[z];
                                string strName = instance.Symbol.Name.Split('_')[1];
                                string strLength = instance.LookupParameter("最大电缆长度").AsString();
                                // The length parameter is stored as text and scaled by 1.07, so
                                // "100" becomes 107.00; a non-numeric value throws and fails the
                                // whole command.
                                double cableLength = Math.Round(Convert.ToDouble(strLength) * 1.07, 2); // 调整长度并四舍五入到两位小数

                                // 写入数据到 A 列和 B 列
                                int rowNum = z + 2 +0;
                                // The header is rewritten with the same text on every pass; each
                                // sorted cable puts its name part in column A and its adjusted
                                // length in column B, starting one row below the header.
                                worksheet.Cells[row + 2, 1].Value = strName.Substring(0, 2) + "阵列";
                                worksheet.Cells[row + z + 3, 1].Value = strName;
                                worksheet.Cells[row + z + 3, 2].Value = cableLength;
                            }
                        }
                    }
                    package.SaveAs(new FileInfo(codingfilepath + Revit_Document.Title.Split('.')[0] + "1kv电缆统计.xlsx"));
                    package.Dispose();
                }
                // Opens the workbook saved under the document title up to its first dot, so a
                // title "Site.rvt" gives "Site1kv电缆统计.xlsx" in the export folder.
                System.Diagnostics.Process.Start(codingfilepath + Revit_Document.Title.Split('.')[0] + "1kv电缆统计.xlsx");
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The list is saved; only opening it failed (no application for it).
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        public double AllWidth = 0;
        public TopographySurface CorrectTopoGraph = null;
        public FamilySymbol BallSymbol = null;
        public double Number = 0;
        public double FirstX = 1.17;
        public double FirstY = 0.41;
        public XYZ sleXYZ = XYZ.Zero;
        private double ewOffest = 0;
        private double sNOffest = 0;
    }
}
