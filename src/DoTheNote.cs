/*
 * Assigns tags to panel instances (symbol name containing "光伏板") grouped under box instances
 * (symbol name containing "Ball_JiXianXiang"), and shows the tags as text notes in the active plan
 * view. The links between them are kept in an Excel workbook named after the project, which is
 * created from a template when it is missing. For each box, the rows whose third column holds the
 * box id give its panels. Panels that still exist are ordered by nearness to the box and tagged
 * from the box's own "标记" value, and panels with broken or missing links are cleared. The sheet is
 * then purged of incomplete rows and saved, a label text type is found or made, and a note is
 * placed under each tagged panel.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PridaLor
{
	/// <summary>
	/// Manual transaction mode means Revit opens no transaction for this command, so every model
	/// change below is wrapped in its own Transaction.
	/// </summary>
	[Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
	[Autodesk.Revit.Attributes.Journaling(JournalingMode.UsingCommandData)]
	class DoTheNote : IExternalCommand
	{

		/// <summary>
		/// PathString is joined directly with file names, so it must end with a path separator.
		/// </summary>
		public string RecorderPath = @"C:\ProgramData\Autodesk\Revit\Addins\2017\LorlazaBuliding\recorder.txt";

		/// <summary>
		/// 二维文件的存储位置
		/// </summary>
		public string PathString = @"C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/";
		/// <summary>
		/// 模板excel文件存储位置
		/// </summary>
		public string FilePathString = @"C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/光伏记录表.xlsx";
		/// <summary>
		/// Holds the full path of the workbook opened for this run: PathString plus the project
		/// title before its first dot plus ".xlsx".
		/// </summary>
		public string OpenExcelInfo = "";

		/// <summary>
		/// File names (not full paths) of the workbooks found in PathString; they are compared
		/// against the project workbook name.
		/// </summary>
		public List<string> LiYongXiShuExcel = new List<string>();
		/// <summary>
		/// Every panel instance in the document; used when a box has no rows, to clear panels that
		/// no row references.
		/// </summary>
		public List<FamilyInstance> List_AllSydeTia = new List<FamilyInstance>();

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			// This runs before the view check, so it happens on every invocation, including when
			// the view is rejected.
			AddRecoder.AddRecoder addRecoder = new AddRecoder.AddRecoder();
			addRecoder.ToolsName = "光伏布置";
			addRecoder.PlatformName = "光伏设计平台";
			addRecoder.Do();


			Document doc = commandData.Application.ActiveUIDocument.Document;
			// The panel labels (text notes of the label type) are deleted, before the view type is
			// checked.
			FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.TextNote));
			Transaction trans0 = new Transaction(doc, "DeleteNote");
			trans0.Start();
			// Type names are matched by substring, so any text type whose name contains the label
			// type name is removed as well.
			doc.Delete(collector.Cast<TextNote>().Where(t => t.TextNoteType.Name.Contains("光伏标记字体")).Select(t => t.Id).ToList());
			trans0.Commit();
			// Any other view type skips all processing; only a message is shown and the command
			// still returns Succeeded.
			if (doc.ActiveView.ViewType == ViewType.FloorPlan || doc.ActiveView.ViewType == ViewType.AreaPlan)
			{
				try
				{
				List<FamilyInstance> HuiLiuXiangList = new List<FamilyInstance>();
				FilteredElementCollector HuiLiuXiangCollector = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
				foreach (Element v in HuiLiuXiangCollector)
				{
                        // The collector is limited to FamilyInstance, so the cast cannot yield
                        // null here.
                        if ((v as FamilyInstance).Symbol.Name.Contains("Ball_JiXianXiang"))
                        {
                            HuiLiuXiangList.Add(v as FamilyInstance);
                        }
                }
				FilteredElementCollector collector_SydeTia = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
                    foreach (Autodesk.Revit.DB.Element e in collector_SydeTia)
                    {
						if ((e as FamilyInstance).Symbol.Name.Contains("光伏板"))
                        {
							
							List_AllSydeTia.Add(e as FamilyInstance);

						}
					}
				DirectoryInfo theFolder = new DirectoryInfo(PathString);
				foreach (FileInfo NextFile in theFolder.GetFiles())
				{
                    // The test matches ".xlsx" anywhere in the full path, and the template
                    // workbook in the same folder is listed too.
                    if (NextFile.Name != null && NextFile.FullName.Contains(".xlsx"))
                    {
						try
						{
							LiYongXiShuExcel.Add(NextFile.Name);
				
						}
						  catch (Exception x)
                        {
							MessageBox.Show(x.ToString());
                        }

					}
				}
				// Only the text before the first dot is kept, e.g. title "Roof.A.rvt" gives
				// "Roof.xlsx". The Contains check is exact and case-sensitive.
				String SheetName = doc.Title.Split('.')[0] + ".xlsx";


                    bool fileExit = LiYongXiShuExcel.Contains(SheetName);
					if (fileExit)
					{
						OpenExcelInfo = PathString + doc.Title.Split('.')[0] + ".xlsx";
						MessageBox.Show("find");
					}
					else
					{
						FileInfo fi = new FileInfo(FilePathString);
						// The template is copied only when no matching name was listed, so CopyTo
						// does not meet an existing target here.
						fi.CopyTo(PathString + doc.Title.Split('.')[0] + ".xlsx");
						OpenExcelInfo = PathString + doc.Title.Split('.')[0] + ".xlsx";
					}

					FileInfo file = new FileInfo(OpenExcelInfo);


					using (ExcelPackage excelpackage = new ExcelPackage(file))
                    {

                        ExcelWorkbook xworkBook = excelpackage.Workbook;
                        ExcelWorksheet xworkSheet = xworkBook.Worksheets[1];
                        List<int> Indexs = new List<int>();
                        foreach (var v in HuiLiuXiangList)
                            {
							List<FamilyInstance> SydeTiaLXList = new List<FamilyInstance>();
							Indexs.Clear();
                            // Dimension is read on each pass. Column 3 is compared as text with
                            // the integer form of the box id, so "123" matches element 123.
                            for (int i = 1; i <= xworkSheet.Dimension.Rows; i++)
                                {
                                    var Column3 = Convert.ToString(xworkSheet.Cells[i, 3].Value);

                                    if (Column3 == v.Id.ToString())
                                    {

                                        Indexs.Add(i);
                                    }
                                }
                            if (Indexs.Count != 0)
                                {
                                    foreach (int Index in Indexs)
                                    {
                                        // Each matching row is read as column 1 = panel id, column
                                        // 2 = a second element id, column 3 = box id. A
                                        // non-numeric or empty cell throws here, and the outer
                                        // catch turns that into Result.Failed.
                                        var GJZIDGF = xworkSheet.Cells[Index, 1].Value.ToString();
                                        int GJZSIDGF = Convert.ToInt32(GJZIDGF);
                                        var GJZGF = doc.GetElement(new ElementId(GJZSIDGF));
                                        var GJZIDHLX = xworkSheet.Cells[Index, 2].Value.ToString();
                                        int GJZSIDHLX = Convert.ToInt32(GJZIDHLX);
                                        var GJZHLX = doc.GetElement(new ElementId(GJZSIDHLX));
                                        var GJZIDLX = xworkSheet.Cells[Index, 3].Value.ToString();
                                        int GJZSIDLX = Convert.ToInt32(GJZIDLX);
                                        var GJZLX = doc.GetElement(new ElementId(GJZSIDLX));
										var GJZGFCast = GJZGF as FamilyInstance;
                                        if (GJZGF != null&&GJZHLX!=null&&GJZLX!=null)
                                        {
											SydeTiaLXList.Add(GJZGFCast);
                                            

                                        }
                                        // A row is broken when the panel, the column-2 element or
                                        // the box no longer exists. The panel's tag is cleared
                                        // only if the panel itself is still present.
                                        if (!(GJZGF != null&&GJZHLX!=null) ||GJZLX==null)
                                        {
                                            if (GJZGF != null)
                                            {
                                                Transaction tranSetValue3 = new Transaction(doc, "SetNoteNull");
                                                tranSetValue3.Start();
                                                GJZGFCast.LookupParameter("标记").SetValueString("");

                                        tranSetValue3.Commit();
                                            }
                                        }
                                    }

									// The box's location point is the origin for both orderings
									// below.
									var OrgionPoint = (((v.Location) as LocationPoint).Point);
									{
										if (SydeTiaLXList.Count != 0)
										{
											// The first bubble sort orders panels by the distance
											// from their location point to the box.
											for (int p = 0; p < SydeTiaLXList.Count - 1; p++)
											{

												for (int q = 0; q < SydeTiaLXList.Count - 1 - p; q++)
												{

													var Point1 = (((SydeTiaLXList[q]).Location) as LocationPoint).Point;
													var Point2 = (((SydeTiaLXList[q + 1]).Location) as LocationPoint).Point;

													if (Point1.DistanceTo(OrgionPoint) > Point2.DistanceTo(OrgionPoint))
													{
														var temp = SydeTiaLXList[q + 1];
														SydeTiaLXList[q + 1] = SydeTiaLXList[q];
														SydeTiaLXList[q] = temp;
													}



												}
											}

											// The second bubble sort reorders by the nearer of
											// each bounding box's Min and Max corners in the
											// active view. It swaps only on strictly greater
											// values, so panels with equal corner distances keep
											// the order of the first sort.
											for (int i = 0; i < SydeTiaLXList.Count - 1; i++)
											{

                                            for (int j = 0; j < SydeTiaLXList.Count - 1 - i; j++)
                                            {
													var minCJ = SydeTiaLXList[j].get_BoundingBox(doc.ActiveView).Min;
													var maxCJ = SydeTiaLXList[j].get_BoundingBox(doc.ActiveView).Max;
													var MinestCJ = GetMinestIntoPoints(OrgionPoint, minCJ, maxCJ);

													var minGLNBQ = SydeTiaLXList[j + 1].get_BoundingBox(doc.ActiveView).Min;
													var maxGLNBQ = SydeTiaLXList[j + 1].get_BoundingBox(doc.ActiveView).Max;
													var MinestGLNBQ = GetMinestIntoPoints(OrgionPoint, minGLNBQ, maxGLNBQ);

													if (MinestCJ > MinestGLNBQ)
													{
														var temp = SydeTiaLXList[j + 1];
														SydeTiaLXList[j + 1] = SydeTiaLXList[j];
														SydeTiaLXList[j] = temp;
													}

                                            }
                                            }
                                        }
										// If the box's "标记" has no value, AsString gives null and
										// none of its panels are tagged in this pass.
										var powerlj1 = v.LookupParameter("标记").AsString();
                        if (powerlj1 != null)
                        {
                            Transaction tran1 = new Transaction(doc, "SetHuiLiuXiangParameter");
                            tran1.Start();
                            int FlagTo = 1;
                            for (int i = 0; i < SydeTiaLXList.Count; i++)
                            {
                                var arCJ = SydeTiaLXList[i].Symbol.Family.Name;
                                var list_split = arCJ.Split('_').ToList();
                                // The first character of the last '_' segment of the family name
                                // decides the numbering, e.g. "Panel_4x" gives "4". An empty last
                                // segment throws here.
                                string FileCJ = list_split[list_split.Count - 1].Substring(0, 1);

                                if (FileCJ == "2")
                                {

                                    // Example with box tag "A" and family kinds 2, 4, 2: i=0 gives
                                    // "A01"; i=1 gives "A02~03" and FlagTo becomes 2; i=2 gives
                                    // "A04". A panel of any other kind keeps its tag, but its
                                    // index still advances, so its number is skipped.
                                    var TagValue = powerlj1 + "0" + (FlagTo + i).ToString();
                                    SydeTiaLXList[i].LookupParameter("标记").Set(TagValue);
                                }
                                if (FileCJ == "4")
                                {
                                    var TagValue = powerlj1 + "0" + (FlagTo + i).ToString() + "~" + "0" + (FlagTo + i + 1).ToString();
                                    SydeTiaLXList[i].LookupParameter("标记").Set(TagValue);
                                    // A "4" panel takes two consecutive numbers, so later panels
                                    // are shifted by one.
                                    FlagTo = FlagTo + 1;
                                }
                            }
                            tran1.Commit();


                        }
                        Transaction tran2 = new Transaction(doc, "SetHuiLiuXiangParameter_newValue");
                        tran2.Start();
                        tran2.Commit();

                        }
                                }
                        else if (Indexs.Count==0)
                                {
                                    Transaction trans5 = new Transaction(doc, "SetNoteNull");
                                    trans5.Start();
									// A box with no rows clears the tags of the panels that no row links.
									foreach (var SydeTia in List_AllSydeTia)
									{
										// Clears every panel whose id appears in no column-1 cell.
										// This runs once for each box that has no rows.
										if (!Enumerable.Range(1, xworkSheet.Dimension.Rows).Any(r => Convert.ToString(xworkSheet.Cells[r, 1].Value) == SydeTia.Id.ToString()))
											SydeTia.LookupParameter("标记").Set("");
									}




									trans5.Commit();
                                }
                    }
                        // Rows from 1 up to one before the last are checked. After a deletion, i
                        // is stepped back so that the row that moved up is checked again, e.g.
                        // deleting row 2 rechecks the new row 2.
                        for (int i = 1; i < xworkSheet.Dimension.Rows; i++)
                            {

                                object Column1 = xworkSheet.Cells[i, 1].Value;
                                object Column2 = xworkSheet.Cells[i, 2].Value;
                                object Column3 = xworkSheet.Cells[i, 3].Value;
                                if (Column1 == null || Column2 == null || Column3 == null)
                                {
                                    xworkSheet.DeleteRow(i);
                                    i = i - 1;

                                }
                            }
                        // Saving writes the cleaned sheet back to OpenExcelInfo. Tag changes in
                        // the model were already committed by their own transactions.
                        excelpackage.Save();
                        xworkSheet.Dispose();
                    }
					List<FamilyInstance> NoteList = new List<FamilyInstance>();
					// Panels are collected again after tagging, so their "标记" values reflect the
					// changes above.
					FilteredElementCollector notecollect = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
					foreach (Element w in notecollect)
					{
                        if ((w as FamilyInstance).Symbol.Name.Contains("光伏板"))
                        {
                            NoteList.Add(w as FamilyInstance);
                        }
                    }
					
					FilteredElementCollector Notecollector = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType));
					TextNoteType ElementTE = null;
					TextNoteType ProcessTE = null;
					bool AddProcessFlag = false;
					foreach(TextNoteType n in Notecollector)
                    {
						// The first type matching the label name is reused, and the loop stops
						// there.
						if (n.Name.Contains("光伏标记字体"))
						{
							AddProcessFlag = true;
							ProcessTE = n;
							break;
						}
						else if (n.Name.Contains("Arial") || ElementTE == null)
                        {
							ElementTE = n;
						}
                        else
                        {
							AddProcessFlag = false;
                        }
                    }
                    // The label type is duplicated from the last type whose name contains "Arial",
                    // or from the first type if none does.
                    if (AddProcessFlag == false)
                    {
						Transaction tranAP = new Transaction(doc, "CopyTextNoteType");
						tranAP.Start();
						// ElementTE can only be null if the document has no text types at all. The
						// new type's "文字大小" is set in Revit internal units.
						ProcessTE= ElementTE.Duplicate("光伏标记字体") as TextNoteType;
						ProcessTE.LookupParameter("文字大小").Set(0.02);
						tranAP.Commit();


					}

					List<TextNote> CollectTN = new List<TextNote>();
					FilteredElementCollector CollectorTN = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.TextNote));
					foreach (TextNote t in CollectorTN)
					{

						if (t.TextNoteType.Name.Contains("光伏标记字体"))
						{
							CollectTN.Add(t);
						}
					}

					// Notes of the label type were already removed by the earlier delete, so this
					// list is normally empty.
					if (CollectTN.Count > 0)
					{
						Transaction tran2 = new Transaction(doc, "DeleteTextNote");
						tran2.Start();
						for (int i = 0; i < CollectTN.Count; i++)
						{
							doc.Delete(CollectTN[i].Id);

						}
						tran2.Commit();
					}



					Transaction CreateTN = new Transaction(doc, "CreateTextNote");
					CreateTN.Start();
					if (NoteList.Count != 0)
					{
						foreach (FamilyInstance f in NoteList)
						{
							// Only panels with a non-empty "标记" value get a note.
							if (f.LookupParameter("标记").HasValue && f.LookupParameter("标记").AsString() != "")
							{
								// Each note is placed 0.2 internal units below the panel's
								// location point in the Y direction and uses the label type.
								var Org = (f.Location as LocationPoint).Point - new XYZ(0, 0.2, 0);
								TextNote.Create(doc, doc.ActiveView.Id, Org, f.LookupParameter("标记").AsString(),ProcessTE.Id);

							}
                        }
					}

					
					

					CreateTN.Commit();
				}
				catch (Exception x)
                {
					// Any exception thrown after the view check ends the command with its message.
					// Transactions committed before the failure stay in the model.
					message = x.Message;
					return Result.Failed;
                }
            }
            else
			{
				MessageBox.Show("请选择一个平面视图");
			}
            return Result.Succeeded;
		}
		/// <summary>
		/// Returns the smaller of the distances from OrgionPoint to the two given corners. Only the
		/// Min and Max corners are compared, not the nearest point of the box, e.g. distances 3 and
		/// 5 return 3.
		/// </summary>
		static double GetMinestIntoPoints(XYZ OrgionPoint, XYZ minCJ, XYZ maxCJ)
        {
			double MinResult = 0;
			var DistMin= minCJ.DistanceTo(OrgionPoint);
		
			var DistMax= maxCJ.DistanceTo(OrgionPoint);
			if (DistMin< DistMax)
			{
				MinResult = DistMin;
			}
            else
            {
				MinResult = DistMax;
            }
			return MinResult;

        }
	}
}
