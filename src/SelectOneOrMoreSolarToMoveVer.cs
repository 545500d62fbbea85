/*
 * Moves selected photovoltaic array DirectShapes along the Y axis by a distance entered in a
 * dialog, and rebuilds each one as a tilted quad resting on a named topography surface. Execute
 * gathers the picked DirectShapes and stores the first terrain whose "名称" contains "地形" in
 * CorrectTopoGraph. It then prepares a blue material and, for each shape, shifts the lowest X/Y
 * corner of its first face. GetPointXyzs turns that corner into four corners by casting rays onto
 * the terrain through DrawElvationPoint, and DrawDirectShap builds the replacement from two
 * triangles. CorrectTopoGraph and pvModuleElvation are shared state that must be set before the
 * ray-casting helpers run, and the originals are deleted only after every replacement is built.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB.Architecture;
using System.IO;
using System.Text;

using Autodesk.Revit.DB.Structure;


namespace PridaLor
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so every write
    /// below (material, new shapes, deletion, reference plane) runs inside its own explicit
    /// Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    class SelectOneOrMoreSolarToMoveVer : IExternalCommand
    {
        public string DllPath = @"C:\ProgramData\Autodesk\Revit\Addins\2017\LorlazaBuliding\";

        /// <summary>
        /// Terrain that every ray cast in DrawPoint and DrawElvationPoint is limited to; Execute
        /// must assign it before either helper is called.
        /// </summary>
        public TopographySurface CorrectTopoGraph = null;

        /// <summary>
        /// Set by GetFourPointOfSolarLevel to the terrain hit under its offset corner.
        /// </summary>
        public XYZ Orgin = XYZ.Zero;
        /// <summary>
        /// Per-module size in millimetres; GetFourPointOfSolarLevel multiplies it by the module
        /// count and divides by 304.8 to get feet.
        /// </summary>
        public double OneSolarX = 0;
        public double OneSolarY = 0;

        public double SolarXCount = 0;

        public double SolarYCount = 0;

        /// <summary>
        /// Height in feet that DrawElvationPoint adds above each terrain hit; Execute sets it from
        /// 1.65 m (about 5.41 ft) for each shape.
        /// </summary>
        public double pvModuleElvation = 0;

        /// <summary>
        /// Parsed from the "安装" text: distance is the first '_' field (run along X) and
        /// distanceZong the second (slope length), both used directly as feet.
        /// </summary>
        public double distance = 0;
        public double distanceZong = 0;


        public Result Execute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {

            List<DirectShape> ListDirectShap = new List<DirectShape>();
            List<ElementId> ListDirectShapId = new List<ElementId>();
            AddRecoder.AddRecoder addrecoder = new AddRecoder.AddRecoder();
            addrecoder.ToolsName = "光伏布置";
            addrecoder.PlatformName = "光伏设计平台";
            addrecoder.Do();
            //从应用程序界面中获得Document对象，Document对象包含了Project中所有的数据
            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;
            // ReferenceIntersector needs a View3D, so the command refuses any other active view
            // before the user is asked to pick.
            if (!(doc.ActiveView is View3D)) { message = "请选择一个三维视图"; return Result.Failed; }

            //从应用程序界面中获取
            Autodesk.Revit.UI.Selection.Selection selection = commandData.Application.ActiveUIDocument.Selection;



            //获得当前视图。
            Autodesk.Revit.DB.View activeview = doc.ActiveView;

            //选择对
            IList<Reference> selecteddirectshap = selection.PickObjects(ObjectType.Element);

            // Picked elements that are not DirectShapes are skipped without a message; only the
            // kept ones are moved and later deleted.
            foreach (Reference selecteedreference in selecteddirectshap)
            {
                if (doc.GetElement(selecteedreference) is DirectShape)
                {
                    ListDirectShap.Add(doc.GetElement(selecteedreference) as DirectShape);
                    ListDirectShapId.Add((doc.GetElement(selecteedreference) as DirectShape).Id);
                }

            }


            //弹出

            MoveParameterInput movePara = new MoveParameterInput();
            movePara.Lable_MoveDir.Text = "纵向向移动距离";

            // The dialog is modal, so NeedToMove, Angle and IsClickDown are read only after it
            // closes.
            movePara.ShowDialog();

            double anglevaule = movePara.Angle;

            #region //获得地形

            //获得地形

            FilteredElementCollector collectortopo = new FilteredElementCollector(doc)
                                            .OfClass(typeof(TopographySurface));

            List<TopographySurface> ListTopgraph = new List<TopographySurface>();


            // Surfaces without a "名称" value return null and are passed over by the null check
            // below.
            foreach (TopographySurface topgraph in collectortopo)
            {
                string name = topgraph.LookupParameter("名称").AsString();
                if (name != null)
                {
                    if (name.Contains("地形"))
                    {
                        ListTopgraph.Add(topgraph);
                    }
                }
            }

            // Only the first surface whose "名称" contains "地形" is used for all terrain hits. If no
            // surface matches, the command fails before any shape is touched.
            if (ListTopgraph.Count == 0) { message = "请先创建名称含“地形”的地形表面，谢谢"; return Result.Failed; }
            CorrectTopoGraph = ListTopgraph[0];

            #endregion

            // Returns a one-element list; its single material is used for every new shape.
            List<Material> materials1 = CreateMaterial(doc);

            //获得定位标高

            ElementClassFilter filterLevels = new ElementClassFilter(typeof(Autodesk.Revit.DB.Level));
            FilteredElementCollector collectorlevel1 = new FilteredElementCollector(doc);
            IEnumerable<Element> levelpass = collectorlevel1.WherePasses(filterLevels);

            List<Element> ListLevel = levelpass.ToList();

            // Takes whichever Level the collector yields first.
            Autodesk.Revit.DB.Level BaseLevel = ListLevel[0] as Level;

            //获得中点

            if (movePara.IsClickDown)
            {
                // Each shape is rebuilt in turn; a failure returns at once, leaving shapes built
                // earlier in place and all originals undeleted, because deletion runs only after
                // the loop.
                for (int i = 0; i < ListDirectShap.Count; i++)
                {
                    
                        DirectShape directShap = ListDirectShap[i];
                        // NeedToMove is in millimetres; dividing by 304.8 mm per foot gives
                        // Revit's internal feet, e.g. 3048 mm becomes 10 ft.
                        double moveValue = movePara.NeedToMove / 304.8;
                        // Degrees; GetPointXyzs converts to radians.
                        double anglevalue = movePara.Angle;


                        XYZ OldCenter = XYZ.Zero;

                        #region MyRegion

                        Options geo_Option = new Options();

                        geo_Option.ComputeReferences = true;
                        // The first solid with any faces supplies the face whose vertices locate
                        // the shape.
                        GeometryElement geomElement = ListDirectShap[i].get_Geometry(geo_Option);
                        FaceArray faceArray = new FaceArray();


                        List<XYZ> ListGeometry = new List<XYZ>();
                        if (geomElement != null)
                        {
                            foreach (Solid geomObj in geomElement)
                            {
                                if (geomObj != null)
                                {
                                    if (geomObj.Faces.Size != 0)
                                    {
                                        faceArray = geomObj.Faces;
                                        break;
                                    }
                                }
                            }

                            // Only the first face is used; its triangulation vertices give the
                            // shape's footprint.
                            foreach (Face f in faceArray)
                            {
                                PlanarFace pf = f as PlanarFace;
                                ListGeometry = pf.Triangulate().Vertices.ToList();
                                break;
                            }
                        }
                        // Large sentinels so the first vertex always becomes the running minimum.
                        double MinX = 9999999999;
                        double MinY = 9999999999;

                        foreach (XYZ xyz in ListGeometry)
                        {
                            if (xyz.X < MinX)
                            {
                                MinX = xyz.X;
                            }

                            if (xyz.Y < MinY)
                            {
                                MinY = xyz.Y;
                            }
                        }



                        // The corner combines the smallest X and smallest Y over all vertices with
                        // the first vertex's Z, e.g. vertices (2,5,10), (6,5,10), (6,8,12) give
                        // (2,5,10).
                        OldCenter = new XYZ(MinX, MinY, ListGeometry[0].Z);
                        #endregion

                        BoundingBoxXYZ bb = ListDirectShap[i].get_BoundingBox(activeview);


                        //获得组件的标高
                        double solarElvation = 1.65;

                        // 1.65 m converts to about 5.41 ft; DrawElvationPoint lifts every corner
                        // by this amount above the terrain.
                        pvModuleElvation = UnitUtils.Convert(solarElvation, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_DECIMAL_FEET);


                        //获得截面法矢量
                        XYZ Direction = XYZ.Zero;



                        // The "安装" text has the form "<length>_<slope length>", e.g. "3.2_2.1"
                        // gives distance 3.2 and distanceZong 2.1; DrawDirectShap writes the same
                        // text back so the new shape can be moved again.
                        string modulename = ListDirectShap[i].LookupParameter("安装").AsString();

                        double h = Convert.ToDouble(modulename.Split('_')[0]);

                        distance = Convert.ToDouble((modulename.Split('_')[0]));
                        distanceZong = Convert.ToDouble((modulename.Split('_')[1]));
                        // Both branches amount to adding moveValue to Y: 10 ft moves the corner to
                        // Y+10, -10 ft to Y-10, and zero leaves it unchanged.
                        if (moveValue > 0)
                        {
                            Direction = (OldCenter + new XYZ(0, Math.Abs(moveValue), 0));
                        }
                        else
                        {
                            Direction = (OldCenter - new XYZ(0, Math.Abs(moveValue), 0));
                        }

                        //绘制点     
                        XYZ D = DrawPoint(doc, Direction, new XYZ(0, 0, -9999), activeview as View3D);

                        distance = Convert.ToDouble((modulename.Split('_')[0]));
                        distanceZong = Convert.ToDouble((modulename.Split('_')[1]));

                        ///获得观测点列表
                        List<XYZ> ListFour;
                        // DrawElvationPoint throws InvalidOperationException when a corner misses
                        // the terrain; its message becomes the command's failure message.
                        try { ListFour = GetPointXyzs(Direction, doc, activeview, distance, distanceZong, anglevalue); }
                        catch (InvalidOperationException ex) { message = ex.Message; return Result.Failed; }

                        //绘制块状，绘制一个模块

                        if (!DrawDirectShap(doc, ListFour, materials1[0], "test", modulename))
                        {
                            message = "光伏方阵创建失败";
                            return Result.Failed;
                        }
                        OldCenter = Direction;
                    
                }

                // The originals are deleted together in one transaction, after all replacements
                // have been committed.
                using (Transaction t = new Transaction(doc, "deleteOld"))
                {
                    t.Start();

                    doc.Delete(ListDirectShapId);
                    t.Commit();

                }


            }


            return Autodesk.Revit.UI.Result.Succeeded;
        }



        /// <summary>
        /// Builds a quad tilted about the X axis: the near edge (points 1 and 4) sits on the
        /// terrain, and the far edge is Higth·cos(angle) further along Y and raised by
        /// Higth·sin(angle). For example, angle 30° and Higth 2 put points 2 and 3 about 1.732 ft
        /// further in Y and 1.0 ft higher than their terrain hits.
        /// </summary>
        private List<XYZ> GetPointXyzs(XYZ xYZ, Document document, Autodesk.Revit.DB.View view3D, double Length, double Higth, double angle)
        {
            double angle1 = angle * Math.PI / 180.0;
            List<XYZ> listPoint = new List<XYZ>();
            // The 6000 ft lift and the downward ray only matter for X and Y, since
            // DrawElvationPoint starts each ray high above the terrain.
            XYZ point1 = DrawElvationPoint(document,
                     xYZ + new XYZ(0, 0, 6000.0), new XYZ(0, 0, -9999), view3D as View3D);

            XYZ point2 = DrawElvationPoint(document,
                     xYZ + new XYZ(0, Higth * Math.Cos(angle1), 6000.0), new XYZ(0, 0, -9999), view3D as View3D) + new XYZ(0, 0, Higth * Math.Sin(angle1));

            XYZ point3 = DrawElvationPoint(document,
                     xYZ + new XYZ(Length, Higth * Math.Cos(angle1), 6000.0), new XYZ(0, 0, -9999), view3D as View3D) + new XYZ(0, 0, Higth * Math.Sin(angle1));

            XYZ point4 = DrawElvationPoint(document,
                    xYZ + new XYZ(Length, 0, 6000.0), new XYZ(0, 0, -9999), view3D as View3D);
            // The order 1-2-3-4 walks round the quad, which DrawDirectShap relies on when it
            // splits it along the 1-3 diagonal.
            listPoint.Add(point1);
            listPoint.Add(point2);
            listPoint.Add(point3);
            listPoint.Add(point4);
            return listPoint;
        }


        /// <summary>
        /// Looks for any material whose name contains "ShadowMat11" and reuses the first match;
        /// only when none exists is "ShadowMat11" created, coloured blue (0,0,255), inside its own
        /// transaction.
        /// </summary>
        private List<Material> CreateMaterial(Document document)
        {
            bool b = false;
            List<Material> materialsReturn = new List<Material>();
            List<ElementId> materialsToDel = new List<ElementId>();
            FilteredElementCollector collector2 = new FilteredElementCollector(document).OfClass(typeof(Material));

            foreach (Material m in collector2)
            {
                if (m.Name.Contains("ShadowMat11"))
                {
                    b = true;
                    materialsToDel.Add(m.Id);
                }
            }

            if (!b)
            {
                using (Autodesk.Revit.DB.Transaction t = new Transaction(document, "CreateShadowMaterial"))
                {
                    t.Start();
                    document.Delete(materialsToDel);
                    ElementId id = Autodesk.Revit.DB.Material.Create(document, "ShadowMat11");
                    Material m = document.GetElement(id) as Material;
                    m.Color = new Autodesk.Revit.DB.Color(0, 0, 255);
                    materialsReturn.Add(m);
                    t.Commit();
                }


            }
            else
            {
                materialsReturn.Add(document.GetElement(materialsToDel[0]) as Material);

            }

            return materialsReturn;
        }




        /// <summary>
        /// 绘制directShape
        /// </summary>
        /// <param name="RevitDoc"></param>
        /// <param name="faces"></param>
        /// <param name="materials1"></param>
        private static bool DrawDirectShap(Document RevitDoc, List<XYZ> faces, Material materials1, string name,string MoudleName)
        {
            // One transaction covers creating the DirectShape, adding both triangles and setting
            // its parameters, so any rollback also discards the new element.
            Transaction trans = new Autodesk.Revit.DB.Transaction(RevitDoc, "asdas");



            trans.Start();
            // The quad is split along the diagonal from corner 0 to corner 2 into triangles
            // (0,1,2) and (0,3,2).
            List<XYZ> listUp = new List<XYZ>();
            listUp.Add(faces[0]);
            listUp.Add(faces[1]);
            listUp.Add(faces[2]);

            List<XYZ> listDown = new List<XYZ>();
            listDown.Add(faces[0]);
            listDown.Add(faces[3]);
            listDown.Add(faces[2]);


            // New shapes are placed in the Electrical Equipment category.
            DirectShape ds = DirectShape.CreateElement(RevitDoc, new ElementId(BuiltInCategory.OST_ElectricalEquipment));
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet(true);
            int y = 0;
            try
            {
                // TessellatedFace rejects invalid triangles, such as ones with coincident corners;
                // that is reported as false so Execute stops.
                builder.AddFace(new TessellatedFace(listUp, materials1.Id));
            }
            catch (Exception ex)
            {
                trans.RollBack();
                return false;
            }

            builder.CloseConnectedFaceSet();
            builder.Build();
            ds.AppendShape(builder.GetBuildResult().GetGeometricalObjects());




            // The second triangle gets its own builder and is appended to the same DirectShape.
            TessellatedShapeBuilder builder1 = new TessellatedShapeBuilder();
            builder1.OpenConnectedFaceSet(true);
            try
            {

                builder1.AddFace(new TessellatedFace(listDown, materials1.Id));
            }
            catch (Exception ex)
            {
                trans.RollBack();
                return false;
            }

            builder1.CloseConnectedFaceSet();
            builder1.Build();
            ds.AppendShape(builder1.GetBuildResult().GetGeometricalObjects());

            // Copies the "安装" text from the source shape so Execute can parse length and slope
            // length from the new shape later.
            ds.LookupParameter("安装").Set(MoudleName);

            try
            {
                IList<GeometryObject> NewInstance = new List<GeometryObject>();
                // Execute always passes "test", so every rebuilt shape is named "光伏方阵_test".
                ds.Name = "光伏方阵_" + name;
                trans.Commit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(y.ToString() + ex.ToString());
                trans.RollBack();
                return false;
            }
            return true;

        }


        /// <summary>
        /// 绘制地形点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="point"></param>
        /// <param name="sundirection"></param>
        /// <param name="activeview"></param>
        /// <returns></returns>

        public XYZ DrawPoint(Document doc, XYZ point, XYZ sundirection, View3D activeview)
        {
            XYZ retval = new XYZ(0, 0, 0);
            XYZ rayDirection = sundirection;
            ElementClassFilter ElevationPointfilter = new ElementClassFilter(typeof(TopographySurface));

            try
            {
                // The intersector is limited to the one terrain element, so other elements between
                // the point and the ground are ignored.
                ReferenceIntersector referenceIntsec = new ReferenceIntersector(CorrectTopoGraph.Id, FindReferenceTarget.Face, activeview);

                ReferenceWithContext referenceclosest = referenceIntsec.FindNearest(point, rayDirection.Normalize() * 999999999);

                //判断选择的所有交点是否是地形表面对象。
                if (null != referenceclosest)
                {
                    try
                    {


                        Reference startRef = referenceclosest.GetReference();
                        //得到拾取到的参考的点
                        XYZ lineStartPont = startRef.GlobalPoint;
                        retval = lineStartPont + new XYZ(0, 0, 3);

                    }
                    catch (Exception eex)
                    {
                        MessageBox.Show(eex.ToString());
                    }
                }

            }
            catch (Exception ex)
            {

            }

            return retval;
        }

        /// <summary>
        /// 获得指定的标高
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="point"></param>
        /// <param name="sundirection"></param>
        /// <param name="activeview"></param>
        /// <returns></returns>

        public XYZ DrawElvationPoint(Document doc, XYZ point, XYZ sundirection, View3D activeview)
        {
            XYZ retval = null;
            XYZ rayDirection = sundirection;
            ElementClassFilter OpeningsFilter = new ElementClassFilter(typeof(TopographySurface));

            try
            {
                ReferenceIntersector referenceIntsec = new ReferenceIntersector(CorrectTopoGraph.Id, FindReferenceTarget.Face, activeview);


                // The origin is raised a further 999999 feet so the ray starts above any terrain.
                // A miss throws below, so no corner falls at the origin.
                ReferenceWithContext referenceclosest = referenceIntsec.FindNearest(point + new XYZ(0, 0, 999999), rayDirection.Normalize());
                //判断选择的所有交点是否是地形表面对象。
                if (null != referenceclosest)
                {
                    try
                    {


                        Reference startRef = referenceclosest.GetReference();
                        //得到拾取到的参考的点
                        XYZ lineStartPont = startRef.GlobalPoint;
                        retval = lineStartPont + new XYZ(0, 0, pvModuleElvation);
                    }
                    catch (Exception eex)
                    {
                        MessageBox.Show(eex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // This is the only way a miss reaches Execute; exceptions inside the ray cast are
            // swallowed above and also end here as a null result.
            if (retval == null) throw new InvalidOperationException("光伏方阵超出地形表面");

            return retval;
        }



        //获得4个对角线，并创建工作平面；xoffest,y是中点，x是从中点向下，找到x的点；window3d是活动图和
        public ReferencePlane GetFourPointOfSolarLevel(XYZ offest, Document doc, Autodesk.Revit.DB.View activeview, FamilySymbol fs, out double zvaule)
        {
            Orgin = new XYZ(0, 0, 0);


            // Raising the corners 6000 ft keeps each downward DrawPoint ray starting above the
            // terrain.
            offest = offest + new XYZ(0, 0, 6000);
            // Grid sizes are in millimetres and divided by 304.8 for feet, e.g. 10 modules of 1000
            // mm span about 32.81 ft along X.
            XYZ xstart = offest + new XYZ(((SolarXCount * OneSolarX) / 304.8), 0, 0);
            XYZ YCenter = offest + new XYZ(0, (SolarYCount * OneSolarY) / 304.8 / 2, 0);
            XYZ XYCenter = offest + new XYZ(((SolarXCount * OneSolarX) / 304.8), (SolarYCount * OneSolarY) / 304.8 / 2, 0);
            XYZ YStart = xstart + new XYZ(0, (SolarYCount * OneSolarY) / 304.8, 0);

            XYZ YEnd = offest + new XYZ(0, (SolarYCount * OneSolarY) / 304.8, 0);

            XYZ m1 = DrawPoint(doc, YCenter, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ m = DrawPoint(doc, offest, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ m2 = DrawPoint(doc, XYCenter, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ m3 = DrawPoint(doc, xstart, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ m4 = DrawPoint(doc, YStart, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ mend = DrawPoint(doc, YEnd, new XYZ(0, 0, -10000), activeview as View3D);

            using (Transaction t = new Autodesk.Revit.DB.Transaction(doc, "CreatePlane"))
            {
                t.Start();
                // Orgin records the terrain-projected origin corner used for the plane.
                Orgin = m;

                ReferencePlane Myreferenceplane = doc.Create.NewReferencePlane2(m, m3, mend, doc.ActiveView);
                t.Commit();
                zvaule = mend.Z - m.Z;
                return Myreferenceplane;

            }







        }



        //获得升降面最低
        private XYZ GetXMinUpPointsByZUp(int CompareNumber, Document Revit_Doc, Level BaseLevel, FamilyInstance fi, string ZupAndDown)
        {
            List<GeometryObject> ListGeometryOutUp = new List<GeometryObject>();


            Options geom_Option_2 = new Options();
            geom_Option_2.ComputeReferences = true;

            GeometryElement geomElement_2 = fi.get_Geometry(geom_Option_2);
            //获得geoEe


            //提取各族类型工作平面(遍历族里的GaometryInstance)

            foreach (GeometryObject geomObj in geomElement_2)
            {
                // Only nested GeometryInstances are searched, so solids placed directly on the
                // instance are not considered.
                if (geomObj.GetType() == typeof(GeometryInstance))
                {
                    foreach (GeometryObject gi in ((GeometryInstance)geomObj).GetSymbolGeometry())
                    {
                        if (gi != null && (gi as Solid).Faces.Size > 0)
                        {
                            ListGeometryOutUp.Add(gi);
                        }
                    }
                }
            }



            //提取点
            PlanarFace OutLowerPlanarFace = null;
            PlanarFace OutUpperPlanarFace = null;


            XYZ UpOut = new XYZ(0, 0, 0);




            // The last collected solid is the one searched; at least one solid must have been
            // collected.
            if ((ListGeometryOutUp[ListGeometryOutUp.Count - 1] as Solid) != null &&
                (ListGeometryOutUp[ListGeometryOutUp.Count - 1] as Solid).Faces.Size > 0)
            {
                foreach (Face geomObj in (ListGeometryOutUp[ListGeometryOutUp.Count - 1] as Solid).Faces)
                {
                    if (ZupAndDown == "Zup")
                    {
                        if (geomObj.Area > 5 && (geomObj as PlanarFace).FaceNormal.Z > 0)
                        {
                            OutLowerPlanarFace = geomObj as PlanarFace;
                            List<XYZ> llist = OutLowerPlanarFace.Triangulate().Vertices.ToList();
                            XYZ NewPoint = llist[CompareNumber];
                            //乘以移动矩阵后得到最低点
                            UpOut = fi.GetTransform().OfPoint(NewPoint);
                        }
                    }

                    if (ZupAndDown == "ZDown")
                    {
                        if (geomObj.Area > 5 && (geomObj as PlanarFace).FaceNormal.Z < 0)
                        {
                            OutLowerPlanarFace = geomObj as PlanarFace;
                            List<XYZ> llist = OutLowerPlanarFace.Triangulate().Vertices.ToList();
                            XYZ NewPoint = llist[CompareNumber];
                            //乘以移动矩阵后得到最低点
                            UpOut = fi.GetTransform().OfPoint(NewPoint);
                        }
                    }





                }
            }
            return UpOut;
        }



        /// <summary>
        /// Same search as GetXMinUpPointsByZUp but on the second-to-last solid, so at least two
        /// solids are needed; only "Zup" selects faces, and any other value returns (0,0,0).
        /// </summary>
        private XYZ GetXMinDownPointsByZUp(int CompareNumber, Document Revit_Doc, Level BaseLevel, FamilyInstance fi, string ZupAndDown)
        {
            List<GeometryObject> ListGeometryOutUp = new List<GeometryObject>();


            Options geom_Option_2 = new Options();
            geom_Option_2.ComputeReferences = true;

            GeometryElement geomElement_2 = fi.get_Geometry(geom_Option_2);
            //获得geoEe


            //提取各族类型工作平面(遍历族里的GaometryInstance)

            foreach (GeometryObject geomObj in geomElement_2)
            {
                if (geomObj.GetType() == typeof(GeometryInstance))
                {
                    foreach (GeometryObject gi in ((GeometryInstance)geomObj).GetSymbolGeometry())
                    {
                        if (gi != null && (gi as Solid).Faces.Size > 0)
                        {
                            ListGeometryOutUp.Add(gi);
                        }
                    }
                }
            }



            //提取点
            PlanarFace OutLowerPlanarFace = null;
            PlanarFace OutUpperPlanarFace = null;


            XYZ UpOut = new XYZ(0, 0, 0);




            if ((ListGeometryOutUp[ListGeometryOutUp.Count - 2] as Solid) != null &&
                (ListGeometryOutUp[ListGeometryOutUp.Count - 2] as Solid).Faces.Size > 0)
            {
                foreach (Face geomObj in (ListGeometryOutUp[ListGeometryOutUp.Count - 2] as Solid).Faces)
                {
                    if (ZupAndDown == "Zup")
                    {
                        if (geomObj.Area > 5 && (geomObj as PlanarFace).FaceNormal.Z > 0)
                        {
                            OutLowerPlanarFace = geomObj as PlanarFace;
                            List<XYZ> llist = OutLowerPlanarFace.Triangulate().Vertices.ToList();
                            XYZ NewPoint = llist[CompareNumber];
                            //乘以移动矩阵后得到最低点
                            UpOut = fi.GetTransform().OfPoint(NewPoint);
                        }
                    }
                }
            }
            return UpOut;
        }

        //获得升降面最低
        private XYZ FindTheMiniestPointInFace(Document Revit_Doc, Level BaseLevel, FamilyInstance fi, int CompareNumber, string ZupAndDown)
        {
            List<GeometryObject> ListGeometryOutUp = new List<GeometryObject>();


            Options geom_Option_2 = new Options();
            geom_Option_2.ComputeReferences = true;

            GeometryElement geomElement_2 = fi.get_Geometry(geom_Option_2);
            //获得geoEe


            //提取各族类型工作平面(遍历族里的GaometryInstance)

            foreach (GeometryObject geomObj in geomElement_2)
            {
                if (geomObj.GetType() == typeof(GeometryInstance))
                {
                    foreach (GeometryObject gi in ((GeometryInstance)geomObj).GetSymbolGeometry())
                    {
                        // The Solid check here skips non-solid symbol geometry before Faces is
                        // read.
                        if (gi != null && (gi as Solid) != null)
                        {
                            if (gi != null && (gi as Solid).Faces.Size > 0)
                            {
                                ListGeometryOutUp.Add(gi);
                            }
                        }
                    }
                }
            }



            //提取点
            PlanarFace OutLowerPlanarFace = null;
            PlanarFace OutUpperPlanarFace = null;

            XYZ newpoint = XYZ.Zero;
            List<XYZ> ListXyz = new List<XYZ>();



            if ((ListGeometryOutUp[0] as Solid) != null &&
               (ListGeometryOutUp[0] as Solid).Faces.Size > 0)
            {
                foreach (Face geomObj in (ListGeometryOutUp[0] as Solid).Faces)
                {
                    if (ZupAndDown == "ZDown")
                    {

                        // Rounding the normal's Z to 0 decimals accepts faces tilted up to about
                        // 60° from straight down, e.g. Z = -0.6 rounds to -1, while -0.4 rounds to
                        // 0.
                        if (Math.Round((geomObj as PlanarFace).FaceNormal.Z, 0) == -1)
                        {
                            OutLowerPlanarFace = geomObj as PlanarFace;


                            // The loop only reaches vertex CompareNumber, so an index past the
                            // vertex count leaves newpoint unchanged.
                            for (int i = 0; i < OutLowerPlanarFace.Triangulate().Vertices.Count; i++)
                            {
                                if (i == CompareNumber)
                                {
                                    newpoint = fi.GetTransform().OfPoint(OutLowerPlanarFace.Triangulate().Vertices[i]);
                                    break;


                                }
                            }

                        }
                    }
                    if ((object)newpoint != (object)XYZ.Zero)
                    {
                        break;
                    }

                }

            }


            return newpoint;



        }

    }
}
