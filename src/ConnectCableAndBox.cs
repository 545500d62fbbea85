/*
 * Connects photovoltaic panels to a combiner box in a Revit model by drawing a flexible duct as
 * the cable route, and keeps a per-project Excel workbook of panel, cable and box element ids.
 * Execute asks for panels and one box, then loads the workbook (copying a template when the
 * project has none). It ensures a duct type and system type exist, sorts the panels by distance to
 * the box and routes at most AllCount of them. Each route is built from downward faces of the
 * panel's solids plus a fixed drop-and-run tail to the box. Every new cable is recorded in the
 * sheet, and each box instance's numbered panel parameters are then refilled from the sheet. The
 * class fields carry the workbook path, the loaded rows and the box id between these stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using System.IO;
using OfficeOpenXml;
using Autodesk.Revit.DB.Mechanical;
namespace PridaLor
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so every model
    /// change below (type duplication, deletion, duct creation, parameter writes) is wrapped in its
    /// own Transaction, and each one commits separately rather than as one undoable step.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    class ConnectCableAndBox : IExternalCommand
    {
        public string RecorderPath = @"C:\ProgramData\Autodesk\Revit\Addins\2017\LorlazaBuliding\recorder.txt";
        public string PathString = @"C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/";
        public string FilePathString = @"C:/ProgramData/Autodesk/Revit/Addins/2017/LorlazaBuliding/光伏记录表.xlsx";
        /// <summary>
        /// Full path of the per-project workbook; empty until Execute resolves it, after which the
        /// same path is reopened for the initial read, for each cable record and for the final box
        /// parameter pass.
        /// </summary>
        public string OpenExcelInfo = "";
        /// <summary>
        /// Upper bound on how many of the nearest picked panels get a cable in one run; with 20
        /// panels picked only the 16 closest to the box are routed.
        /// </summary>
        public int AllCount = 16;
        /// <summary>
        /// File names (not paths) of every .xlsx in PathString, filled by the folder scan and then
        /// searched for the project's own workbook name.
        /// </summary>
        public List<string> LiYongXiShuExcel = new List<string>();
        /// <summary>
        /// Id of the picked box, written into the new duct's and panel's parameters and into column
        /// 3 of each sheet row created in this run.
        /// </summary>
        public ElementId HuiLiuXiangID = null;
        /// <summary>
        /// Rows read from the sheet before any change: panel id, cable id and box id as strings. It
        /// is filled once and not refreshed, so later steps that need this run's writes read the
        /// workbook again instead.
        /// </summary>
        public List<SydeTiaAndCableClass> SydeTiaAndClass_List = new List<SydeTiaAndCableClass>();
        //dllimport dll a c windos instance handle 
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // AddRecoder gets a tool name and platform name and runs Do before any selection or
            // check of the view, so it runs even when the command stops at the 3D view message.
            AddRecoder.AddRecoder addrecoder = new AddRecoder.AddRecoder();
            addrecoder.ToolsName = "光伏布置";
            addrecoder.PlatformName = "光伏设计平台";
            addrecoder.Do();
            IntPtr iBridgePtr = IntPtr.Zero;///查找桥的句柄
            // The active document supplies both the selection and the active view whose bounding
            // boxes are used for distance sorting.
            Document doc = commandData.Application.ActiveUIDocument.Document;

            // Routing relies on get_BoundingBox(doc.ActiveView) and 3D picking, so work is done
            // only in a 3D view; any other view type only shows a message.
            if (doc.ActiveView.ViewType==ViewType.ThreeD)
            {
                #region 连接光伏板和汇流箱
                Selection selection = commandData.Application.ActiveUIDocument.Selection;
                TaskDialog.Show("选择太阳能板", "请选择，一个或多个太阳能板，将其与汇流箱进行连接");
                // Every picked element is later treated as a FamilyInstance with a LocationPoint,
                // solid symbol geometry and a family name with at least four underscore-separated
                // parts, so picks outside that shape fail further down.
                List<Reference> PickedRef = selection.PickObjects(ObjectType.Element, "选择一个或多个光伏板,按ESC键退出").ToList();
                TaskDialog.Show("选择一个汇流箱", "请选择，一个汇流箱，将光伏板与其进行连接");
                Reference HuiLiuXiangRef = selection.PickObject(ObjectType.Element, "选择一个或多个光伏板,按ESC键退出");
                // The box's insertion point is the anchor for distance sorting, for the left/right
                // decision and for the last points of every route.
                XYZ HuiLiuXiangPoint = ((doc.GetElement(HuiLiuXiangRef) as FamilyInstance).Location as LocationPoint).Point;
                DirectoryInfo TheFolder = new DirectoryInfo(PathString);
                // Scans the add-in folder for workbook files; only names are collected, and the
                // project workbook is then matched by exact name.
                foreach(FileInfo NextFile in TheFolder.GetFiles())
                {
                    if (NextFile.Name != null)
                    {
                        // The test is a substring on the full path, so a name like "plan.xlsx"
                        // matches and so would any path that merely contains ".xlsx".
                        if (NextFile.FullName.Contains(".xlsx"))
                        {
                            try
                            {
                                LiYongXiShuExcel.Add(NextFile.Name);
                            }
                            catch(Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.ToString());
                            }
                          
                        }
                    }

                }
                // The project workbook is named after the document title up to its first dot: a
                // title "Site.rvt" gives "Site.xlsx", and "A.B.rvt" gives "A.xlsx".
                string findxlsxfilename = doc.Title.Split('.')[0] + ".xlsx";
                bool findthexlsx = LiYongXiShuExcel.Contains(findxlsxfilename);
                if (findthexlsx==true)
                {
                    OpenExcelInfo = PathString +doc.Title.Split('.')[0]+".xlsx";
                    System.Windows.Forms.MessageBox.Show("find");
                }
                else
                {
                    // No workbook exists for this project yet, so the template at FilePathString
                    // is copied under the project name; CopyTo without overwrite is used because
                    // the name was just checked as absent.
                    FileInfo existingFIle = new FileInfo(FilePathString);
                    existingFIle.CopyTo(PathString + doc.Title.Split('.')[0] + ".xlsx");
                    OpenExcelInfo = PathString + doc.Title.Split('.')[0] + ".xlsx";

                }
                FileInfo fi = new FileInfo(OpenExcelInfo);
                // First workbook pass, read-only: it loads the existing id rows so that cables
                // tied to deleted boxes can be removed before any new routing.
                using (ExcelPackage p = new ExcelPackage(fi))
                {
                    ExcelWorkbook workbook = p.Workbook;
                    //得到line sheet
                    ExcelWorksheet myworkSheet = workbook.Worksheets[1];
                    // RowCount is taken from the used range end and not read afterwards; the loop
                    // bound uses Dimension.Rows instead.
                    int RowCount = myworkSheet.Dimension.End.Row;

                    if (myworkSheet.Dimension.Rows>=2)
                    {
                        for (int i = 2; i <= myworkSheet.Dimension.Rows; i++)
                        {
                            SydeTiaAndCableClass gfcc = new SydeTiaAndCableClass();
                            // ToString is called on each cell value directly, so every data row
                            // needs all three cells filled; a blank cell in rows 2 onward stops
                            // the read with an exception.
                            gfcc.SydeTiaBanID = myworkSheet.Cells[i, 1].Value.ToString();
                            gfcc.CableID = myworkSheet.Cells[i, 2].Value.ToString();
                            gfcc.HuiLiuXiangID = myworkSheet.Cells[i, 3].Value.ToString();
                            SydeTiaAndClass_List.Add(gfcc);
                        }
                    }
                     
                    p.Dispose();
                   
                }
                #region 创建软管类型
                // FDT and MST are the duct type and system type every new cable is created with;
                // both must be non-null by the time FlexDuct.Create runs.
                FlexDuctType FDT = null;
                MEPSystemType MST = null;
                //filter the type 
                ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(FlexDuctType));
                //filter the collector 按管道类型过滤
                FilteredElementCollector FTelementCollector = new FilteredElementCollector(doc);
                // Collects every FlexDuctType in the document; the collector is enumerated twice,
                // first to find an existing "电缆" type and, failing that, to find a base type to
                // copy.
                FilteredElementCollector FTelementS = FTelementCollector.WherePasses(elementClassFilter);
                //findatype
                foreach (FlexDuctType flexduct in FTelementS)
                {
                    // The first flex duct type whose name contains "电缆" is reused, so repeated
                    // runs do not create more copies.
                    if (flexduct.Name.Contains("电缆"))
                    {
                        FDT = flexduct;
                        break;
                    }
                }
                if (FDT==null)
                {
                    foreach (FlexDuctType flexduct in FTelementS)
                    {

                        // Only a type whose name contains "软管 - 圆形" serves as the base; if none
                        // exists, FDT stays null.
                        if (flexduct.Name.Contains("软管 - 圆形"))
                        {
                            Transaction ts = new Transaction(doc, "createflexducttype");
                            ts.Start();

                            // Duplicate changes the document, so it runs inside its own
                            // transaction that commits before the loop breaks; the new type's name
                            // is "电缆", which the search above finds on the next run.
                            FDT = flexduct.Duplicate("电缆") as FlexDuctType;

                            ts.Commit();
                            break;
                        }
                    }
                }
                //find a mep
                ElementClassFilter MEPelementClassFilter = new ElementClassFilter(typeof(MechanicalSystemType));
                //filter the collector 按管道类型过滤
                FilteredElementCollector MEPTelementCollector = new FilteredElementCollector(doc);
                // System types are collected as MechanicalSystemType and then handled through the
                // base MEPSystemType, since Duplicate and the name are on that base.
                FilteredElementCollector MEPTelementS = MEPTelementCollector.WherePasses(MEPelementClassFilter);
                //findatype
                foreach (MEPSystemType mepSystemType in MEPTelementS)
                {
                    // The first system type whose name contains "电缆敷设" is reused, which makes the
                    // duplication below happen at most once per document.
                    if (mepSystemType.Name.Contains("电缆敷设"))
                    {
                        MST = mepSystemType;
                        break;
                    }
                }
                if (MST==null)
                {
                    // Duplicates the first duct system type the collector returns under the name
                    // "电缆敷设".
                    foreach (MEPSystemType mepSystemType in MEPTelementS)
                    {
                       
                        // The unconditional break after Commit limits this loop to a single
                        // duplicate; if the collector yields nothing, MST stays null.
                        Transaction ts = new Transaction(doc, "Mepsystemtype");
                            ts.Start();

                            MST = mepSystemType.Duplicate("电缆敷设") as MEPSystemType;

                            ts.Commit();
                            break;
                        }
                    }
               
                    #endregion
                    //add level
                    ElementClassFilter levelClassFilter = new ElementClassFilter(typeof(Level));
                    // Levels are gathered only to supply a reference level for FlexDuct.Create;
                    // the first one the collector returns is used.
                    FilteredElementCollector levelTelementCollector = new FilteredElementCollector(doc);
                    FilteredElementCollector levelTelementS = levelTelementCollector.WherePasses(levelClassFilter);

                    List<Element> levelelementS = levelTelementS.ToList();
                    // Indexing [0] requires at least one Level in the document.
                    Level ll = levelelementS[0] as Level;

                // Taken from the same reference as HuiLiuXiangPoint, so the id and the anchor
                // point always describe the same box.
                HuiLiuXiangID = (doc.GetElement(HuiLiuXiangRef) as FamilyInstance).Id;
         
               
                // Bubble sort of the picked references by each panel's nearest bounding-box corner
                // to the box point, ascending. Example: distances 5, 2, 8 become 2, 5, 8 after the
                // passes. Bounding boxes are read again on every comparison, so the cost grows
                // with the square of the pick count.
                for (int i = 0; i < PickedRef.Count - 1; i++)
                {
                    for (int j = 0; j < PickedRef.Count - 1 - i; j++)
                    {
                        XYZ minCJ = doc.GetElement(PickedRef[j]).get_BoundingBox(doc.ActiveView).Min;
                        XYZ maxCJ = doc.GetElement(PickedRef[j]).get_BoundingBox(doc.ActiveView).Max;
                        // GetMinestIntoPoints keeps the smaller of the two corner distances, so a
                        // panel counts as near if either its Min or Max corner is near the box.
                        double thevalue1 = GetMinestIntoPoints(HuiLiuXiangPoint, minCJ, maxCJ);
                        XYZ minCJ1 = doc.GetElement(PickedRef[j + 1]).get_BoundingBox(doc.ActiveView).Min;
                        XYZ maxCJ1 = doc.GetElement(PickedRef[j + 1]).get_BoundingBox(doc.ActiveView).Max;
                        double thevalue2 = GetMinestIntoPoints(HuiLiuXiangPoint, minCJ1, maxCJ1);
                        // Swapping only when strictly greater keeps equal-distance panels in their
                        // picked order.
                        if (thevalue1 > thevalue2)
                        {
                            Reference tempR = PickedRef[j + 1];
                            PickedRef[j + 1] = PickedRef[j];
                            PickedRef[j] = tempR;

                        }
                    }
                }
                // FindEnd is the number of panels routed, the smaller of the pick count and
                // AllCount: 10 picks give 10, 30 picks give 16. Because the list is sorted first,
                // the panels left out are the farthest ones.
                int FindEnd = 0;
                if (PickedRef.Count > AllCount)
                {
                    FindEnd = AllCount;
                }
                else
                {
                    FindEnd = PickedRef.Count;
                }
                // Cleans up cables whose recorded box no longer exists: for each loaded row, if
                // column 3 resolves to no element, the cable id in column 2 is deleted when it
                // still resolves. The sheet rows themselves are left as they are.
                for (int i = 0; i < SydeTiaAndClass_List.Count(); i++)
                {
                    // Ids are stored as decimal strings, so Convert.ToInt32 turns them back into
                    // integer ElementIds; a non-numeric cell throws here.
                    ElementId eId=new ElementId(Convert.ToInt32( SydeTiaAndClass_List[i].HuiLiuXiangID));
                    if (doc.GetElement(eId)==null)
                    {
                        // The id is held as object and cast back with as ElementId for both the
                        // lookup and the delete; the cast always succeeds because the object is
                        // created as an ElementId.
                        Object Ids =new ElementId(Convert.ToInt32(SydeTiaAndClass_List[i].CableID));
                        if ((doc.GetElement(Ids as ElementId))!=null)
                        {
                            Transaction TS = new Transaction(doc, "Delete");
                            TS.Start();
                            doc.Delete(Ids as ElementId);
                            TS.Commit();
                        }
                    }
                }
                // Routes one cable per panel for the FindEnd nearest panels, in sorted order.
                for (int i = 0; i < FindEnd; i++)
                {
                    FamilyInstance Fi = doc.GetElement(PickedRef[i]) as FamilyInstance;
                    string LeftOrRight = "";
                    // Delta runs from the box to the panel; its X sign later picks the left or
                    // right assembly of route points.
                    XYZ Delta = (((doc.GetElement(PickedRef[i]) as FamilyInstance).Location) as LocationPoint).Point - HuiLiuXiangPoint;
                    // tempeId.ToString() is the key matched against column 1 of the sheet, both
                    // here and when the new cable is recorded.
                    ElementId tempeId = doc.GetElement(PickedRef[i]).Id;
                    bool IsIn = false;
                    int idcount = 0;
                    int SmallmarComponent = 0, bigmarComponent = 0, yushu = 0;
                    int shiwan = 0;
                    // The family name encodes layout numbers: the last underscore-separated part
                    // gives a leading digit and a remainder. Example: a last part "410" gives
                    // firsts "4" and second "10".
                    string curFamilyName = Fi.Symbol.Family.Name;
                    List<string> MYList = curFamilyName.Split('_').ToList();
                    string firsts = MYList[MYList.Count - 1].Substring(0, 1);
                   string second= MYList[MYList.Count - 1].Substring(1, MYList[MYList.Count-1].Length-1);
                    // With a leading "2", idcount is 2 and SmallmarComponent and shiwan take the
                    // remainder; "210" gives 2, 10, 0, 10.
                    if (firsts=="2")
                    {
                        idcount =Convert.ToInt16( firsts);
                        SmallmarComponent = Convert.ToInt16(second);
                        yushu = 0;
                        shiwan = SmallmarComponent;
                    }
                    // With a leading "4", "410" gives idcount 4, SmallmarComponent 10, yushu 10 ×
                    // 3 = 30 and shiwan 10 × 4 = 40. Any other leading digit leaves idcount at 0,
                    // which the solid indexing below depends on.
                    if (firsts == "4")
                    {
                        short temp= Convert.ToInt16(firsts);
                        idcount = temp;
                        idcount = temp;
                        SmallmarComponent = Convert.ToInt16(second);
                        yushu = Convert.ToInt16(second) * (Convert.ToInt16(firsts) - 1);
                        shiwan = Convert.ToInt16(second) * Convert.ToInt16(firsts);
                    }
                    // The loop below deletes the cable already recorded for this panel before a
                    // new one is routed.
                    // Because IsIn is never set true, every panel within the cap is rerouted.
                    for (int ii = 0; ii < SydeTiaAndClass_List.Count(); ii++)
                    {
                        // The first row whose stored panel id equals this id ends the loop.
                        if (SydeTiaAndClass_List[ii].SydeTiaBanID == (tempeId).ToString())
                        {
                            // The recorded cable id is resolved before deleting, so a cable
                            // already removed by hand or by the box cleanup above is just skipped.
                            ElementId dashedID = new ElementId(Convert.ToInt32(SydeTiaAndClass_List[ii].CableID));
                            Element dashedE = doc.GetElement(dashedID);
                            if (dashedE!=null)
                            {
                                // Each deletion commits on its own, so the old cable is gone
                                // before the new duct is created and the later sheet update finds
                                // its id unresolvable.
                                Transaction ts = new Transaction(doc, "DeleteCable");
                                ts.Start();
                                doc.Delete(dashedID);
                                ts.Commit();
                            }
                            
                            IsIn = false;
                            break;
                        }
                        else
                        {
                            IsIn = false;
                        }
                    }
                    if (IsIn==false)
                    {
                        #region Find the left top one
                        // A positive X offset from the box marks the panel as right of the box, a
                        // negative one as left; an offset of exactly 0 sets neither.
                        if (Delta.X > 0)
                        {
                            LeftOrRight = "right";
                        }
                        if (Delta.X < 0)
                        {
                            LeftOrRight = "left";
                        }
                        //Judge the left - right
                        List<XYZ> totalDShape = new List<XYZ>();
                        // DShapeV and DShapeH collect route points from faces whose origin falls
                        // on either side of the Y threshold below; the two lists are later joined
                        // in an order set by the left/right side.
                        List<XYZ> DShapeV = new List<XYZ>();
                        List<XYZ> DShapeH = new List<XYZ>();
                        BoundingBoxXYZ myBox = Fi.get_BoundingBox(doc.ActiveView);
                        // The fourth underscore-separated part of the family name is read as a
                        // millimetre offset; a name with fewer than four parts or a non-numeric
                        // fourth part throws.
                        double TheOffset_MM = Convert.ToDouble((Fi.Symbol.Family.Name).Split('_')[3]);
                        XYZ acenterPoint = (Fi.Location as LocationPoint).Point;
                        XYZ acenterPoint_Max = myBox.Max;
                        //find the 4 faces

                        List<GeometryObject> AllFaceG = new List<GeometryObject>();
                        Options opt = new Options();
                        // ComputeReferences is set so that the returned geometry carries
                        // references.
                        opt.ComputeReferences = true;
                        GeometryElement referenceG = Fi.get_Geometry(opt);
                        // Only GeometryInstance objects are expanded, and their symbol geometry is
                        // used, so face coordinates are in the family's own coordinates until the
                        // instance transform is applied later.
                        foreach (GeometryObject geomobj in referenceG)
                        {
                            if (geomobj.GetType() == typeof(GeometryInstance))
                            {
                                GeometryInstance inst = geomobj as GeometryInstance;
                                GeometryElement g = inst.GetSymbolGeometry();
                                foreach (GeometryObject go in g)
                                {
                                    if (go != null)
                                    {
                                        // Each non-null symbol geometry object is read as a Solid;
                                        // only those with at least one face are kept, in the order
                                        // the geometry yields them. The passes below pick solids
                                        // from this list purely by position.
                                        if ((go as Solid).Faces.Size > 0)
                                        {

                                            AllFaceG.Add(go);
                                        }
                                    }

                                }
                            }
                        }
                        #region 找顶面函数
                        // targetFacetoUp holds the face found on the first solid and the
                        // idcount-th solid; targetFacetoDown holds the one from the last solid and
                        // the idcount-th solid from the end.
                        PlanarFace targetFacetoUp = null, targetFacetoDown = null;

                        for (int m = 0; m < AllFaceG.Count; m++)
                        {
                            // Picks two solids at the start of the list: position 0 and position
                            // idcount − 1. With 8 solids and idcount 4, positions 0 and 3 are
                            // used; with idcount 0 only position 0 matches.
                            if (m == 0 || m == idcount - 1)
                            {
                                if (AllFaceG[m] as Solid != null && (AllFaceG[m] as Solid).Faces.Size > 0)
                                {
                                    foreach (Face fa in (AllFaceG[m] as Solid).Faces)
                                    {
                                        // Area over 5 square feet and |−1 − NormalZ| < 0.6 means
                                        // NormalZ lies between −1.6 and −0.4, so only large faces
                                        // whose normal points mostly downward are used.
                                        if (fa.Area > 5 && Math.Abs(-1 - (((fa as PlanarFace).FaceNormal.Z))) < 0.6)
                                        {
                                            targetFacetoUp = fa as PlanarFace;
                                            // The face origin's Y plus 0.2 feet is compared with
                                            // half the family-name offset in feet (mm / 304.8).
                                            // Example: offset 2000 gives 2000 / 2 / 304.8 ≈ 3.28;
                                            // an origin Y of 3.1 gives 3.3 ≥ 3.28, so its points
                                            // go into DShapeV.
                                            if (targetFacetoUp.Origin.Y + 0.2 >= (TheOffset_MM / 2 / 304.8))
                                            {

                                                //add the face pont to the list
                                                XYZ HI3DPoint_from = targetFacetoUp.Triangulate().Vertices.ToList()[0];//左上
                                                // The corners come from the face's triangulated mesh
                                                // by vertex index; the geometry must yield at least
                                                // four mesh vertices, and which corner each index is
                                                // depends on that mesh order.
                                                XYZ HI3DPoint_to = targetFacetoUp.Triangulate().Vertices.ToList()[1];//坐下
                                                XYZ HI3DPoint_from2 = targetFacetoUp.Triangulate().Vertices.ToList()[3];//右上
                                                XYZ HI3DPoint_to2 = targetFacetoUp.Triangulate().Vertices.ToList()[2];//右下
                                                // When the face origin lies away from vertex 0,
                                                // lines run vertex 0→1 and 3→2; when it sits on
                                                // vertex 0 (within 0.1 feet) the lines run 3→0 and
                                                // 2→1 instead. A distance of exactly 0.1 matches
                                                // neither test and adds no points.
                                                if (Math.Abs(targetFacetoUp.Origin.DistanceTo(HI3DPoint_from)) > 0.1)
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                                        // With normalized evaluation, parameter 0.1 gives
                                                        // the point one tenth of the way from the line's
                                                        // start, so the route points sit just inside one
                                                        // edge of the face.
                                                        XYZ paraL = templine.Evaluate(0.1, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_to2);
                                                        XYZ paraL1 = templine1.Evaluate(0.1, true);
                                                        temptr.Commit();
                                                        // GetTransform().OfPoint moves the symbol-space
                                                        // point into model coordinates, and the 0.1-foot
                                                        // drop puts the cable just below the face.
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }

                                                if (Math.Abs(targetFacetoUp.Origin.DistanceTo(HI3DPoint_from)) < 0.1)
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_from);
                                                        XYZ paraL = templine.Evaluate(0.1, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_to2, HI3DPoint_to);
                                                        XYZ paraL1 = templine1.Evaluate(0.1, true);
                                                        temptr.Commit();
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //add the face pont to the list
                                                XYZ HI3DPoint_from = targetFacetoUp.Triangulate().Vertices.ToList()[0];//左下
                                                XYZ HI3DPoint_to = targetFacetoUp.Triangulate().Vertices.ToList()[1];//左上
                                                XYZ HI3DPoint_from2 = targetFacetoUp.Triangulate().Vertices.ToList()[3];//右上
                                                XYZ HI3DPoint_to2 = targetFacetoUp.Triangulate().Vertices.ToList()[2];//右下
                                                if (Math.Abs(targetFacetoUp.Origin.DistanceTo(HI3DPoint_from)) > 0.1)////不近似等于，
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                                        // Faces on the low-Y side are sampled at 0.9, near
                                                        // the far end of each line, and feed DShapeH instead
                                                        // of DShapeV.
                                                        XYZ paraL = templine.Evaluate(0.9, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_to2);
                                                        XYZ paraL1 = templine1.Evaluate(0.9, true);
                                                        temptr.Commit();
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }

                                                if (Math.Abs(targetFacetoUp.Origin.DistanceTo(HI3DPoint_from)) < 0.1)
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_from);
                                                        XYZ paraL = templine.Evaluate(0.9, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_to2, HI3DPoint_to);
                                                        XYZ paraL1 = templine1.Evaluate(0.9, true);
                                                        temptr.Commit();
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            // Picks two solids at the end of the list: the last one and the one
                            // idcount from the end. With 8 solids and idcount 4, positions 7 and 4
                            // are used; when both tests and the start tests point at the same
                            // solid its faces add points twice.
                            if (m == AllFaceG.Count - 1 || m == AllFaceG.Count - idcount)
                            {
                                if (AllFaceG[m] as Solid != null && (AllFaceG[m] as Solid).Faces.Size > 0)
                                {
                                    foreach (Face fa in (AllFaceG[m] as Solid).Faces)
                                    {
                                        if (fa.Area > 5 && Math.Abs(-1 - (((fa as PlanarFace).FaceNormal.Z))) < 0.6)
                                        {
                                            targetFacetoDown = fa as PlanarFace;
                                            if (targetFacetoDown.Origin.Y + 0.2 >= (TheOffset_MM / 2 / 304.8))
                                            {
                                                //add the face pont to the list
                                                XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[0];//左上
                                                XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[1];//坐下
                                                XYZ HI3DPoint_from2 = targetFacetoDown.Triangulate().Vertices.ToList()[3];//右上
                                                XYZ HI3DPoint_to2 = targetFacetoDown.Triangulate().Vertices.ToList()[2];//右下
                                                if (Math.Abs(targetFacetoDown.Origin.DistanceTo(HI3DPoint_from)) > 0.1)
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                                        XYZ paraL = templine.Evaluate(0.1, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_to2);
                                                        XYZ paraL1 = templine1.Evaluate(0.1, true);
                                                        temptr.Commit();
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }

                                                if (Math.Abs(targetFacetoDown.Origin.DistanceTo(HI3DPoint_from)) < 0.1)
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_from);
                                                        XYZ paraL = templine.Evaluate(0.1, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_to2, HI3DPoint_to);
                                                        XYZ paraL1 = templine1.Evaluate(0.1, true);
                                                        temptr.Commit();
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeV.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //add the face pont to the list
                                                XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[0];//左下
                                                XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[1];//左上
                                                XYZ HI3DPoint_from2 = targetFacetoDown.Triangulate().Vertices.ToList()[3];//右上
                                                XYZ HI3DPoint_to2 = targetFacetoDown.Triangulate().Vertices.ToList()[2];//右下
                                                if (Math.Abs(targetFacetoDown.Origin.DistanceTo(HI3DPoint_from)) > 0.1)////不近似等于，
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                                        XYZ paraL = templine.Evaluate(0.9, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_to2);
                                                        XYZ paraL1 = templine1.Evaluate(0.9, true);
                                                        temptr.Commit();
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }

                                                if (Math.Abs(targetFacetoDown.Origin.DistanceTo(HI3DPoint_from)) < 0.1)
                                                {
                                                    using (Transaction temptr = new Transaction(doc, "createline"))
                                                    {
                                                        temptr.Start();
                                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from2, HI3DPoint_from);
                                                        XYZ paraL = templine.Evaluate(0.9, true);
                                                        Autodesk.Revit.DB.Line templine1 = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_to2, HI3DPoint_to);
                                                        XYZ paraL1 = templine1.Evaluate(0.9, true);
                                                        temptr.Commit();
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1)));
                                                        DShapeH.Add((Fi.GetTransform().OfPoint(paraL1) - new XYZ(0, 0, 0.1)));
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }



                        }
                        #endregion
                        // For a panel left of the box, the last entry of DShapeV or DShapeH is
                        // replaced by the centre of a downward face on the solids idcount from the
                        // end and last in the list, so the route ends where the cable leaves
                        // toward the box.
                        if (LeftOrRight == "left")
                        {

                            // AllFaceG.Count − idcount must be a valid index, so this needs
                            // idcount between 1 and the solid count.
                            foreach (Face fa in (AllFaceG[AllFaceG.Count - idcount] as Solid).Faces)
                            {
                                if (fa.Area > 5 && Math.Abs(-1 - ((fa as PlanarFace).FaceNormal.Z)) < 0.6)
                                {
                                    targetFacetoDown = fa as PlanarFace;

                                    #region Create a line
                                    if (targetFacetoDown.Origin.Y + 0.2 >= (TheOffset_MM / 2 / 304.8))
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[0];//左上
                                        // Vertices 0 and 2 are opposite corners in this mesh
                                        // order, so evaluating their line at 0.5 gives the face
                                        // centre.
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[2];//坐下

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            // Overwrites the last collected point rather than
                                            // appending, so DShapeV must already hold at least one
                                            // point from the face passes.
                                            DShapeV[DShapeV.Count - 1] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    else
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[1];//左下
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[3];//左上

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            // Same centre construction with vertices 1 and 3 for
                                            // faces on the low-Y side, replacing the last DShapeH
                                            // point.
                                            DShapeH[DShapeH.Count - 1] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    #endregion
                                }

                            }
                            // Runs the same replacement on the last solid's downward faces;
                            // whichever face matches last here sets the final value of the
                            // replaced entry.
                            foreach (Face fa in (AllFaceG[AllFaceG.Count - 1] as Solid).Faces)
                            {
                                if (fa.Area > 5 && Math.Abs(-1 - ((fa as PlanarFace).FaceNormal.Z)) < 0.6)
                                {
                                    targetFacetoDown = fa as PlanarFace;

                                    #region Create a line
                                    if (targetFacetoDown.Origin.Y + 0.2 >= (TheOffset_MM / 2 / 304.8))
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[0];//左上
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[2];//坐下

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            DShapeV[DShapeV.Count - 1] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    else
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[1];//左下
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[3];//左上

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            DShapeH[DShapeH.Count - 1] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    #endregion
                                }

                            }
                            // Assembles the route for a left-hand panel. DShapeV is taken in
                            // order. Right after element 1, four points at 30%, 60%, 75% and 95%
                            // of the way from DShapeV[1] to DShapeV[Count-2] are inserted. The
                            // extra interior points shape the flexible duct's spline.
                            totalDShape.Clear();
                            //arrange the position
                            for (int nn = 0; nn < DShapeV.Count; nn++)
                            {
                                // DShapeV[1] is kept, then the four interpolated points follow.
                                // Example: with four points V0–V3, the result is V0, V1, four
                                // interpolated, V2, V3.
                                if (nn == 1)
                                {

                                    totalDShape.Add(DShapeV[nn]);
                                    using (Transaction temptr = new Transaction(doc, "ts"))
                                    {
                                        temptr.Start();
                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(DShapeV[1], DShapeV[DShapeV.Count - 2]);
                                        totalDShape.Add((templine.Evaluate(0.3, true)));
                                        totalDShape.Add((templine.Evaluate(0.6, true)));
                                        totalDShape.Add((templine.Evaluate(0.75, true)));
                                        totalDShape.Add((templine.Evaluate(0.95, true)));
                                        temptr.Commit();
                                    }

                                }
                                else
                                {
                                    totalDShape.Add(DShapeV[nn]);
                                }
                            }
                            // DShapeH is taken in reverse, with interpolated points added at index
                            // Count-2 and at index 0. The interpolation at index 0 reads DShapeH[1],
                            // so this list needs at least two points.
                            for (int nn = DShapeH.Count - 1; nn >= 0; nn--)
                            {

                                if (nn == 0)
                                {

                                    using (Transaction temptr = new Transaction(doc, "ts"))
                                    {
                                        temptr.Start();
                                        // The three points at 50%, 90% and 95% from DShapeH[1]
                                        // toward DShapeH[0] come before DShapeH[0] itself, so
                                        // points crowd close to the end of the horizontal part.
                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(DShapeH[1], DShapeH[0]);

                                        totalDShape.Add((templine.Evaluate(0.5, true)));
                                        totalDShape.Add((templine.Evaluate(0.9, true)));
                                        totalDShape.Add((templine.Evaluate(0.95, true)));
                                        temptr.Commit();
                                        totalDShape.Add(DShapeH[nn]);
                                    }
                                }
                                else if (nn == DShapeH.Count - 2)
                                {
                                    totalDShape.Add(DShapeH[nn]);
                                    using (Transaction temptr = new Transaction(doc, "ts"))
                                    {
                                        temptr.Start();
                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(DShapeH[DShapeH.Count - 2], DShapeH[1]);
                                        totalDShape.Add((templine.Evaluate(0.08, true)));
                                        totalDShape.Add((templine.Evaluate(0.15, true)));
                                        totalDShape.Add((templine.Evaluate(0.525, true)));
                                        totalDShape.Add((templine.Evaluate(0.75, true)));
                                        temptr.Commit();
                                    }
                                }
                                else
                                {
                                    totalDShape.Add(DShapeH[nn]);
                                }
                            }

                        }
                        // For a panel right of the box the first entry of DShapeV or DShapeH is
                        // replaced instead, and both lists are then walked in the opposite
                        // direction from the left case, so the route still ends on the box side.
                        if (LeftOrRight == "right")
                        {
                            // AllFaceG[idcount − 1] is the same solid as the second start-of-list
                            // pick above; idcount 0 gives index −1 and throws.
                            foreach (Face fa in (AllFaceG[idcount - 1] as Solid).Faces)
                            {
                                // This side uses a tolerance of 0.3, so NormalZ must lie between
                                // −1.3 and −0.7, a tighter downward test than the 0.6 used
                                // elsewhere.
                                if (fa.Area > 5 && Math.Abs(-1 - ((fa as PlanarFace).FaceNormal.Z)) < 0.3)
                                {
                                    targetFacetoDown = fa as PlanarFace;

                                    #region Create a line
                                    if (targetFacetoDown.Origin.Y + 0.2 >= (TheOffset_MM / 2 / 304.8))
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[0];//左上
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[2];//坐下

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            DShapeV[0] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    else
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[1];//左下
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[3];//左上

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            DShapeH[0] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    #endregion
                                }

                            }
                            // The first solid's downward faces replace index 0 again, so a match
                            // here wins over the one found on solid idcount − 1.
                            foreach (Face fa in (AllFaceG[0] as Solid).Faces)
                            {
                                if (fa.Area > 5 && Math.Abs(-1 - ((fa as PlanarFace).FaceNormal.Z)) < 0.3)
                                {
                                    targetFacetoDown = fa as PlanarFace;

                                    #region Create a line
                                    if (targetFacetoDown.Origin.Y + 0.2 >= (TheOffset_MM / 2 / 304.8))
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[0];//左上
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[2];//坐下

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            DShapeV[0] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    else
                                    {
                                        //add the face pont to the list
                                        XYZ HI3DPoint_from = targetFacetoDown.Triangulate().Vertices.ToList()[1];//左下
                                        XYZ HI3DPoint_to = targetFacetoDown.Triangulate().Vertices.ToList()[3];//左上

                                        using (Transaction temptr = new Transaction(doc, "createline"))
                                        {
                                            temptr.Start();
                                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(HI3DPoint_from, HI3DPoint_to);
                                            XYZ paraL = templine.Evaluate(0.5, true);
                                            temptr.Commit();
                                            DShapeH[0] = (Fi.GetTransform().OfPoint(paraL) - new XYZ(0, 0, 0.1));
                                        }

                                    }
                                    #endregion
                                }

                            }
                            totalDShape.Clear();
                            //arrange the position
                            for (int nn = DShapeV.Count - 1; nn >= 0; nn--)
                            {
                                // DShapeV is walked from its last point down; after
                                // DShapeV[Count−2] four points toward DShapeV[1] are inserted, at
                                // 30%, 60%, 72.5% and 95%.
                                if (nn == DShapeV.Count - 2)
                                {

                                    totalDShape.Add(DShapeV[nn]);
                                    using (Transaction temptr = new Transaction(doc, "ts"))
                                    {
                                        temptr.Start();
                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(DShapeV[DShapeV.Count - 2], DShapeV[1]);
                                        totalDShape.Add((templine.Evaluate(0.3, true)));
                                        totalDShape.Add((templine.Evaluate(0.6, true)));
                                        totalDShape.Add((templine.Evaluate(0.725, true)));
                                        totalDShape.Add((templine.Evaluate(0.95, true)));
                                        temptr.Commit();
                                    }

                                }
                                else
                                {
                                    totalDShape.Add(DShapeV[nn]);
                                }
                            }
                            for (int nn = 0; nn < DShapeH.Count; nn++)
                            {

                                // Tested before nn == 1, so with exactly two points in DShapeH
                                // only the end interpolation runs. With H0–H3: H0, H1, four points
                                // toward H2, H2, three points toward H3, H3.
                                if (nn == DShapeH.Count - 1)
                                {
                                    using (Transaction temptr = new Transaction(doc, "ts"))
                                    {
                                        temptr.Start();
                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(DShapeH[DShapeH.Count - 2], DShapeH[DShapeH.Count - 1]);

                                        totalDShape.Add((templine.Evaluate(0.5, true)));
                                        totalDShape.Add((templine.Evaluate(0.9, true)));
                                        totalDShape.Add((templine.Evaluate(0.95, true)));
                                        temptr.Commit();
                                        totalDShape.Add(DShapeH[nn]);
                                    }
                                }
                                else if (nn == 1)
                                {
                                    totalDShape.Add(DShapeH[nn]);
                                    using (Transaction temptr = new Transaction(doc, "ts"))
                                    {
                                        temptr.Start();
                                        Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(DShapeH[1], DShapeH[DShapeH.Count - 2]);
                                        totalDShape.Add((templine.Evaluate(0.08, true)));
                                        totalDShape.Add((templine.Evaluate(0.15, true)));
                                        totalDShape.Add((templine.Evaluate(0.525, true)));
                                        totalDShape.Add((templine.Evaluate(0.75, true)));
                                        temptr.Commit();
                                    }
                                }
                                else
                                {
                                    totalDShape.Add(DShapeH[nn]);
                                }
                            }

                        }
                        #region 添加汇流箱的点
                        // Extends every route from its last panel point to the box: straight down
                        // by 1, 3 and 5 feet, then to box height minus 5 feet at the same X and Y.
                        XYZ lastPoint = totalDShape[totalDShape.Count - 1];
                        totalDShape.Add(lastPoint - new XYZ(0, 0, 1));
                        totalDShape.Add(lastPoint - new XYZ(0, 0, 3));
                        totalDShape.Add(lastPoint - new XYZ(0, 0, 5));
                        totalDShape.Add(new XYZ(lastPoint.X, lastPoint.Y, HuiLiuXiangPoint.Z -5));
                        using (Transaction temptr = new Transaction(doc, "createlastline"))
                        {
                            temptr.Start();
                            // A horizontal run at box Z − 5 from under the panel to under the box
                            // is sampled at 10%, 20%, 50%, 80% and 92% so the spline follows it
                            // closely.
                            Autodesk.Revit.DB.Line templine = Autodesk.Revit.DB.Line.CreateBound(new XYZ(lastPoint.X, lastPoint.Y, HuiLiuXiangPoint.Z - 5), HuiLiuXiangPoint - new XYZ(0,0,5));
                            totalDShape.Add((templine.Evaluate(0.1, true)));
                            totalDShape.Add((templine.Evaluate(0.2, true)));
                            totalDShape.Add((templine.Evaluate(0.5, true)));
                            totalDShape.Add((templine.Evaluate(0.8, true)));
                            totalDShape.Add((templine.Evaluate(0.92, true)));
                            temptr.Commit();
                        }               
                        // Rises under the box: with the box at Z = 10 the last three points are at
                        // Z 5, 5.5 and 9.7, ending 0.3 feet below the insertion point.
                        totalDShape.Add(HuiLiuXiangPoint - new XYZ(0, 0, 5));
                        totalDShape.Add(HuiLiuXiangPoint - new XYZ(0, 0, 4.5));
                        totalDShape.Add(HuiLiuXiangPoint - new XYZ(0, 0, 0.3));
                        #endregion
                        // The duct is created and the workbook is updated while this transaction
                        // is open, so FT.Id is known when the sheet row is written; the
                        // transaction commits after the workbook is saved.
                        using (Transaction TS = new Transaction(doc, "CreatNewFlexDuct"))
                        {
                            TS.Start();

                            // Start and end tangents come from the first and last segments of the
                            // point list, so the duct leaves along the route's first step and
                            // arrives straight up into the box.
                            XYZ xyz1 = totalDShape[1] - totalDShape[0];
                            XYZ xyz2 = totalDShape[totalDShape.Count - 1] - totalDShape[totalDShape.Count - 2];
                            // Creates the cable with the system type, duct type and first level
                            // found above; totalDShape supplies the spline points in order.
                            FlexDuct FT = FlexDuct.Create(doc, MST.Id, FDT.Id, ll.Id, xyz1, xyz2, totalDShape);

                            // LookupParameter is called by name on both the new duct and the
                            // panel, so the duct type and panel family must carry "连接汇流箱" and
                            // "连接光伏板", and the duct "直径".
                            FT.LookupParameter("连接汇流箱").Set(HuiLiuXiangID.ToString());
                            FT.LookupParameter("连接光伏板").Set(Fi.Id.ToString());
                            Fi.LookupParameter("连接汇流箱").Set(HuiLiuXiangID.ToString());
                            // SetValueString reads "50" in the project's display units for that
                            // parameter.
                            FT.LookupParameter("直径").SetValueString("50");
                            //创建对应的
                            FileInfo fi1 = new FileInfo(OpenExcelInfo);
                            // Reopens the workbook from disk for each cable, so rows appended for
                            // earlier panels in this run are visible here.
                            using (ExcelPackage p = new ExcelPackage(fi1))
                            {
                                ExcelWorkbook workbook = p.Workbook;
                                //得到line sheet
                                ExcelWorksheet myworkSheet = workbook.Worksheets[1];
                                // find ends true only when a matching row took the branch for an
                                // already recorded cable id; every row that does not break sets it
                                // back to false.
                                bool find = false;//如果没有找到
                                if (myworkSheet.Dimension.Rows >= 2)
                                {
                                    // Data rows are searched from row 2 for the first whose column
                                    // 1 equals this panel's id; that row alone is updated.
                                    for (int j = 2; j <= myworkSheet.Dimension.Rows; j++)
                                    {
                                        string temp1 = ((myworkSheet.Cells[j, 1]).Value).ToString();

                                        if (temp1 == (tempeId).ToString())
                                        {
                                            // A matching row with no cable id yet gets this cable
                                            // and box id and is saved at once.
                                            if ((myworkSheet.Cells[j, 2]).Value == null)
                                            {
                                                (myworkSheet.Cells[j, 2]).Value = (FT.Id).ToString();
                                                (myworkSheet.Cells[j, 3]).Value = (HuiLiuXiangID).ToString();

                                                p.Save();

                                                break;
                                            }
                                            else
                                            {
                                                if ((myworkSheet.Cells[j, 2]).Value != null)
                                                {
                                                    // A matching row whose recorded cable no longer
                                                    // resolves, for example because it was deleted just
                                                    // before routing, is overwritten with the new cable
                                                    // and box; a row whose cable still exists is left
                                                    // unchanged.
                                                    ElementId recordedCableId = new ElementId(Convert.ToInt32((myworkSheet.Cells[j, 2]).Value));
                                                    Element recordedCable = doc.GetElement(recordedCableId);
                                                    if (recordedCable == null)
                                                    {
                                                        (myworkSheet.Cells[j, 2]).Value = (FT.Id).ToString();
                                                        (myworkSheet.Cells[j, 3]).Value = (HuiLiuXiangID).ToString();

                                                        p.Save();


                                                        find = true;

                                                        break;
                                                    }
                                                }
                                                find = true;
                                                break;


                                            }
                                        }
                                        find = false;
                                    }
                                }
                                // When find is still false after the search a new row is written
                                // just past the last used row, holding panel id, cable id and box
                                // id.
                                if (find == false)
                                {
                                    int lastRowCount = myworkSheet.Dimension.End.Row + 1;
                                    (myworkSheet.Cells[lastRowCount, 1]).Value = (tempeId).ToString();
                                    (myworkSheet.Cells[lastRowCount, 2]).Value = (FT.Id).ToString();
                                    (myworkSheet.Cells[lastRowCount, 3]).Value = (HuiLiuXiangID).ToString();

                                    p.Save();
                                }
                                if (myworkSheet.Dimension.Rows < 2)
                                {
                                    int lastRowCount = myworkSheet.Dimension.End.Row + 1;
                                    (myworkSheet.Cells[lastRowCount, 1]).Value = (tempeId).ToString();
                                    (myworkSheet.Cells[lastRowCount, 2]).Value = (FT.Id).ToString();
                                    (myworkSheet.Cells[lastRowCount, 3]).Value = (HuiLiuXiangID).ToString();

                                    p.Save();
                                }

                                // The worksheet is disposed before the package leaves its using
                                // block.
                                myworkSheet.Dispose();
                            }
                            TS.Commit();

                            #endregion



                        }
                    }
                          

                }
                #endregion
                #region 确定每个汇流箱有多少连接的变量,并设定被连接的数量
                // Box instances are found by type name containing "Ball_JiXianXiang" across the
                // whole document, not only the picked box, so every such box's parameters are
                // rebuilt from the sheet.
                List<FamilyInstance> HFList = new List<FamilyInstance>();
                FilteredElementCollector collector2 = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance));
                foreach (var element in collector2)
                {
                    if ((((element as FamilyInstance)).Symbol.Name).Contains("Ball_JiXianXiang"))
                    {
                        HFList.Add(element as FamilyInstance);
                    }
                }
                FileInfo FI = new FileInfo(OpenExcelInfo);
                // Reopens the workbook after all cables are recorded, so the counts below include
                // this run's rows.
                using (ExcelPackage p = new ExcelPackage(FI))
                {
                    ExcelWorkbook workbook = p.Workbook;
                    //得到line sheet
                    ExcelWorksheet myworkSheet = workbook.Worksheets[1];
                    List<int> temprow = new List<int>();
                    foreach (var hf in HFList)
                    {
                        temprow.Clear();
                        // Scans from row 1, so the header row is compared too, and collects every
                        // row whose column 3 equals this box's id.
                        for (int i = 1; i <= myworkSheet.Dimension.Rows; i++)
                        {
                            string temp1 = ((myworkSheet.Cells[i, 3]).Value).ToString();
                            if (temp1 == (hf.Id).ToString())//填入每一行的编号
                            {
                                temprow.Add(i);
                            }
                        }
                        //设置 当前汇流箱对应光伏焊接的个数
                        if (temprow.Count != 0)
                        {
                            using (Transaction tas=new Transaction(doc,"SetHuiLiuXiangParameter"))
                            {
                                tas.Start();
                                // Clears every parameter whose name contains "连接光伏板" before
                                // refilling, so slots left from a run with more panels do not keep
                                // old ids.
                                foreach (Parameter item in hf.Parameters)
                                {
                                    if (item.Definition.Name.Contains("连接光伏板"))
                                    {
                                        item.Set("");
                                    }
                                }
                                tas.Commit();
                                int cout = 1;
                                using (Transaction temptr=new Transaction(doc,"SetHuiLiuXiangParameter_newValue"))
                                {
                                    temptr.Start();
                                    foreach (var item in temprow)
                                    {
                                        // Panel ids fill numbered slots in row order starting at
                                        // 1: rows 3, 7 and 9 fill "连接光伏板1" to "连接光伏板3". The family
                                        // needs a numbered parameter for each matching row.
                                        hf.LookupParameter("连接光伏板" + cout).Set(((myworkSheet.Cells[item, 1]).Value).ToString());
                                        cout++;
                                    }
                                    temptr.Commit();
                                }
                               
                            }

                        }
                         // A box with no rows in the sheet has all its "连接光伏板" parameters emptied
                         // in one transaction.
                         if (temprow.Count == 0)
                        {
                            using (Transaction tas = new Transaction(doc, "SetHuiLiuXiangParameter_NullValue"))
                            {
                                tas.Start();
                                foreach (Parameter item in hf.Parameters)
                                {
                                    if (item.Definition.Name.Contains("连接光伏板"))
                                    {
                                        item.Set("");
                                    }
                                }
                                tas.Commit();
                            }
                             
                        }

                    }


                    // Deletes rows with any empty cell among the three columns; stepping i back
                    // re-checks the row that moved up into the deleted row's place, and the bound
                    // is read again on each pass as rows shrink.
                    for (int i = 1; i < myworkSheet.Dimension.Rows; i++)
                    {
                        object temp1 = ((myworkSheet.Cells[i, 1]).Value);
                        object temp2 = ((myworkSheet.Cells[i, 2]).Value);
                        object temp3 = ((myworkSheet.Cells[i, 3]).Value);

                        if (temp1 == null || temp2 == null || temp3 == null)
                        {
                            myworkSheet.DeleteRow(i);
                            i--;
                        }
                    }
                    // Saves the cleaned sheet once after all box parameters have been written.
                    p.Save();

                    myworkSheet.Dispose();
                }
                #endregion


            }

            else
            {
                // Nothing in the model or the workbook changes when the active view is not 3D.
                System.Windows.Forms.MessageBox.Show("请选择一个三维视图");
            }







            // Succeeded is returned on both the 3D and the non-3D path; errors raised above,
            // including a cancelled pick, leave Execute as exceptions instead.
            return Result.Succeeded;
        }
        /// <summary>
        /// Returns the smaller of the distances from OrgionPoint to the two corners. Example: point
        /// (0,0,0), minCJ (3,4,0) and maxCJ (6,8,0) give 5 and 10, so 5 is returned.
        /// </summary>
        private static double GetMinestIntoPoints(XYZ OrgionPoint, XYZ minCJ, XYZ maxCJ)
        {
            double minvalue = 0;
            double distanceToMinCJ = (minCJ.DistanceTo(OrgionPoint));
            double distanceToMaxCJ = (maxCJ.DistanceTo(OrgionPoint));
            // On equal distances the else branch returns the maxCJ distance, which has the same
            // value.
            if (distanceToMinCJ < distanceToMaxCJ)
            {
                minvalue = distanceToMinCJ;
            }
            else
            {
                minvalue = distanceToMaxCJ;
            }

            return minvalue;
        }


    }
}
