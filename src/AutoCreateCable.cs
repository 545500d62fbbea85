/*
 * Revit external command that, in a 3D view, has the user pick a point, places a marker instance
 * there, and routes flex-duct cables from that marker. One cable goes to the nearest
 * "Ball_NiBianQi" instance and one to each of up to AllCount nearest instances whose type name
 * contains "光伏板" (called arrays in the comments here). A per-document Excel workbook, copied from
 * a template when missing, holds one row per link of array id, cable id and marker id. The rows
 * are read first, so arrays that already have a live cable are skipped and cables whose marker is
 * gone are deleted. Each array's cable path is built from the downward faces of its family's
 * solids, then dropped below the marker and run back up to it. Cable lengths are written to the
 * new marker, the workbook is updated, and every marker's numbered "连接光伏板" parameters are rebuilt
 * from it before incomplete rows are removed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PridaLor
{
    /// <summary>
    /// TransactionMode.Manual means Revit opens no transaction for the command, so every model
    /// change below starts and commits its own Transaction. Each one commits on its own, so an
    /// exception part way through leaves the changes already committed in the model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]

    class AutoCreateCable : IExternalCommand
    {
        /// <summary>
        /// Instances whose type name contains "光伏板". After the sort in Execute the list runs from
        /// nearest to farthest from the picked point, and only its first AllCount entries are
        /// considered for cables.
        /// </summary>
        public List<FamilyInstance> List_AllSydeTia = new List<FamilyInstance> { };
        /// <summary>
        /// Instances whose type name contains "Ball_NiBianQi". After sorting, nearest first, its
        /// first entry becomes NiBianQi.
        /// </summary>
        public List<FamilyInstance> List_AllNiBianQi = new List<FamilyInstance> { };
        public string RecorderPath = "C:\\ProgramData\\Autodesk\\Revit\\Addins\\2017\\LorlazaBuliding\\recorder.txt";
        /// <summary>
        /// Folder that is scanned for .xlsx files and in which the per-document workbook is created
        /// and opened. It ends with a slash because file names are appended to it by plain string
        /// concatenation.
        /// </summary>
        public string PathString = "C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/";
        /// <summary>
        /// Template workbook, copied to the per-document name when no workbook for the current
        /// document exists yet.
        /// </summary>
        public string FilePathString = "C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/光伏记录表.xlsx";
        /// <summary>
        /// First FamilySymbol whose name contains "Ball_JiXianXiang". It is used to place the
        /// marker at the picked point. It stays null if the project has no such type, and the
        /// placement step needs it.
        /// </summary>
        public FamilySymbol FamilySymbol_ShowBall = null;
        /// <summary>
        /// Id of the marker placed in this run. Its string form goes into sheet column 3 and into
        /// the "连接汇流箱" parameters of each new cable and array.
        /// </summary>
        public ElementId HuiLiuXiangID = null;
        /// <summary>
        /// Upper bound on how many of the nearest arrays are looked at per run. For example, with
        /// 40 arrays only the 16 nearest are considered, and with 10 arrays all 10 are.
        /// </summary>
        public Int32 AllCount = 16;
        public String NeedRecord = "";
        /// <summary>
        /// Full path of the workbook for the active document. It is set in the first step and
        /// reopened three more times later on.
        /// </summary>
        public String OpenExcelInfo = "";
        /// <summary>
        /// Bare file names (not paths) of every .xlsx found in PathString. They are used only to
        /// test whether the document's workbook already exists.
        /// </summary>
        public List<String> LiYongXiShuExcel = new List<String> { };
        /// <summary>
        /// One entry per sheet row from row 2 on, read once before any cable is made. Later writes
        /// to the workbook do not update this list, so checks against it see the sheet as it was at
        /// the start.
        /// </summary>
        public List<SydeTiaAndCableClass>SydeTiaAndClass_List=new List<SydeTiaAndCableClass>  { };
        /// <summary>
        /// Nearest NiBianQi instance after sorting, the end point of the single cable drawn from
        /// the marker.
        /// </summary>
        public FamilyInstance NiBianQi = null;

        /// <summary>
        /// Runs the whole job in one pass and returns Succeeded whenever nothing throws. The order
        /// of steps matters: workbook rows are read before the marker exists, the marker id must
        /// exist before any cable parameter or sheet row is written, and the workbook is reopened
        /// after all cables exist so every marker can be rebuilt from it.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            #region 文件关联excel
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Everything below, including the point pick and the bounding boxes taken in
            // doc.ActiveView, runs only in a 3D view. Any other view falls through to the message
            // at the end.
            if (doc.ActiveView.ViewType == ViewType.ThreeD)
            {
                DirectoryInfo folder = new DirectoryInfo(PathString);
                foreach (FileInfo file in folder.GetFiles())
                {
                    // Matches any file whose full path contains ".xlsx" but stores only its name,
                    // so the later Contains check compares bare names.
                    if ((file.Name != null) && (file.FullName.Contains(".xlsx")))
                    {
                        try
                        {
                            LiYongXiShuExcel.Add(file.Name);
                        }
                        catch { }
                    }
                }
                // The workbook name is the document title cut at its first dot. For example, the
                // title "Site.rvt" gives "Site.xlsx", and "Site.v2.rvt" also gives "Site.xlsx".
                String needExcel = doc.Title.Split('.')[0] + ".xlsx";
                bool Finded=LiYongXiShuExcel.Contains(needExcel);
                if (Finded!=true)
                {
                    // The template is copied, not moved, so it stays in place for the next new
                    // document. CopyTo without overwrite is reached only when the name was not
                    // found above.
                    FileInfo RecoderFile = new FileInfo(FilePathString);
                    RecoderFile.CopyTo(PathString + doc.Title.Split('.')[0] + ".xlsx");
                    OpenExcelInfo = PathString + doc.Title.Split('.')[0] + ".xlsx";
                }
                else
                {
                    // When the workbook exists, it and its rows are reused as they are. The
                    // message only reports that it was found.
                    OpenExcelInfo = PathString + doc.Title.Split('.')[0] + ".xlsx";
                    System.Windows.Forms.MessageBox.Show( "find");
                }
                #endregion

                #region 获取所有PanelPV001的支架
                // Walks every FamilyInstance in the document. The match is a substring test on the
                // type name, so any type whose name contains "光伏板" counts as an array.
                FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
                foreach (Element ele in collector)
                {
                    if ((ele as FamilyInstance).Symbol.Name.Contains("光伏板"))
                    {
                        List_AllSydeTia.Add(ele as FamilyInstance);
                    }
                }
                #endregion

                #region 获取所有逆变器
                // A second full pass over the same class, this time collecting instances whose
                // type name contains "Ball_NiBianQi".
                FilteredElementCollector collector_2 = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
                foreach (Element ele2 in collector_2)
                {
                    if ((ele2 as FamilyInstance).Symbol.Name.Contains("Ball_NiBianQi"))
                    {
                        List_AllNiBianQi.Add(ele2 as FamilyInstance);
                    }
                }
                #endregion

                #region 获取所有记录的光伏板和汇流箱信息
                FileInfo Newfile = new FileInfo(OpenExcelInfo);
                // Reads the stored links: column 1 is the array id, column 2 the cable id and
                // column 3 the marker id, all as text. Row 1 is skipped as the header, and
                // Dimension.Rows is used as the last row index.
                using (ExcelPackage excelPackage = new ExcelPackage(Newfile))
                {
                    ExcelWorkbook excelWorkbook = excelPackage.Workbook;
                    ExcelWorksheet excelWorksheet = excelWorkbook.Worksheets[1];

                    int rowNumber2 = excelWorksheet.Dimension.End.Row;
                    if (excelWorksheet.Dimension.Rows >= 2)
                    {

                        for (int i = 2; i <= excelWorksheet.Dimension.Rows; i++)
                        {
                            SydeTiaAndCableClass newAdd = new SydeTiaAndCableClass();
                            // Value.ToString() needs all three cells filled in every row of the
                            // range that is read.
                            newAdd.SydeTiaBanID =excelWorksheet.Cells[i, 1].Value.ToString();
                            newAdd.CableID= excelWorksheet.Cells[i, 2].Value.ToString();
                            newAdd.HuiLiuXiangID= excelWorksheet.Cells[i, 3].Value.ToString();
                            SydeTiaAndClass_List.Add(newAdd);
                        }
                    }
                    excelPackage.Dispose();
                }

                #endregion
                #region 获取标记球的族类型
                // Takes the first matching symbol in collector order. If several types match,
                // which one is used depends on that order.
                FilteredElementCollector collector_3 = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol));
                foreach (Element eles in collector_3)
                {
                    if ((eles as FamilySymbol).Name.Contains("Ball_JiXianXiang"))
                    {
                        FamilySymbol_ShowBall = eles as FamilySymbol;
                        break;
                    }
                }
                #endregion

                #region 软管
                FlexDuctType flexDuctTypeInView = null;
                MEPSystemType mepsystemtypeNew = null;
                    //获取已经有的软管类型
                    ElementClassFilter ductFilter = new ElementClassFilter(typeof(FlexDuctType));
                    FilteredElementCollector allTypes = new FilteredElementCollector(doc);
                    IEnumerable<Element> result = allTypes.WherePasses(ductFilter);

                    // Looks for an existing flex duct type whose name contains "电缆". The first
                    // match is used for the NiBianQi cable and for every array cable.
                    foreach (FlexDuctType fdtInView in result)
                    {
                        if (fdtInView.Name.Contains("电缆"))
                        {
                            flexDuctTypeInView = fdtInView;
                            break;
                        }
                    }
                    // If no such type exists, the first type whose name contains "软管 - 圆形" is
                    // duplicated under the name "电缆" in its own transaction, so later runs find it
                    // in the loop above. If neither type exists, flexDuctTypeInView stays null,
                    // and cable creation needs it.
                    if (flexDuctTypeInView == null)
                    {
                        foreach (FlexDuctType fdt in result)
                        {
                            if (fdt.Name.Contains("软管 - 圆形"))
                            {
                                Transaction trans = new Transaction(doc, "createflexducttype");
                                trans.Start();
                                flexDuctTypeInView = fdt.Duplicate("电缆") as FlexDuctType;
                                trans.Commit();
                                break;
                            }
                        }
                    }
                    // Same pattern for the system type: the first MechanicalSystemType whose name
                    // contains "电缆敷设" is used.
                    ElementClassFilter mepSytemFilter = new ElementClassFilter(typeof(MechanicalSystemType));
                    FilteredElementCollector mepSytemAllTypes = new FilteredElementCollector(doc);
                    IEnumerable<Element> resultMepSystem = mepSytemAllTypes.WherePasses(mepSytemFilter);
                    foreach (MEPSystemType mepsystemtype in resultMepSystem)
                    {
                        if (mepsystemtype.Name.Contains("电缆敷设"))
                        {
                            mepsystemtypeNew = mepsystemtype;

                            break;
                        }
                    }
                    // If no "电缆敷设" system type exists, the first duct system type found is
                    // duplicated under that name.
                    if (mepsystemtypeNew == null)
                    {
                        // The loop body ends in break, so at most one duplicate is made, and it is
                        // committed at once.
                        foreach (MEPSystemType mepsystemtype in resultMepSystem)
                        {
                            Transaction transMepSystemNew = new Transaction(doc, "Mepsystemtype");
                            transMepSystemNew.Start();
                            mepsystemtypeNew = mepsystemtype.Duplicate("电缆敷设") as MEPSystemType;
                            transMepSystemNew.Commit();
                            break;
                        }
                    }
                #endregion

                #region 创建新的电缆线路

                #region 选择标高
                // Takes the first Level in collector order as the host level for the marker and
                // every flex duct. The level is not chosen by elevation.
                ElementClassFilter levelFilter = new ElementClassFilter(typeof(Level));
                FilteredElementCollector level_all = new FilteredElementCollector(doc);
                IEnumerable<Element> level_result = level_all.WherePasses(levelFilter);
                List<Element> list_level = level_result.ToList<Element>();
                Level level_to_select = list_level[0] as Level;
                #endregion

                #region 放置标记球
                Selection sel = commandData.Application.ActiveUIDocument.Selection;
                // PickObject with PointOnElement makes the user click a point on an element.
                // GlobalPoint is that point in model coordinates, and it is where every cable
                // starts. Cancelling the pick throws before the marker is placed.
                XYZ WhereIsPut = sel.PickObject(ObjectType.PointOnElement).GlobalPoint;
                Transaction trans_2 = new Transaction(doc, "PutOneJiXianXiang");
                trans_2.Start();
                // Activate is needed before a symbol with no placed instances can be used by
                // NewFamilyInstance. It is called inside the transaction because it may change the
                // document.
                FamilySymbol_ShowBall.Activate();
                FamilyInstance instance_1 = doc.Create.NewFamilyInstance(WhereIsPut, FamilySymbol_ShowBall, level_to_select, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                // The marker id is captured here and reused for every cable parameter and sheet
                // row written later in this run.
                HuiLiuXiangID = instance_1.Id;
                trans_2.Commit();
                #endregion

                #region 将光伏厂按距离标记球位置内小外大进行排序
                // Bubble sort, ascending by GetMinestIntoPoints from the picked point to each
                // instance's bounding box in the active view. Each pass moves the farthest
                // remaining instance to the end. For example, distances [7, 3, 5] become [3, 5,
                // 7].
                if (List_AllNiBianQi.Count > 1)
                {
                    for (int i = 0; i < List_AllNiBianQi.Count - 1; i++)//i表示行；  
                    {
                        for (int j = 0; j < List_AllNiBianQi.Count - 1 - i; j++)
                        {

                            // Only the two box corners, Min and Max, are measured, not the nearest
                            // point of the box. Both are looked up again on every comparison.
                            XYZ MinNiBianQi_di = List_AllNiBianQi[j].get_BoundingBox(doc.ActiveView).Min;
                            XYZ MinNiBianQi_gao = List_AllNiBianQi[j].get_BoundingBox(doc.ActiveView).Max;
                            double MinestJulLi = GetMinestIntoPoints(WhereIsPut, MinNiBianQi_di, MinNiBianQi_gao);

                            XYZ MinNiBianQi_Next_di = List_AllNiBianQi[j + 1].get_BoundingBox(doc.ActiveView).Min;
                            XYZ MinNiBianQi_Next_gao = List_AllNiBianQi[j + 1].get_BoundingBox(doc.ActiveView).Max;
                            double MinestJulLi_Next = GetMinestIntoPoints(WhereIsPut, MinNiBianQi_Next_di, MinNiBianQi_Next_gao);
                            if (MinestJulLi > MinestJulLi_Next)
                            {
                                FamilyInstance temp;
                                temp = List_AllNiBianQi[j + 1];
                                List_AllNiBianQi[j + 1] = List_AllNiBianQi[j];
                                List_AllNiBianQi[j] = temp;
                            }
                        }
                    }
                }

                // Requires at least one NiBianQi instance. After sorting, index 0 is the one whose
                // nearer box corner is closest to the pick.
                NiBianQi = List_AllNiBianQi[0];
                // The same bubble sort for the arrays. With zero or one array the outer loop does
                // not run.
                for (int i = 0; i < List_AllSydeTia.Count - 1; i++)//i表示行；  
                {
                    for (int j = 0; j < List_AllSydeTia.Count - 1 - i; j++)
                    {

                        XYZ Min_di = List_AllSydeTia[j].get_BoundingBox(doc.ActiveView).Min;
                        XYZ Min_gao = List_AllSydeTia[j].get_BoundingBox(doc.ActiveView).Max;
                        double MinestJulLi = GetMinestIntoPoints(WhereIsPut, Min_di, Min_gao);

                        XYZ Min_Next_di = List_AllSydeTia[j + 1].get_BoundingBox(doc.ActiveView).Min;
                        XYZ Min_Next_gao = List_AllSydeTia[j + 1].get_BoundingBox(doc.ActiveView).Max;
                        double MinestJulLi_Next = GetMinestIntoPoints(WhereIsPut, Min_Next_di, Min_Next_gao);
                        if (MinestJulLi > MinestJulLi_Next)
                        {
                            FamilyInstance temp;
                            temp = List_AllSydeTia[j + 1];
                            List_AllSydeTia[j + 1] = List_AllSydeTia[j];
                            List_AllSydeTia[j] = temp;
                        }
                    }
                }
                #endregion

                #region 放置电缆
                    // The NiBianQi cable drops 10 feet below the pick, runs at that depth to
                    // NiBianQi's Y, heads to a point 10 feet below NiBianQi and rises to it. Revit
                    // lengths are in feet.
                    double LenOfNiBianQi = 0;
                    XYZ NiBianQi_Point = (NiBianQi.Location as LocationPoint).Point;
                    XYZ NewBallPoint = new XYZ(WhereIsPut.X, WhereIsPut.Y, WhereIsPut.Z - 10);
                    // NewPoint keeps the picked X and the drop depth but takes NiBianQi's Y. For
                    // example, a pick at (0,0,20) and NiBianQi at (50,30,5) give NewBallPoint
                    // (0,0,10), NewPoint (0,30,10) and newpoint2 (50,30,-5).
                    XYZ NewPoint = new XYZ(WhereIsPut.X, NiBianQi_Point.Y, NewBallPoint.Z);

                    Line ball_to_newpoint = Line.CreateBound(WhereIsPut, NewBallPoint);
                    // Evaluate with normalized true treats 0 as the start of the line and 1 as its
                    // end, so 0.9 is 90 percent of the way. With the numbers above, this point is
                    // (0,0,11). Points at 0.1 and 0.9 of each leg place two points near every
                    // corner of the route.
                    XYZ ball_to_newpoint_point1 = ball_to_newpoint.Evaluate(0.9, true);

                    Line newball_to_newpoint = Line.CreateBound(NewBallPoint, NewPoint);
                    XYZ newball_to_newpoint_point1 = newball_to_newpoint.Evaluate(0.1, true);
                    XYZ newball_to_newpoint_point2 = newball_to_newpoint.Evaluate(0.9, true);

                    XYZ newpoint2 = NiBianQi_Point - new XYZ(0, 0, 10);
                    Line newpoint_to_newpoint2 = Line.CreateBound(NewPoint, newpoint2);
                    XYZ newpoint_to_newpoint2_point1 = newpoint_to_newpoint2.Evaluate(0.1, true);
                    XYZ newpoint_to_newpoint2_point2 = newpoint_to_newpoint2.Evaluate(0.9, true);

                    Line newpoint2_to_niblanqi = Line.CreateBound(newpoint2, NiBianQi_Point);
                    XYZ newpoint2_to_niblanqi_point1 = newpoint2_to_niblanqi.Evaluate(0.1, true);

                    // Eleven points in route order. FlexDuct.Create runs the duct through them in
                    // this order.
                    List<XYZ> CableList = new List<XYZ>();
                    CableList.Add(WhereIsPut);
                    CableList.Add(ball_to_newpoint_point1);//先向标记球向下弯曲
                    CableList.Add(NewBallPoint);
                    CableList.Add(newball_to_newpoint_point1);//再向逆变器方向走
                    CableList.Add(newball_to_newpoint_point2);
                    CableList.Add(NewPoint);
                    CableList.Add(newpoint_to_newpoint2_point1);//再向上爬
                    CableList.Add(newpoint_to_newpoint2_point2);
                    CableList.Add(newpoint2);
                    CableList.Add(newpoint2_to_niblanqi_point1);
                    CableList.Add(NiBianQi_Point);

                    Transaction trans_Cable = new Transaction(doc, "CreatNewFlexDuct");
                    trans_Cable.Start();

                    // The start tangent points from the first point to the second, and the end
                    // tangent from the second-to-last point to the last. So the duct leaves the
                    // pick heading straight down and reaches NiBianQi moving straight up.
                    XYZ changfang1 = CableList[1] - CableList[0];
                    XYZ changfang2 = CableList[CableList.Count - 1] - CableList[CableList.Count - 2];
                    FlexDuct flexDuct = FlexDuct.Create(doc, mepsystemtypeNew.Id, flexDuctTypeInView.Id, level_to_select.Id, changfang1
                        , changfang2, CableList);
                    trans_Cable.Commit();
                    // The length is read after commit from the display string of "长度", so the
                    // number is in the project's display length units. Array cables are read the
                    // same way, so all totals share one unit.
                    LenOfNiBianQi = Convert.ToDouble(flexDuct.LookupParameter("长度").AsValueString());
                    #endregion
                #endregion

                #region 放置电缆光伏板
                // Sums the lengths of array cables made in this run. Arrays skipped because they
                // already have a live cable add nothing.
                double AllCableLenth = 0;
                int NumberOfCount = 0;
                // NumberOfCount is the smaller of the array count and AllCount. For example, 40
                // arrays give 16, and 9 arrays give 9.
                if (List_AllSydeTia.Count > AllCount)
                {
                    NumberOfCount = AllCount;
                }
                else
                {
                    NumberOfCount = List_AllSydeTia.Count;
                }
                // Cleanup before routing. For every loaded row whose marker id no longer resolves
                // to an element, the cable named in that row is deleted if it still exists, each
                // deletion in its own transaction. Ids stored as text are parsed with
                // Convert.ToInt32, and the sheet rows themselves are left unchanged here.
                for(int a=0;a<SydeTiaAndClass_List.Count();a++)
                {
                    ElementId elementidHuiLiuXiang = new ElementId(Convert.ToInt32(SydeTiaAndClass_List[a].HuiLiuXiangID));
                    if (doc.GetElement(elementidHuiLiuXiang) == null)
                    {
                        object elementidCableid = new ElementId(Convert.ToInt32(SydeTiaAndClass_List[a].CableID));
                        
                        if (doc.GetElement(elementidCableid as ElementId) != null)
                        {
                            Transaction transNull = new Transaction(doc, "Delete");
                            transNull.Start();
                            doc.Delete(elementidCableid as ElementId);
                            transNull.Commit();
                        };
                    }
                    
                }
                // These hold values parsed from the current array's family name. They are declared
                // outside the loop, so a family whose last segment starts with neither "2" nor "4"
                // keeps the previous array's values, or 0 for the first array.
                int pairow = 0;
                int painum = 0;
                int SydeTiaLeft = 0;
                int SydeTiaRight = 0;
                for (int i = 0; i < NumberOfCount; i++)//List_AllSydeTia.Count的数量是光伏板的数量
                {
                    
                    string dirction = "";
                    //设置接驳点的长度
                    XYZ xiangliang = (List_AllSydeTia[i].Location as LocationPoint).Point - WhereIsPut;
                    //判断光伏板的族是几排
                    string paiNumberReal = List_AllSydeTia[i].Symbol.Family.Name;
                    // The last '_' segment of the family name is split into its first character
                    // and the rest. For example, a last segment "418" gives paiNum "4" and paiNum2
                    // "18".
                    List<string> paiNumberSplit = paiNumberReal.Split('_').ToList<string>();
                    string paiNum = paiNumberSplit[paiNumberSplit.Count - 1].Substring(0, 1);
                    string paiNum2 = paiNumberSplit[paiNumberSplit.Count - 1].Substring(1, paiNumberSplit[paiNumberSplit.Count - 1].Length - 1);
                    // For "2": pairow is 2, painum comes from paiNum2, SydeTiaLeft is 0 and
                    // SydeTiaRight is painum. For example, "212" gives 2, 12, 0 and 12.
                    if (paiNum == "2")
                    {
                        pairow = Convert.ToInt16(paiNum);
                        painum = Convert.ToInt16(paiNum2);
                        SydeTiaLeft = 0;
                        SydeTiaRight = painum;
                    }
                    // For "4": SydeTiaLeft is painum times 3 and SydeTiaRight is painum times 4.
                    // For example, "418" gives pairow 4, painum 18, 54 and 72. pairow is what
                    // later picks which solids are read.
                    if (paiNum == "4")
                    {
                        pairow = Convert.ToInt16(paiNum);
                        painum = Convert.ToInt16(paiNum2);
                        SydeTiaLeft = Convert.ToInt16(paiNum2) * (Convert.ToInt16(paiNum) - 1);
                        SydeTiaRight = Convert.ToInt16(paiNum2) * Convert.ToInt16(paiNum);
                    }

                    //判断
                    ElementId sydeTiaId = List_AllSydeTia[i].Id;
                    // haveCable ends up true only when a sheet row for this array names a cable
                    // that still exists. Only the first row whose array id equals this id is
                    // looked at.
                    Boolean haveCable = false;
                    // Ids are compared as text, so the sheet cell must equal ElementId.ToString()
                    // exactly, the bare integer.
                    for (int a = 0; a < SydeTiaAndClass_List.Count(); a++)
                    {
                        if (SydeTiaAndClass_List[a].SydeTiaBanID == sydeTiaId.ToString())
                        {
                            ElementId CheckElementId = new ElementId(Convert.ToInt32(SydeTiaAndClass_List[a].CableID));
                            Autodesk.Revit.DB.Element CheckElementCable = doc.GetElement(CheckElementId);
                            if (CheckElementCable == null)
                            {
                                haveCable = false;
                            }
                            else
                            {
                                haveCable = true;
                            }
                            break;
                        }
                        // Reset after each row that does not match. The break above ends the loop
                        // on a match, so this line never undoes a match.
                        haveCable = false;
                    }
                    // Only arrays without a live recorded cable get a new cable. An array whose
                    // recorded cable still exists is left alone and adds nothing to AllCableLenth.
                    if (haveCable==false)
                    {
                        #region 判断
                        // The side is chosen by the sign of X in the vector from the pick to the
                        // array's location point. An X of exactly 0 leaves dirction empty, and
                        // then neither the left nor the right branch below adds points.
                        if (xiangliang.X > 0)
                        {
                            dirction = "right";
                        }
                        if (xiangliang.X < 0)
                        {
                            dirction = "left";
                        }
                        #endregion

                        // list_Cable2 collects points from faces that pass the higher origin-Y
                        // test and list_Cable3 points from the others. list_Cable4 is the final
                        // route assembled from both.
                        List<XYZ> list_Cable2 = new List<XYZ> { };
                        List<XYZ> list_Cable3 = new List<XYZ> { };
                        List<XYZ> list_Cable4 = new List<XYZ> { };
                        #region 走线
                        Autodesk.Revit.DB.BoundingBoxXYZ List_AllSydeTia_BBox = List_AllSydeTia[i].get_BoundingBox(doc.ActiveView);
                        // DuCang_1 is the fourth '_' segment of the family name read as a number;
                        // for example, "A_B_C_2000_418" gives 2000. Below it is divided by 304.8,
                        // which converts millimetres to Revit's feet, so 2000 becomes about 6.56
                        // feet.
                        double DuCang_1 = Convert.ToDouble(List_AllSydeTia[i].Symbol.Family.Name.Split('_')[3]);
                        XYZ Sydetia_locationpoint = (List_AllSydeTia[i].Location as LocationPoint).Point;
                        XYZ Sydetia_locationpoint_bbox_max = List_AllSydeTia_BBox.Max;
                        List<GeometryObject> List_AllSydeTia_BBox_Object = new List<GeometryObject> { };
                        Autodesk.Revit.DB.Options option = new Autodesk.Revit.DB.Options();
                        // The solids come from GetSymbolGeometry, so their coordinates are in the
                        // family's own space until GetTransform().OfPoint maps each chosen point
                        // into the model.
                        option.ComputeReferences = true;
                        GeometryElement ge_test = List_AllSydeTia[i].get_Geometry(option);
                        // Only solids with faces found inside GeometryInstance objects are kept,
                        // in the order Revit returns them. The pairow index tests below depend on
                        // that order.
                        foreach (GeometryObject obj in ge_test)
                        {
                            if (obj.GetType() == typeof(GeometryInstance))
                            {
                                foreach (GeometryObject obj_2 in ((GeometryInstance)obj).GetSymbolGeometry())
                                {
                                    if (obj_2 != null && ((Solid)obj_2).Faces.Size > 0)
                                    {
                                        List_AllSydeTia_BBox_Object.Add(obj_2);
                                    }
                                }
                            }
                        }
                        PlanarFace DangQianPlaner = null;
                        PlanarFace DangQianPlaner2 = null;
                        // Only the end solids are read: indices 0 and pairow-1 in the first test,
                        // and Count-1 and Count-pairow in the second. For example, with pairow 4
                        // and 72 solids these are 0, 3, 71 and 68.
                        for (int a = 0; a < List_AllSydeTia_BBox_Object.Count; a++)
                        {
                            if (a == 0 || a == pairow - 1)
                            {
                                if ((List_AllSydeTia_BBox_Object[a] as Solid) != null && ((Solid)List_AllSydeTia_BBox_Object[a]).Faces.Size > 0)
                                {
                                    foreach (Face f in ((Solid)List_AllSydeTia_BBox_Object[a]).Faces)
                                    {

                                        // A face qualifies when its area exceeds 5 square feet and
                                        // its normal points down. |-1 - Z| < 0.6 holds for Z below
                                        // -0.4, so only faces within about 66 degrees of straight
                                        // down pass.
                                        if (f.Area > 5 && Math.Abs(-1 - (f as PlanarFace).FaceNormal.Z) < 0.6)
                                        {
                                            DangQianPlaner = f as PlanarFace;
                                            // Faces whose origin Y plus 0.2 reaches three quarters
                                            // of DuCang_1 in feet go to list_Cable2, and the rest
                                            // go to list_Cable3. For example, DuCang_1 2000 gives
                                            // a threshold of 2000/2/304.8 + 2000/4/304.8, about
                                            // 4.92 feet.
                                            if (DangQianPlaner.Origin.Y+.2 >= DuCang_1 / 2 / 304.8f + (DuCang_1 / 4 / 304.8f))
                                            {
                                                #region logistics
                                                //立式
                                                XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                                XYZ Index2 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];

                                                XYZ Index4 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                                XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                                // Needs at least four triangulation vertices. When
                                                // vertex 0 is more than 0.1 feet from the face
                                                // origin, points are taken on edges 0→1 and 3→2;
                                                // when it is nearer, on edges 3→0 and 2→1. A
                                                // distance of exactly 0.1 matches neither test and
                                                // adds nothing.
                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) > 0.1)
                                                {
                                                    Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                                    trans_Cable_21.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index1, Index2);
                                                    // Parameter 0.1 puts each point a tenth of the way
                                                    // along its edge, near the edge's first vertex. Each
                                                    // point is then mapped into model space and lowered
                                                    // 0.1 feet below the face.
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.1, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index4, Index3);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.1, true);
                                                    trans_Cable_21.Commit();
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }

                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) < 0.1)
                                                {
                                                    Transaction trans_Cable_22 = new Transaction(doc, "createline");
                                                    trans_Cable_22.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index4, Index1);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.1, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index3, Index2);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.1, true);
                                                    trans_Cable_22.Commit();
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                // The same edge choice for the lower faces, but at
                                                // parameter 0.9, near the far end of each edge, and
                                                // the points go to list_Cable3.
                                                XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                                XYZ Index2 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];

                                                XYZ Index4 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                                XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) > 0.1)
                                                {
                                                    Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                                    trans_Cable_21.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index1, Index2);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.9, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index4, Index3);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.9, true);
                                                    trans_Cable_21.Commit();
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }

                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) < 0.1)
                                                {
                                                    Transaction trans_Cable_22 = new Transaction(doc, "createline");
                                                    trans_Cable_22.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index4, Index1);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.9, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index3, Index2);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.9, true);
                                                    trans_Cable_22.Commit();
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The second test covers the solids at the far end of the list. A
                            // solid that meets both tests is read twice; for example, with pairow
                            // 2 and two solids, both solids add their points twice.
                            if (a == List_AllSydeTia_BBox_Object.Count - 1 || a == List_AllSydeTia_BBox_Object.Count - pairow)
                            {
                                if ((List_AllSydeTia_BBox_Object[a] as Solid) != null && ((Solid)List_AllSydeTia_BBox_Object[a]).Faces.Size > 0)
                                {
                                    foreach (Face f in ((Solid)List_AllSydeTia_BBox_Object[a]).Faces)
                                    {
                                        if (f.Area > 5 && Math.Abs(-1 - (f as PlanarFace).FaceNormal.Z) < 0.6)
                                        {
                                            DangQianPlaner = f as PlanarFace;
                                            // Uses the same three-quarter threshold and the same
                                            // edge rules as the first test.
                                            if (DangQianPlaner.Origin.Y + 0.2 >= DuCang_1 / 2 / 304.8f + (DuCang_1 / 4 / 304.8f))
                                            {
                                                #region logictics
                                                //立式
                                                XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                                XYZ Index2 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];

                                                XYZ Index4 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                                XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) > 0.1)
                                                {
                                                    Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                                    trans_Cable_21.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index1, Index2);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.1, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index4, Index3);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.1, true);
                                                    trans_Cable_21.Commit();
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }

                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) < 0.1)
                                                {
                                                    Transaction trans_Cable_22 = new Transaction(doc, "createline");
                                                    trans_Cable_22.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index4, Index1);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.1, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index3, Index2);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.1, true);
                                                    trans_Cable_22.Commit();
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable2.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                #endregion
                                                }
                                            }
                                            else
                                            {
                                                #region logdcties
                                                XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                                XYZ Index2 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];

                                                XYZ Index4 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                                XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) > 0.1)
                                                {
                                                    Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                                    trans_Cable_21.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index1, Index2);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.9, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index4, Index3);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.9, true);
                                                    trans_Cable_21.Commit();
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }

                                                if (Math.Abs(DangQianPlaner.Origin.DistanceTo(Index1)) < 0.1)
                                                {
                                                    Transaction trans_Cable_22 = new Transaction(doc, "createline");
                                                    trans_Cable_22.Start();
                                                    Line newCablePointLeftBottom = Line.CreateBound(Index4, Index1);
                                                    XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.9, true);
                                                    Line newCablePointRightBottom = Line.CreateBound(Index3, Index2);
                                                    XYZ newCablePointRightPoint1 = newCablePointRightBottom.Evaluate(0.9, true);
                                                    trans_Cable_22.Commit();
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1));
                                                    list_Cable3.Add(List_AllSydeTia[i].GetTransform().OfPoint(newCablePointRightPoint1) - new XYZ(0, 0, 0.1));
                                                }
                                                #endregion
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Left side: the last point of list_Cable2 or list_Cable3 is replaced by
                        // the midpoint of a face diagonal, vertices 0→2 for faces above the
                        // threshold and 1→3 for the others. This threshold is only
                        // DuCang_1/2/304.8, lower than the three-quarter one above.
                        if (dirction == "left")
                        {
                            foreach (Face f in (List_AllSydeTia_BBox_Object[List_AllSydeTia_BBox_Object.Count - pairow] as Solid).Faces)
                            {
                                if (f.Area > 5 && Math.Abs(-1 - (f as PlanarFace).FaceNormal.Z) < 0.6)
                                {
                                    DangQianPlaner = f as PlanarFace;
                                    if (DangQianPlaner.Origin.Y + 0.2 >= DuCang_1 / 2 / 304.8f)
                                    {
                                        //立式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                        XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index3);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        // Overwrites index Count-1, so list_Cable2 must already
                                        // hold a point from the solid loop above.
                                        list_Cable2[list_Cable2.Count - 1] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                    else
                                    {
                                        //卧式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];
                                        XYZ Index4 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index4);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable3[list_Cable3.Count - 1] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                }
                            }

                            // The same replacement from the last solid. Where both solids feed the
                            // same list, this pass runs second, so its midpoint is the one kept.
                            foreach (Face f in (List_AllSydeTia_BBox_Object[List_AllSydeTia_BBox_Object.Count - 1] as Solid).Faces)
                            {
                                if (f.Area > 5 && Math.Abs(-1 - (f as PlanarFace).FaceNormal.Z) < 0.6)
                                {
                                    DangQianPlaner = f as PlanarFace;
                                    if (DangQianPlaner.Origin.Y + 0.2 >= DuCang_1 / 2 / 304.8f)
                                    {
                                        //立式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                        XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index3);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable2[list_Cable2.Count - 1] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                    else
                                    {
                                        //卧式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];

                                        XYZ Index4 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index4);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable3[list_Cable3.Count - 1] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                }
                            }
                            // Left route: list_Cable2 forward, then list_Cable3 backward. After
                            // list_Cable2[1], points at 0.3, 0.6, 0.75 and 0.95 of the way toward
                            // list_Cable2[Count-2] are inserted; from X 0 to X 20 they fall at 6,
                            // 12, 15 and 19.
                            list_Cable4.Clear();
                            for (int Number22 = 0; Number22 < list_Cable2.Count; Number22++)
                            {
                                if (Number22 == 1)
                                {
                                    list_Cable4.Add(list_Cable2[Number22]);
                                    Transaction transCableChange_2 = new Transaction(doc, "ts");
                                    transCableChange_2.Start();
                                    Line line_9 = Line.CreateBound(list_Cable2[1], list_Cable2[list_Cable2.Count - 2]);
                                    list_Cable4.Add(line_9.Evaluate(0.3, true));
                                    list_Cable4.Add(line_9.Evaluate(0.6, true));
                                    list_Cable4.Add(line_9.Evaluate(0.75, true));
                                    list_Cable4.Add(line_9.Evaluate(0.95, true));
                                    transCableChange_2.Commit();
                                }
                                else
                                {
                                    list_Cable4.Add(list_Cable2[Number22]);
                                }
                            }
                            // list_Cable3 is walked from its end. After list_Cable3[Count-2] come
                            // points at 0.08, 0.15, 0.525 and 0.75 of the way toward
                            // list_Cable3[1]. Index 0 is tested first, so when Count is 2 the
                            // index-0 branch handles it.
                            for (int Number3 = list_Cable3.Count - 1; Number3 >= 0; Number3--)
                            {
                                // At index 0, points at 0.5, 0.9 and 0.95 from list_Cable3[1]
                                // toward list_Cable3[0] come before list_Cable3[0] itself.
                                if (Number3 == 0)
                                {
                                    Transaction transCableChange_3 = new Transaction(doc, "ts");
                                    transCableChange_3.Start();
                                    Line line_11 = Line.CreateBound(list_Cable3[1], list_Cable3[0]);
                                    list_Cable4.Add(line_11.Evaluate(0.5, true));
                                    list_Cable4.Add(line_11.Evaluate(0.9, true));
                                    list_Cable4.Add(line_11.Evaluate(0.95, true));
                                    transCableChange_3.Commit();
                                    list_Cable4.Add(list_Cable3[Number3]);
                                }
                                else if (Number3 == list_Cable3.Count - 2)
                                {
                                    list_Cable4.Add(list_Cable3[Number3]);
                                    Transaction transCableChange_2 = new Transaction(doc, "ts");
                                    transCableChange_2.Start();
                                    Line line_12 = Line.CreateBound(list_Cable3[list_Cable3.Count - 2], list_Cable3[1]);
                                    list_Cable4.Add(line_12.Evaluate(0.08, true));
                                    list_Cable4.Add(line_12.Evaluate(0.15, true));
                                    list_Cable4.Add(line_12.Evaluate(0.525, true));
                                    list_Cable4.Add(line_12.Evaluate(0.75, true));
                                    transCableChange_2.Commit();
                                }
                                else
                                {
                                    list_Cable4.Add(list_Cable3[Number3]);
                                }
                            }
                        }
                        // The right side mirrors the left: solid pairow-1 and then solid 0 replace
                        // the first point of list_Cable2 or list_Cable3 with a diagonal midpoint.
                        // The normal test here is |-1 - Z| < 0.3, so only faces within about 46
                        // degrees of straight down qualify.
                        if (dirction == "right")
                        {
                            foreach (Face f in (List_AllSydeTia_BBox_Object[pairow - 1] as Solid).Faces)
                            {
                                if (f.Area > 5 && Math.Abs(-1 - (f as PlanarFace).FaceNormal.Z) < 0.3)
                                {
                                    DangQianPlaner = f as PlanarFace;
                                    if (DangQianPlaner.Origin.Y + 0.2 >= DuCang_1 / 2 / 304.8f)
                                    {
                                        //立式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                        XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index3);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable2[0] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                    else
                                    {
                                        //卧式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];
                                        XYZ Index2 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index2);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable3[0] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                }
                            }
                            // Solid 0 runs second, so where both solids feed the same list, its
                            // midpoint is the one kept at index 0.
                            foreach (Face f in (List_AllSydeTia_BBox_Object[0] as Solid).Faces)
                            {
                                if (f.Area > 5 && Math.Abs(-1 - (f as PlanarFace).FaceNormal.Z) < 0.3)
                                {
                                    DangQianPlaner = f as PlanarFace;
                                    if (DangQianPlaner.Origin.Y + 0.2 >= DuCang_1 / 2 / 304.8f)
                                    {
                                        //立式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[0];
                                        XYZ Index3 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[2];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index3);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable2[0] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                    else
                                    {
                                        //卧式
                                        XYZ Index1 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[1];
                                        XYZ Index2 = DangQianPlaner.Triangulate().Vertices.ToList<XYZ>()[3];
                                        Transaction trans_Cable_21 = new Transaction(doc, "createline");
                                        trans_Cable_21.Start();
                                        Line newCablePointLeftBottom = Line.CreateBound(Index1, Index2);
                                        XYZ newCablePointLeftPoint1 = newCablePointLeftBottom.Evaluate(0.5, true);
                                        trans_Cable_21.Commit();
                                        list_Cable3[0] = List_AllSydeTia[i].GetTransform().OfPoint(newCablePointLeftPoint1) - new XYZ(0, 0, 0.1);
                                    }
                                }
                            }

                            // Right route: list_Cable2 backward, then list_Cable3 forward. After
                            // list_Cable2[Count-2], points at 0.3, 0.6, 0.725 and 0.95 of the way
                            // toward list_Cable2[1] are inserted.
                            list_Cable4.Clear();
                            for (int Number22 = list_Cable2.Count() - 1; Number22 >= 0; Number22--)
                            {
                                if (Number22 == list_Cable2.Count - 2)
                                {
                                    list_Cable4.Add(list_Cable2[Number22]);
                                    Transaction transCableChange_2 = new Transaction(doc, "ts");
                                    transCableChange_2.Start();
                                    Line line_9 = Line.CreateBound(list_Cable2[list_Cable2.Count - 2], list_Cable2[1]);
                                    list_Cable4.Add(line_9.Evaluate(0.3, true));
                                    list_Cable4.Add(line_9.Evaluate(0.6, true));
                                    list_Cable4.Add(line_9.Evaluate(0.725, true));
                                    list_Cable4.Add(line_9.Evaluate(0.95, true));
                                    transCableChange_2.Commit();
                                }
                                else
                                {
                                    list_Cable4.Add(list_Cable2[Number22]);
                                }
                            }
                            // After list_Cable3[1], points at 0.08, 0.15, 0.525 and 0.75 toward
                            // list_Cable3[Count-2] are added. The last entry is preceded by points
                            // at 0.5, 0.9 and 0.95 from list_Cable3[Count-2] toward it.
                            for (int Number3 = 0; Number3 < list_Cable3.Count(); Number3++)
                            {
                                if (Number3 == list_Cable3.Count - 1)
                                {
                                    Transaction transCableChange_3 = new Transaction(doc, "ts");
                                    transCableChange_3.Start();
                                    Line line_11 = Line.CreateBound(list_Cable3[list_Cable3.Count - 2], list_Cable3[list_Cable3.Count - 1]);
                                    list_Cable4.Add(line_11.Evaluate(0.5, true));
                                    list_Cable4.Add(line_11.Evaluate(0.9, true));
                                    list_Cable4.Add(line_11.Evaluate(0.95, true));
                                    transCableChange_3.Commit();
                                    list_Cable4.Add(list_Cable3[Number3]);
                                }
                                else if (Number3 == 1)
                                {
                                    list_Cable4.Add(list_Cable3[Number3]);
                                    Transaction transCableChange_2 = new Transaction(doc, "ts");
                                    transCableChange_2.Start();
                                    Line line_12 = Line.CreateBound(list_Cable3[1], list_Cable3[list_Cable3.Count - 2]);
                                    list_Cable4.Add(line_12.Evaluate(0.08, true));
                                    list_Cable4.Add(line_12.Evaluate(0.15, true));
                                    list_Cable4.Add(line_12.Evaluate(0.525, true));
                                    list_Cable4.Add(line_12.Evaluate(0.75, true));
                                    transCableChange_2.Commit();
                                }
                                else
                                {
                                    list_Cable4.Add(list_Cable3[Number3]);
                                }
                            }

                        }
                        // The return leg starts at the route's last point, newpa. It goes down 1,
                        // 3 and 5 feet, then to 5 feet below the pick height, across to 5 feet
                        // below the pick, and up to 0.3 feet below it.
                        XYZ newpa = list_Cable4[list_Cable4.Count - 1];
                        list_Cable4.Add(newpa - new XYZ(0, 0, 1));
                        list_Cable4.Add(newpa - new XYZ(0, 0, 3));
                        list_Cable4.Add(newpa - new XYZ(0, 0, 5));
                        list_Cable4.Add(new XYZ(newpa.X, newpa.Y, WhereIsPut.Z - 5));
                        Transaction transCableChange_Last_back_1 = new Transaction(doc, "createlastline");
                        transCableChange_Last_back_1.Start();
                        // For example, a pick at (0,0,20) and newpa at (30,0,18) add Z 17, 15 and
                        // 13, then (30,0,15), then X 27, 24, 15, 6 and 2.4 at Z 15, then (0,0,15),
                        // (0,0,15.5) and (0,0,19.7).
                        Line line_Last_back_1 = Line.CreateBound(new XYZ(newpa.X, newpa.Y, WhereIsPut.Z - 5), WhereIsPut - new XYZ(0, 0, 5));
                        list_Cable4.Add(line_Last_back_1.Evaluate(0.1, true));
                        list_Cable4.Add(line_Last_back_1.Evaluate(0.2, true));
                        list_Cable4.Add(line_Last_back_1.Evaluate(0.5, true));
                        list_Cable4.Add(line_Last_back_1.Evaluate(0.8, true));
                        list_Cable4.Add(line_Last_back_1.Evaluate(0.92, true));
                        transCableChange_Last_back_1.Commit();
                        list_Cable4.Add(WhereIsPut - new XYZ(0, 0, 5));
                        list_Cable4.Add(WhereIsPut - new XYZ(0, 0, 4.5));
                        list_Cable4.Add(WhereIsPut - new XYZ(0, 0, 0.3));

                        Transaction trans_Cable_2_last = new Transaction(doc, "CreatNewFlexDuct");
                        trans_Cable_2_last.Start();


                        // Tangents follow the first and last segments, as for the NiBianQi cable.
                        // The last segment runs straight up toward the marker.
                        XYZ changfang1_2 = list_Cable4[1] - list_Cable4[0];
                        XYZ changfang2_2 = list_Cable4[list_Cable4.Count - 1] - list_Cable4[list_Cable4.Count - 2];
                        FlexDuct flexDuct_2 = FlexDuct.Create(doc, mepsystemtypeNew.Id, flexDuctTypeInView.Id, level_to_select.Id, changfang1_2
                            , changfang2_2, list_Cable4);
                        AllCableLenth += Convert.ToDouble(flexDuct_2.LookupParameter("长度").AsValueString());
                        // The link is recorded both ways: the duct stores the marker id and the
                        // array id, and the array stores the marker id, all as ElementId text.
                        flexDuct_2.LookupParameter("连接汇流箱").Set(HuiLiuXiangID.ToString());
                        flexDuct_2.LookupParameter("连接光伏板").Set(List_AllSydeTia[i].Id.ToString());
                        List_AllSydeTia[i].LookupParameter("连接汇流箱").Set(HuiLiuXiangID.ToString());
                        // SetValueString reads "50" in the project's display units for diameter.
                        flexDuct_2.LookupParameter("直径").SetValueString("50");

                        FileInfo newFile = new FileInfo(OpenExcelInfo);
                        // The workbook is reopened for each new cable while trans_Cable_2_last is
                        // still open. An exception here stops before the commit at the end of this
                        // block. The first row whose column 1 equals this array's id decides what
                        // is written.
                        using (ExcelPackage excelPackage = new ExcelPackage(newFile))
                        {
                            ExcelWorkbook excelWorkbook = excelPackage.Workbook;
                            ExcelWorksheet excelWorksheet = excelWorkbook.Worksheets[1];

                            // NeNeedNewRow ends true only when a matching row is found and either
                            // its stale cable id is overwritten or its cable still exists.
                            // Otherwise a new row is appended.
                            bool NeNeedNewRow = false;
                            if (excelWorksheet.Dimension.Rows >= 2)
                            {
                                for (int a = 2; a <= excelWorksheet.Dimension.Rows; a++)
                                {
                                    string sydetiaid = excelWorksheet.Cells[a, 1].Value.ToString();
                                    if (sydetiaid == sydeTiaId.ToString() )
                                    {
                                        // A matching row with an empty cable cell gets this cable
                                        // and this marker written in, and the file is saved.
                                        if (excelWorksheet.Cells[a, 2].Value == null)
                                        {
                                            excelWorksheet.Cells[a, 2].Value = flexDuct_2.Id.ToString();
                                            excelWorksheet.Cells[a, 3].Value = HuiLiuXiangID.ToString();
                                            excelPackage.Save();
                                            break;
                                        }
                                        if (excelWorksheet.Cells[a, 2].Value != null)
                                        {
                                            // A matching row whose cable id no longer resolves is
                                            // overwritten with the new cable and marker, so that
                                            // row is reused rather than a new one added.
                                            ElementId elementidCableid = new ElementId(Convert.ToInt32(excelWorksheet.Cells[a, 2].Value));
                                            Autodesk.Revit.DB.Element CheckElementCable = doc.GetElement(elementidCableid);
                                            if (CheckElementCable == null)
                                            {
                                                excelWorksheet.Cells[a, 2].Value = flexDuct_2.Id.ToString();
                                                excelWorksheet.Cells[a, 3].Value = HuiLiuXiangID.ToString();
                                                excelPackage.Save();
                                                NeNeedNewRow = true;
                                                break;
                                            }
                                        }
                                        NeNeedNewRow = true;
                                        break;
                                    }
                                    // Reset for each row that does not match, so only a match can
                                    // leave it true.
                                    NeNeedNewRow = false;
                                }
                            }
                            if(NeNeedNewRow==false)
                            { 
                                // Appends below the last used row. For example, with rows 1 to 7
                                // in use, the new row is row 8.
                                int rowNumber2 = excelWorksheet.Dimension.End.Row+1;
                                excelWorksheet.Cells[rowNumber2, 1].Value = sydeTiaId.ToString();
                                excelWorksheet.Cells[rowNumber2, 2].Value = flexDuct_2.Id.ToString();
                                excelWorksheet.Cells[rowNumber2, 3].Value = HuiLiuXiangID.ToString();
                                excelPackage.Save();
                            }
                            // Dimension is read again here, after any append above. This block
                            // writes a row only while the sheet still has fewer than two rows.
                            if (excelWorksheet.Dimension.Rows < 2)
                            {
                                int rowNumber2 = excelWorksheet.Dimension.End.Row + 1;
                                excelWorksheet.Cells[rowNumber2, 1].Value = sydeTiaId.ToString();
                                excelWorksheet.Cells[rowNumber2, 2].Value = flexDuct_2.Id.ToString();
                                excelWorksheet.Cells[rowNumber2, 3].Value = HuiLiuXiangID.ToString();
                                excelPackage.Save();
                            }
                            excelWorksheet.Dispose();
                        }
                        #endregion
                        trans_Cable_2_last.Commit();

                    }
                    
                }
                #endregion
                #region 写回
                // Shows the total array cable length for this run before it is written to the
                // marker.
                System.Windows.Forms.MessageBox.Show(AllCableLenth.ToString());
                Transaction trans_LenthToDC = new Transaction(doc, "SetParameter");
                trans_LenthToDC.Start();
                // The totals go onto the marker placed in this run through SetValueString, so they
                // are read in display units. The weighted length is 1.5 times the NiBianQi cable
                // plus 0.9 times the array cables; for example, 100 and 400 give 150 + 360 = 510.
                instance_1.LookupParameter("光伏板连接电缆长度").SetValueString(AllCableLenth.ToString());
                instance_1.LookupParameter("逆变器电缆长度").SetValueString(LenOfNiBianQi.ToString());
                double XiShu = LenOfNiBianQi * 1.5 + AllCableLenth * 0.9;
                instance_1.LookupParameter("加权长度").SetValueString(XiShu.ToString());
                trans_LenthToDC.Commit();

                #region 写回参数到excel
                // Collects every marker in the project, not only the new one, so each marker's
                // "连接光伏板" parameters are rebuilt from the workbook as it now stands.
                List<FamilyInstance> List_allHuiLiuXiang = new List<FamilyInstance>();
                FilteredElementCollector collector_5 = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
                foreach (Element ele in collector_5)
                {
                    if ((ele as FamilyInstance).Symbol.Name.Contains("Ball_JiXianXiang"))
                    {
                        List_allHuiLiuXiang.Add(ele as FamilyInstance);
                    }
                }
                //修改各个汇流箱对应的光伏板的关联。
                FileInfo huiliuRe = new FileInfo(OpenExcelInfo);
                using (ExcelPackage excelPackage = new ExcelPackage(huiliuRe))
                {
                    ExcelWorkbook excelWorkbook = excelPackage.Workbook;
                    ExcelWorksheet excelWorksheet = excelWorkbook.Worksheets[1];
                    List<int> SydeTiaNumber = new List<int> { };
                    foreach (FamilyInstance HuiLiuxiang in List_allHuiLiuXiang)
                    { 
                    // 取出excel中，某个汇流箱id，在哪几行
                    SydeTiaNumber.Clear();
                    // Scans from row 1, the header included, and gathers the numbers of the rows
                    // whose column 3 equals this marker's id text.
                    for (int i = 1;i<=excelWorksheet.Dimension.Rows;i++)
                        {
                            string HuiLiuXiangNumber = excelWorksheet.Cells[i, 3].Value.ToString();
                            if (HuiLiuXiangNumber == HuiLiuxiang.Id.ToString())
                            {
                                SydeTiaNumber.Add(i);
                            }
                        }
                        if (SydeTiaNumber.Count != 0)
                        {
                            // Every parameter whose name contains "连接光伏板" is first set to "", so
                            // numbered slots beyond the current row count end up empty. For
                            // example, a marker that had 5 arrays and now has 3 keeps slots 4 and
                            // 5 blank.
                            Transaction transChangeSydeTiaNumber = new Transaction(doc, "SetHuiLiuXiangParameter");
                            transChangeSydeTiaNumber.Start();
                            foreach (Parameter para in HuiLiuxiang.Parameters)
                            {
                                if (para.Definition.Name.Contains("连接光伏板"))
                                {
                                    para.Set("");
                                }
                            }
                            transChangeSydeTiaNumber.Commit();
                            int everyTimeNumber = 1;
                            Transaction transChangeSydeTiaNumber_2 = new Transaction(doc, "SetHuiLiuXiangParameter_newValue");
                            transChangeSydeTiaNumber_2.Start();
                            // Matching rows fill "连接光伏板1", "连接光伏板2" and so on in row order; for
                            // example, rows 3 and 7 put their column 1 ids into slots 1 and 2. The
                            // marker family needs as many numbered parameters as it has rows.
                            foreach (int i in SydeTiaNumber)
                            {

                                HuiLiuxiang.LookupParameter("连接光伏板" + everyTimeNumber).Set(excelWorksheet.Cells[i, 1].Value.ToString());
                                everyTimeNumber++;
                            }
                            transChangeSydeTiaNumber_2.Commit();
                        }
                        // A marker with no rows left in the sheet has all its "连接光伏板" parameters
                        // cleared.
                        if (SydeTiaNumber.Count == 0)
                        {
                            Transaction transChangeSydeTiaNumber_3 = new Transaction(doc, "SetHuiLiuXiangParameter_NullValue");
                            transChangeSydeTiaNumber_3.Start();
                            foreach (Parameter para in HuiLiuxiang.Parameters)
                            {
                                if (para.Definition.Name.Contains("连接光伏板"))
                                {
                                    para.Set("");
                                }
                            }
                            transChangeSydeTiaNumber_3.Commit();
                        }

                    }
                    // Removes rows missing any of the three columns. DeleteRow shifts the rows
                    // below up by one, so i steps back to test the row that moved into place. The
                    // bound is read again from Dimension on each pass.
                    for (int i = 1; i < excelWorksheet.Dimension.Rows; i++)
                    {
                        object sydetiaid = excelWorksheet.Cells[i, 1].Value;
                        object cableid = excelWorksheet.Cells[i, 2].Value;
                        object hulix_id = excelWorksheet.Cells[i, 3].Value;
                        if (sydetiaid == null || cableid== null || hulix_id == null)
                        {
                            excelWorksheet.DeleteRow(i);
                            i--;
                        }
                    }
                    // One save writes all the row deletions. The parameter changes above are
                    // already committed in Revit.
                    excelPackage.Save();
                    excelWorksheet.Dispose();
                }
                #endregion
                #endregion

            }
            else
            {
                // Shown for any active view that is not 3D. Nothing is read or changed, and
                // Execute still returns Succeeded.
                System.Windows.Forms.MessageBox.Show("请选择一个三维视图");
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns the smaller of the distances from OrgionPoint to the two box corners minCJ and
        /// maxCJ. For example, origin (0,0,0), minCJ (3,4,0) and maxCJ (6,8,0) give 5 and 10, so
        /// the result is 5. On a tie the maxCJ distance is returned, which is the same value.
        /// </summary>
        private static double GetMinestIntoPoints(XYZ OrgionPoint, XYZ minCJ, XYZ maxCJ)
        {
            Double juLiCha = 0;
            Double minCJ_OrgionPoint = minCJ.DistanceTo(OrgionPoint);
            Double maxCJ_OrgionPoint = maxCJ.DistanceTo(OrgionPoint);
            if (minCJ_OrgionPoint < maxCJ_OrgionPoint)
            {
                juLiCha = minCJ_OrgionPoint;
            }
            else
            {
                juLiCha = maxCJ_OrgionPoint;
            }
            return juLiCha;
        }
    }
}
