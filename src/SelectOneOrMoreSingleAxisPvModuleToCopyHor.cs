/*
 * Copies one picked single-axis photovoltaic support instance eastward a chosen number of times
 * and seats each copy on a terrain surface. Execute reads the spacing and count from a dialog,
 * picks the first topography whose name contains "地形", and stores it in CorrectTopoGraph, which
 * DrawPoint needs before any ray is cast. For each copy, GetFourPointOfSolarLevel casts vertical
 * rays through DrawPoint, builds a reference plane through the ground hits and leaves the
 * placement point in Orgin, which Execute reads straight afterwards. The copy is hosted on that
 * plane, adjusted, shifted by the height step and given the next drawing label. GetPointsByZUp
 * separately reads a world-space vertex from an up- or down-facing face of an instance's symbol
 * geometry.
 */
#region 命名空间
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using AddRecoder;
#endregion
namespace PridaLor
{
    /// <summary>
    /// Manual transaction mode means the command opens and commits each of its own transactions;
    /// every step in the copy loop commits separately.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    class SelectOneOrMoreSingleAxisPvModuleToCopyHor : Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// 方钢路径
        /// </summary>
        public string DllPath = @"C:\ProgramData\Autodesk\Revit\Addins\2017\LorlazaBuliding\";
        /// <summary>
        /// 纠正点的地形
        /// </summary>
        public TopographySurface CorrectTopoGraph = null;
        /// <summary>
        /// 原点在世界坐标系的点
        /// </summary>
        public XYZ Orgin = XYZ.Zero;
        /// <summary>
        /// 向东方向阵列距离
        /// </summary>
        public double OneSolarX = 0;
        /// <summary>
        /// 向北方向阵列距离
        /// </summary>
        public double OneSolarY = 0;
        /// <summary>
        /// X方向阵列个数
        /// </summary>
        public double SolarXCount = 0;
        /// <summary>
        /// Y方向阵列个数
        /// </summary>
        public double SolarYCount = 0;
        /// <summary>
        /// 组件宽度
        /// </summary>
        public double PvModuleWidth = 0;
        /// <summary>
        /// 组件高度
        /// </summary>
        public double PvModuleHight = 0;
        /// <summary>
        /// Copies are chained: each new instance becomes the base point for the next, so the row
        /// grows eastward one module footprint plus the spacing at a time.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            AddRecoder.AddRecoder addrecoder = new AddRecoder.AddRecoder();
            addrecoder.ToolsName = "光伏布置";
            addrecoder.PlatformName = "光伏设计平台";
            addrecoder.Do();

            List<FamilyInstance> InstanceAll = new List<FamilyInstance>();
            Document Revit_Doc = commandData.Application.ActiveUIDocument.Document;
            // DrawPoint's ReferenceIntersector needs a View3D, so a non-3D active view is refused
            // before anything else is done.
            if (!(Revit_Doc.ActiveView is View3D)) { message = "请选择一个三维视图"; return Result.Failed; }

            Selection Revit_Selection = commandData.Application.ActiveUIDocument.Selection;

            Autodesk.Revit.DB.View ActiveView = Revit_Doc.ActiveView;

            // Cancelling the pick makes Revit throw, which ends the command before any dialog or
            // transaction.
            Reference SelectObject = Revit_Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "选择一个组件作为道平单轴支架阵列模板");

            FamilyInstance Selected_Instance = Revit_Doc.GetElement(SelectObject) as FamilyInstance;

            /////阵列距离
            CopyArrayParameterInput Cape = new CopyArrayParameterInput();
            Cape.label_CopyDir.Text = "横向阵列距离";
            // The dialog is modal; nothing is created unless it reports IsSure afterwards, and the
            // command still returns Succeeded if it does not.
            Cape.ShowDialog();

            FilteredElementCollector  CollectorTopos= new FilteredElementCollector(Revit_Doc).OfClass(typeof(TopographySurface));

            List<TopographySurface> AllTopoGraphs = new List<TopographySurface>();

            foreach (TopographySurface CTopo in CollectorTopos)
            {
                // Topography surfaces with no value in "名称" return null here and are skipped by
                // the check below.
                string TopoName = CTopo.LookupParameter("名称").AsString();

                if (TopoName!=null && TopoName.Contains("地形"))
                {
                    AllTopoGraphs.Add(CTopo);

                }
            }

            //修正点的地形
            if (AllTopoGraphs.Count == 0) { message = "请先创建名称含“地形”的地形表面，谢谢"; return Result.Failed; }
            // With several matching surfaces, only the first one found by the collector is used
            // for every ray cast.
            CorrectTopoGraph = AllTopoGraphs[0];

            ElementClassFilter level_filter = new ElementClassFilter(typeof(Level));

            FilteredElementCollector Level_Collect = new FilteredElementCollector(Revit_Doc);

            FilteredElementCollector level_collect_list = Level_Collect.WherePasses(level_filter);

            List<Element > level_list = level_collect_list.ToList();

            Level BaseLevel = level_list[0] as Level;



            if (Cape.IsSure)
            {

                ///获取偏移的距离
                double OffestDistance = Cape.CopyDistance/304.8;

                FamilySymbol Selected_FamilySymbol = Selected_Instance.Symbol;

                double AngleBeforeRotate =Selected_Instance.LookupParameter("追踪太阳角度").AsDouble() * 180 / Math.PI;

                double RotateAngle = AngleBeforeRotate;

                // Width and length come from the family type and are stored in fields because
                // GetFourPointOfSolarLevel uses them to space its sample points.
                PvModuleWidth = Selected_FamilySymbol.LookupParameter("组件宽度").AsDouble();

                PvModuleHight = Selected_FamilySymbol.LookupParameter("组件长度").AsDouble();

                XYZ FirstLocationPoint = (Selected_Instance.Location as LocationPoint).Point;

                BoundingBoxXYZ SelectedBox = Selected_Instance.get_BoundingBox(ActiveView);

                // The template's X extent in the active view is used as the footprint each copy
                // steps over, so copies sit edge to edge plus the spacing.
                double SingleArrayDistance = SelectedBox.Max.X - SelectedBox.Min.X;

                List<FamilyInstance> FinalInstance = new List<FamilyInstance>();

                FinalInstance.Add(Selected_Instance);


                    // The loop runs CopyCount times, and each pass makes one new instance relative
                    // to the one made just before it.
                    for (int i = 0; i < Cape.CopyCount; i++)
                    {
                        // Example: a base point at X = 10 with a box width of 6 and a 500 mm
                        // spacing gives a seed X of 10 + 6 + 1.640 = 17.640, with Y and Z kept.
                        XYZ DrawSeed = new XYZ(FirstLocationPoint.X + SingleArrayDistance + OffestDistance, FirstLocationPoint.Y, FirstLocationPoint.Z);

                        XYZ SunDirectionPoint = DrawPoint(Revit_Doc, DrawSeed, new XYZ(0, 0, -9999), ActiveView as View3D);

                        ///获取交点
                        ReferencePlane FinalPlane = GetFourPointOfSolarLevel(DrawSeed, Revit_Doc, ActiveView, Selected_FamilySymbol);
                        // A null plane ends the command, but copies from earlier passes and the
                        // reference planes already made stay in the model because their
                        // transactions were committed.
                        if (FinalPlane == null) { message = "复制的支架超出了地形范围"; return Result.Failed; }

                        Transaction Tran_Creation = new Transaction(Revit_Doc, "CreateSydeTia");

                        Tran_Creation.Start();

                        double Res_RefPlane = FinalPlane.GetPlane().Normal.AngleTo(XYZ.BasisZ);

                            Selected_FamilySymbol.Activate();

                            XYZ PlaneXVec = FinalPlane.GetPlane().XVec;

                            // The copy is hosted on the terrain-fitted plane at Orgin, the ground
                            // hit under the seed that GetFourPointOfSolarLevel just set, with -X
                            // as its reference direction.
                            FamilyInstance New_FamilyInstance = Revit_Doc.Create.NewFamilyInstance(FinalPlane.GetReference(), Orgin, new XYZ(-1, 0, 0), Selected_FamilySymbol);

                            XYZ NewLocationPoint = (New_FamilyInstance.Location as LocationPoint).Point;

                            Parameter ParaOffest = New_FamilyInstance.LookupParameter("偏移");

                            // SetValueString parses "-0.7" in the project's display units, not in
                            // internal feet.
                            ParaOffest.SetValueString("-0.7");


                            Tran_Creation.Commit();

                            Transaction AngleSet = new Transaction(Revit_Doc, "SetAngle");

                            AngleSet.Start();

                        
                            // The tracking angle is reset in its own transaction after the
                            // instance has been committed.
                            New_FamilyInstance.LookupParameter("追踪太阳角度").SetValueString("0");

                            AngleSet.Commit();


                            FinalInstance.Add(New_FamilyInstance);

                            // The previous instance is the entry just before the new one; on the
                            // first pass this is the picked template.
                            FamilyInstance Previous =FinalInstance[FinalInstance.Count - 1 - 1];

                            string DrawingLabel = "";

                            string LastDrawingLabel ="";
                            int Number = 0;

                            if(Previous.LookupParameter("注释")!=null)
                            {
                                 DrawingLabel = Previous.LookupParameter("注释").AsString() ?? "";

                                 // Only a label ending in two digits is numbered on; for any other
                                 // label Number stays 0.
                                 if (DrawingLabel.Length >= 2 && int.TryParse(DrawingLabel.Substring(DrawingLabel.Length - 2, 2), System.Globalization.NumberStyles.None, null, out Number))
                                     Number = Number + 1;
                            }

                            // The two digits read are replaced by the next number, kept to two
                            // digits ("A09" becomes "A10"); any other label is copied as it is.
                            LastDrawingLabel = Number > 0 ? DrawingLabel.Substring(0, DrawingLabel.Length - 2) + Number.ToString("00") : DrawingLabel;



                            // This is the same instance as New_FamilyInstance, since it was just
                            // added as the last list entry.
                            FamilyInstance New_FamilyInstance1 = FinalInstance[FinalInstance.Count - 1];


                            XYZ PreviousPoint  = (Previous.Location as LocationPoint).Point;

                            XYZ MyOne = (New_FamilyInstance1.Location as LocationPoint).Point;

                            // CuouPlaneZOffset is the Z difference between the previous and new
                            // instance per foot of spacing; the new instance is moved along its own
                            // X axis by CarryLenth, that Z difference itself (zero spacing included).
                            double CuouPlaneZOffset = (PreviousPoint.Z - MyOne.Z) / (OffestDistance);

                            // Example: a previous Z of 5.0 and a new Z of 4.2 give a CarryLenth of
                            // 0.8 ft, so the copy moves 0.8 ft along its own X axis.
                            double CarryLenth = PreviousPoint.Z - MyOne.Z;

                            Transaction MoveTran = new Transaction(Revit_Doc, "MoveInstance");

                            MoveTran.Start();

                            XYZ ZeroPoint = (New_FamilyInstance1.Location as LocationPoint).Point;

                            // OfVector turns the instance's local X offset into a world vector, so
                            // the move follows the copy's orientation on the tilted plane.
                            XYZ TransltaionSource = (New_FamilyInstance1.GetTransform().OfVector(new XYZ(CarryLenth, 0, 0)));

                            New_FamilyInstance1.Location.Move(TransltaionSource);

                            New_FamilyInstance.LookupParameter("注释").Set(LastDrawingLabel);


                            MoveTran.Commit();


                            // The next seed is taken from the copy after it has moved, which
                            // chains the spacing from copy to copy.
                            FirstLocationPoint = (New_FamilyInstance.Location as LocationPoint).Point;

                        }

            }


            return Result.Succeeded;

        }
        /// <summary>
        /// 通过和地面求交法来获取一个三维点的z坐标
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="point"></param>
        /// <param name="sundirection"></param>
        /// <param name="activeview"></param>
        /// <returns></returns>
        public XYZ DrawPoint(Document doc, XYZ point, XYZ sundirection, View3D activeview)
        {
            // If the ray misses or any step throws, the world origin is returned, which callers
            // cannot tell apart from a real hit.
            XYZ TempPoint = new XYZ(0, 0, 0);

            XYZ SunDirection = sundirection;

            ElementClassFilter Familyinstance_filter = new ElementClassFilter(typeof(TopographySurface));


            try
            {
                // Only the corrected topography is searched, and the intersector looks for faces
                // in the given 3D view; Execute stops first when the active view is not 3D.
                ReferenceIntersector TopWasIntersector = new ReferenceIntersector(CorrectTopoGraph.Id, FindReferenceTarget.Face, activeview);

                // The direction is normalised, so only its sign matters; callers pass -9999 or
                // -10000 in Z to cast straight down.
                ReferenceWithContext TopoReference = TopWasIntersector.FindNearest(point, SunDirection.Normalize());

                if (TopoReference != null)
                {
                        try
                        {
                            Reference TopPickReference = TopoReference.GetReference();

                            XYZ TopWasPoint = TopPickReference.GlobalPoint;

                            // The returned point sits 3 ft above the ground hit, in internal
                            // units.
                            TempPoint = TopWasPoint + new XYZ(0, 0,  3);

                        }
                        catch (Exception exx)
                        {
                            MessageBox.Show(exx.ToString());
                        }
                    
                }


            }
            catch (Exception ex)
            {

            }

            return TempPoint;


        }

        public ReferencePlane GetFourPointOfSolarLevel(XYZ offest,Document doc,Autodesk.Revit.DB.View activeview ,Autodesk.Revit.DB.FamilySymbol fs)
        {
            // Orgin is reset on every call, so a miss at the seed leaves the placement point at
            // the world origin.
            Orgin = new XYZ(0, 0, 0);

            // The seed is raised very high so the downward ray starts above any terrain and the
            // nearest hit is the top surface.
            offest = offest + new XYZ(0, 0, 88888888);

            // Example: with a module width of 4, the left and right samples sit 2 ft either side
            // of the seed, and the up sample sits the module length north of it.
            XYZ orgin_left = offest - new XYZ(PvModuleWidth / 2, 0, 0);

            XYZ origin_right = offest + new XYZ(PvModuleWidth / 2, 0, 0);

            XYZ origin_up = offest + new XYZ(0, PvModuleHight, 0);

            ///求取组件和地面的交点
            XYZ orgin_leftPoint = DrawPoint(doc, orgin_left, new XYZ(0, 0, -10000), activeview as View3D);

            XYZ orgin_rightPoint = DrawPoint(doc, origin_right, new XYZ(0, 0, -10000), activeview as View3D);

            XYZ origin_upPoint = DrawPoint(doc, origin_up, new XYZ(0, 0, -10000), activeview as View3D);

            Transaction FourPointCreation = new Transaction(doc, "CreatePlane");

            FourPointCreation.Start();

            // The centre hit is stored in the shared Orgin field inside the transaction, and
            // Execute places the copy there.
            Orgin = DrawPoint(doc, offest, new XYZ(0, 0, -10000), activeview as View3D);

            // Points that miss the ground all collapse onto the origin, so the three points can
            // coincide; then no plane is created and null is returned.
            ReferencePlane replane = null;
            // The plane runs through three hits: centre, north and east. The west sample is cast
            // but does not define the plane.
            try { replane = doc.Create.NewReferencePlane2(Orgin, origin_upPoint, orgin_rightPoint, doc.ActiveView); }
            catch (Autodesk.Revit.Exceptions.ArgumentException) { }

            // The transaction is committed even when no plane was made, so the caller only sees
            // the null return.
            FourPointCreation.Commit();

            return replane;

        }
         /// <summary>
        /// 获取找到对应直接平面的4个点，参数为Y向 投影线和XY平面的交点,Y向上但是要求平面的法线方向向下
        /// </summary>
        /// <param name="CompareNumber"></param>
        /// <param name="Revit_Doc"></param>
        /// <param name="BaseLevel"></param>
        /// <param name="fi"></param>
        /// <param name="CompareGoi"></param>
        /// <returns></returns>
        private XYZ GetPointsByZUp(int CompareNumber, Document Revit_Doc, Level BaseLevel, FamilyInstance fi, int CompareGoi, string ZupAndDown)
        {
            List<GeometryObject> geobjects = new List<GeometryObject>();

            // Face references are needed so that individual faces can be used later.
            Options opt = new Options();

            ///要设置计算面参考，否则无法获取到单个面
            opt.ComputeReferences = true;

            GeometryElement geoole = fi.get_Geometry(opt);
            ///获取所有的实体几何
            foreach (GeometryObject go in geoole)
            {
                // Only geometry nested in instances is read, taken from the symbol geometry; its
                // coordinates are in the family's own space until transformed.
                if (go.GetType() == typeof(Autodesk.Revit.DB.GeometryInstance))
                {
                    foreach (GeometryObject go1 in (go as GeometryInstance).GetSymbolGeometry())
                    {
                        if (go1 != null)
                        {
                            if ((go1 as Solid).Faces.Size > 0)
                            {
                                geobjects.Add(go1);
                            }
                        }
                    }
                }
            }

            PlanarFace Final_PanelFace = null;

            PlanarFace pf = null;

            XYZ YSursed = new XYZ();


           ///根据所有实体几何寻找实体几何利
            if ((geobjects[CompareGoi] as Solid) != null)
            {
                if ((geobjects[CompareGoi] as Solid).Faces.Size > 0)
                {

                    foreach (Face mFace in (geobjects[CompareGoi] as Solid).Faces)
                    {
                        if (ZupAndDown == "Zup")
                        {
                            // Faces of 5 square feet or less are ignored; the normal's Z sign then
                            // chooses top faces for "Zup" and bottom faces for "ZDown".
                            if (mFace.Area > 5)
                            {
                                if ((mFace as PlanarFace).FaceNormal.Z > 0)
                                {
                                    pf = mFace as PlanarFace;
                                    // CompareNumber picks a vertex of the face's triangulation,
                                    // and the instance transform moves it into world coordinates;
                                    // when several faces match, the last one read wins.
                                    XYZ CompareSource1 = pf.Triangulate().Vertices.ToList<XYZ>()[CompareNumber];
                                    YSursed = fi.GetTransform().OfPoint(CompareSource1);
                                }
                            }
                        }
                        if (ZupAndDown == "ZDown")
                        {
                           
                                if (mFace.Area > 5)
                                {
                                    if ((mFace as PlanarFace).FaceNormal.Z < 0)
                                    {
                                        pf = mFace as PlanarFace;
                                        XYZ CompareSource2 = pf.Triangulate().Vertices.ToList<XYZ>()[CompareNumber];
                                        YSursed = fi.GetTransform().OfPoint(CompareSource2);
                                    }
                                }                    
                        }


                    }
                }
            }

            // If no face matches, the default XYZ at the origin is returned.
            return YSursed;


        }
        
      }
}
