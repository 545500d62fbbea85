/*
 * Runs a slope and sunlight analysis on a topography surface in the active 3D view when raised as
 * an external event, and paints the result as colored DirectShape meshes. Execute finds the
 * topography, rebuilds the ShadowMat materials from the colors list and deletes the TempDirect
 * shapes of the previous run. It then samples sun directions for the frames between StartTime and
 * EndTime through GetSunDirection. SlopeValue scores each triangle of the first mesh, using
 * twoplanestopoint and pointtoface for its angles. The triangles are sorted into four groups by
 * the MaxAngle, NSDir and ESDir thresholds and a lit flag, and DrawDirectShap draws each group
 * with its own material. The passing area from MeshSquare and its share of the projected
 * topography area go to the window's labels, after which the topography is hidden in the view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PridaLor
{
    /// <summary>
    /// Transactions are manual, so each helper below opens, commits or rolls back its own
    /// Transaction around every model change.
    /// </summary>
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.UsingCommandData)]
    class TopoSurfaceSimulation : IExternalEventHandler
    {
        public double Angle = 0;
        /// <summary>
        /// Upper slope limit in degrees; a triangle passes when its slope is at least 0 and below
        /// this value.
        /// </summary>
        public double MaxAngle;
        /// <summary>
        /// North-south limit in degrees, compared with the signed YZ-section angle from SlopeValue;
        /// no absolute value is taken, so a negative angle passes any positive limit.
        /// </summary>
        public double NSDir;
        /// <summary>
        /// East-west limit in degrees, compared with the absolute XZ-section angle, so tilt toward
        /// +X or -X counts the same.
        /// </summary>
        public double ESDir;
        /// <summary>
        /// One ShadowMat material is created per entry. Execute reads materials 0 to 3, so at least
        /// four colors must be set before a run. Only R, G and B are used.
        /// </summary>
        public List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
        public List<XYZ> ALlCreatTopograhPoints = new List<XYZ>();
        /// <summary>
        /// The element whose Id is hidden in the active view at the end of a run.
        /// </summary>
        public Autodesk.Revit.DB.Architecture.TopographySurface CorrectTopoGraph = null;
        /// <summary>
        /// Receives the results in Label_useArea and Label_usePercent and is activated after a run;
        /// must be set before the event is raised.
        /// </summary>
        public TopoSurfaceSimulationWindow TopoSurfaceSimulationWindow;
        public string Range;
        public double AllSquare;
        /// <summary>
        /// Only Hour and Minute are read, and both are shifted back 8 hours before they are matched
        /// against frame times.
        /// </summary>
        public DateTime StartTime;
        public DateTime EndTime;
        /// <summary>
        /// Toggled by every Execute call: a call that finds it true only clears it, so the analysis
        /// runs on every other call, starting with the first.
        /// </summary>
        public bool EventRegisterd
        {
            get;
            set;
        }
        /// <summary>
        /// 当程序通过IExternalEventHandler.Raise(ExternalEvent)被调用时
        /// </summary>
        /// <param name="app"></param>
        public void Execute(UIApplication app)
        {
            // A raise that finds the flag set does no work at all; the document is read only on
            // raises that find it cleared.
            if (EventRegisterd == true)
            {
                //如果事件没有被取消订阅就之际取消订阅
                EventRegisterd = false;
            }
            else
            {
                EventRegisterd = true;
                //文档
                Document document = app.ActiveUIDocument.Document;
                #region 筛选出地形表面
                FilteredElementCollector fltTopography = new FilteredElementCollector(document).OfClass(typeof(TopographySurface));
                // The first topography whose 名称 parameter contains 地形 is taken. If none matches,
                // CorrectTopoGraph keeps whatever value it held before; with none ever found, the
                // run stops with a message.
                foreach (TopographySurface item in fltTopography)
                {

                    // Looks the parameter up by the display name 名称; the null test below skips a
                    // null string.
                    var item_name = item.LookupParameter("名称").AsString();
                    if (item_name != null && item_name.Contains("地形"))
                    {
                        CorrectTopoGraph = item;
                        break;
                    }
                }
                // Stops before any material or shape is changed when no topography qualifies.
                if (CorrectTopoGraph == null)
                {
                    System.Windows.Forms.MessageBox.Show("请先创建名称含“地形”的地形表面，谢谢");
                    return;
                }

                #endregion
                #region 创建材料
                // Runs before the view check, so materials are rebuilt even when the view turns
                // out not to be 3D.
                List<Material> materials = CreateMaterial(document);
                #endregion
                #region 检测之前是否有绘制的阴影模型
                // Clears the shapes of the previous run so the four groups drawn below replace
                // them instead of piling up; this also happens when the view is not 3D.
                DeleteOldDirecShape(document);
                #endregion

                //如果是三维视图
                if (document.ActiveView.ViewType == ViewType.ThreeD)
                {

                    List<PolyLine> polygons = new List<PolyLine>();
                    Options opts = new Options();
                    opts.ComputeReferences = true;
                    // The topography's triangles are read from the Mesh objects in its geometry.
                    GeometryElement geometryElement = CorrectTopoGraph.get_Geometry(opts);
                    GeometryObject geometryobject = null;
                    List<Mesh> allmesh = new List<Mesh>();
                    foreach (GeometryObject o in geometryElement)
                    {
                        // Geometry that is not a Mesh is ignored. Only allmesh[0] is analysed
                        // below, so that access fails when the geometry holds no Mesh.
                        if ((o as Mesh) != (Mesh)null)
                        {
                            allmesh.Add(o as Mesh);
                        }
                    }
                    //获取符合的三角
                    List<MeshTriangle> meshTriangles = new List<MeshTriangle>();
                    // Triangles that meet the slope, north-south and east-west limits and are lit
                    // in every sampled frame; their area is summed into s.
                    List<MeshTriangle> fitMeshTrianglesOUT = new List<MeshTriangle>();
                    // Triangles outside the slope range that exceed both direction limits while
                    // lit.
                    List<MeshTriangle> fitMeshTrianglesIN = new List<MeshTriangle>();
                    // Triangles that meet all geometric limits but are shaded in at least one
                    // frame.
                    List<MeshTriangle> fitMeshTrianglesFalse = new List<MeshTriangle>();
                    double s = 0;
                    List<double> doubles = new List<double>();
                    // Far-away points along each sampled sun direction, one per frame from
                    // startInt to endInt.
                    List<XYZ> xyzs = new List<XYZ>();
                    // Frames come from the active view's sun settings, so the sampled times follow
                    // that view's sun study.
                    SunAndShadowSettings sunAndShadowSettings = document.ActiveView.SunAndShadowSettings;
                    //将开始时间和结束时间转换为分钟进行获取Index
                    double startTiem = (StartTime.Hour - 8) * 60 + StartTime.Minute;
                    // Example: an EndTime of 14:30 gives (14-8)*60+30 = 390, which matches a frame
                    // whose TimeOfDay is 06:30. The match is exact equality of minute counts, so a
                    // time that falls between frames keeps the default index.
                    double endTime = (EndTime.Hour - 8) * 60 + EndTime.Minute;
                    // Defaults used when no frame time equals the chosen start or end: the first
                    // and the last frame.
                    int startInt = 1;
                    int endInt = (int)sunAndShadowSettings.NumberOfFrames;

                    // Frames are numbered from 1 to NumberOfFrames. The scan does not stop at a
                    // match, so when several frames share a minute value the last one wins.
                    for (int i = 1; i < sunAndShadowSettings.NumberOfFrames + 1; i++)
                    {
                        // Only the time of day of each frame is compared; the date part is
                        // dropped.
                        TimeSpan span = sunAndShadowSettings.GetFrameTime(i).TimeOfDay;
                        double rm = span.TotalMinutes;
                        //获取数值
                        if (rm == startTiem)
                        {
                            startInt = i;
                        }
                        if (rm == endTime)
                        {
                            endInt = i;
                        }
                    }
                    // If the start match lies after the end match, the loop runs zero times and
                    // xyzs stays empty, and every triangle is then treated as lit.
                    for (int i = startInt; i < endInt + 1; i++)
                    {

                        // Each direction is scaled to a length of 9.1E13. In SlopeValue, the
                        // centroid minus this point then points almost exactly opposite the sun
                        // direction, whatever the triangle's position.
                        XYZ s1 = GetSunDirection(document.ActiveView, i).Normalize() * (9.1E13);
                        xyzs.Add(s1);
                    }

                    // Only the first mesh's triangles are scored; further meshes in the geometry
                    // are neither drawn nor counted.
                    for (int m = 0; m < allmesh[0].NumTriangles; m++)
                    {
                        MeshTriangle triangle = allmesh[0].get_Triangle(m);
                        // Returns slope, north-south and east-west angles in radians, plus a lit
                        // flag in [3]: 1 when the sun is at or above the plane in every frame, 0
                        // otherwise.
                        double[] zValue = SlopeValue(triangle, xyzs);
                        doubles.Add(zValue[0] * 180 / Math.PI);
                        #region 符合角度的一条（这里的角度为）
                        // Angles are compared in degrees, and a MaxValue entry becomes infinity
                        // when multiplied by 180, so it fails every less-than test. Example with
                        // limits 15/10/10: slope 12°, NS -20°, EW 5° and lit goes to OUT, because
                        // -20 < 10.
                        if (zValue[0] * 180 / Math.PI >= 0 && zValue[0] * 180 / Math.PI < MaxAngle && zValue[1] * 180 / Math.PI < NSDir && Math.Abs(zValue[2]) * 180 / Math.PI < ESDir && zValue[3] == 1)
                        {
                            // MeshSquare returns square meters, so s and the useArea label are in
                            // square meters.
                            s += MeshSquare(triangle);
                            fitMeshTrianglesOUT.Add(triangle);
                        }
                        else if (((zValue[0] * 180 / Math.PI <= 0 || zValue[0] * 180 / Math.PI > MaxAngle) && (zValue[1] * 180 / Math.PI > NSDir && Math.Abs(zValue[2]) * 180 / Math.PI > ESDir)) && zValue[3] == 1)
                        {

                            // Reached only when the first test failed. The slope must lie outside
                            // [0, MaxAngle] and both direction angles must exceed their limits,
                            // with NS compared signed.
                            fitMeshTrianglesIN.Add(triangle);
                        }
                        else if (zValue[0] * 180 / Math.PI >= 0 && zValue[0] * 180 / Math.PI < MaxAngle && zValue[1] * 180 / Math.PI < NSDir && Math.Abs(zValue[2]) * 180 / Math.PI < ESDir && zValue[3] == 0)
                        {
                            #region 不符合季节的建筑表面
                            // Geometrically suitable but shaded in some frame; drawn with the
                            // third material.
                            fitMeshTrianglesFalse.Add(triangle);
                            #endregion
                        }
                        else
                        {
                            // Everything not caught above, such as lit triangles that fail only
                            // some of the limits, or shaded triangles that fail the geometric
                            // tests.
                            meshTriangles.Add(triangle);
                        }
                        #endregion
                    }
                    #region 遮罩层
                    // Each triangle becomes a three-vertex loop in mesh vertex order, which
                    // TessellatedFace takes as one face.
                    List<List<XYZ>> OutFacesOffice = new List<List<XYZ>>();
                    for (int i = 0; i < fitMeshTrianglesOUT.Count; i++)
                    {
                        XYZ fisrt = fitMeshTrianglesOUT[i].get_Vertex(0);
                        XYZ second = fitMeshTrianglesOUT[i].get_Vertex(1);
                        XYZ third = fitMeshTrianglesOUT[i].get_Vertex(2);
                        List<XYZ> newfaces = new List<XYZ>();
                        newfaces.Add(fisrt);
                        newfaces.Add(second);
                        newfaces.Add(third);
                        OutFacesOffice.Add(newfaces);
                    }

                    // Drawn even when empty, unlike the next two groups. The names TempDirect0 to
                    // TempDirect3 are what DeleteOldDirecShape looks for on the next run.
                    DrawDirectShap(document, OutFacesOffice, materials[0], 0, "TempDirect" + 0);
                    if (fitMeshTrianglesIN.Count > 0)
                    {
                        List<List<XYZ>> INFacesOffice = new List<List<XYZ>>();
                        for (int i = 0; i < fitMeshTrianglesIN.Count; i++)
                        {
                            XYZ fisrt = fitMeshTrianglesIN[i].get_Vertex(0);
                            XYZ second = fitMeshTrianglesIN[i].get_Vertex(1);
                            XYZ third = fitMeshTrianglesIN[i].get_Vertex(2);
                            List<XYZ> newfaces = new List<XYZ>();
                            newfaces.Add(fisrt);
                            newfaces.Add(second);
                            newfaces.Add(third);
                            INFacesOffice.Add(newfaces);
                        }
                        // The IN group uses the second material.
                        DrawDirectShap(document, INFacesOffice, materials[1], 0, "TempDirect" + 1);
                    }
                    if (fitMeshTrianglesFalse.Count > 0)
                    {
                        List<List<XYZ>> INFacesOfficeFlase = new List<List<XYZ>>();
                        for (int i = 0; i < fitMeshTrianglesFalse.Count; i++)
                        {
                            XYZ fisrt = fitMeshTrianglesFalse[i].get_Vertex(0);
                            XYZ second = fitMeshTrianglesFalse[i].get_Vertex(1);
                            XYZ third = fitMeshTrianglesFalse[i].get_Vertex(2);
                            List<XYZ> newfaces = new List<XYZ>();
                            newfaces.Add(fisrt);
                            newfaces.Add(second);
                            newfaces.Add(third);
                            INFacesOfficeFlase.Add(newfaces);
                        }
                        DrawDirectShap(document, INFacesOfficeFlase, materials[2], 0, "TempDirect" + 2);
                    }

                    List<List<XYZ>> INFaces = new List<List<XYZ>>();

                    for (int i = 0; i < meshTriangles.Count; i++)
                    {
                        XYZ fisrt = meshTriangles[i].get_Vertex(0);
                        XYZ second = meshTriangles[i].get_Vertex(1);
                        XYZ third = meshTriangles[i].get_Vertex(2);
                        List<XYZ> newfaces = new List<XYZ>();
                        newfaces.Add(fisrt);
                        newfaces.Add(second);
                        newfaces.Add(third);
                        INFaces.Add(newfaces);
                    }
                    // The remaining triangles are always drawn, with the fourth material.
                    DrawDirectShap(document, INFaces, materials[3], 0, "TempDirect" + 3);
                    #endregion

                    // Rounded to two decimals before display and before the percentage is taken.
                    double newS = Math.Round(s, 2);

                    #region 总面积
                    // Projected plan area, read in internal square feet and converted to square
                    // meters to match s.
                    double alldistY = CorrectTopoGraph.get_Parameter(BuiltInParameter.PROJECTED_SURFACE_AREA).AsDouble();
                    double y = UnitUtils.Convert(alldistY, DisplayUnitType.DUT_SQUARE_FEET, DisplayUnitType.DUT_SQUARE_METERS);
                    #endregion
                    #region
                    this.TopoSurfaceSimulationWindow.Label_useArea.Content = newS.ToString();
                    // The ratio is rounded to four places and then scaled by 100; e.g. 250 / 1000
                    // = 0.25 gives 25%. A projected area of zero yields Infinity or NaN here.
                    this.TopoSurfaceSimulationWindow.Label_usePercent.Content = (Math.Round(newS / y, 4) * 100).ToString() + "%";
                    #endregion
                    #region 将地形面板进行隐藏
                    ICollection<ElementId> hideIds = new List<ElementId>();
                    hideIds.Add(CorrectTopoGraph.Id);
                    // Hiding the topography leaves only the colored shapes visible; it changes the
                    // view, so it needs its own transaction.
                    Transaction t = new Transaction(document, "hideelement");
                    t.Start();
                    document.ActiveView.HideElements(hideIds);
                    t.Commit();
                    #endregion
                    // Brings the result window forward after the run.
                    TopoSurfaceSimulationWindow.Activate();
                }
                #region 不是三维视图
                else
                {
                    // A view that is not 3D gets only this message; by this point materials have
                    // already been rebuilt and old shapes deleted.
                    System.Windows.Forms.MessageBox.Show("请选择一个平面视图为参考，谢谢");
                }
                #endregion 
            }

        }
        /// <summary>
        /// 获取事件名称
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // Name reported to Revit for this external event handler.
            return "TopoSurfaceSimulation";
        }

        #region funs
        /// <summary>
        /// Builds one DirectShape from triangle loops that all share one material. Faces go into a
        /// single connected set, the builder runs, and the result is stored as a Generic Model
        /// element with the given name inside its own transaction. Faces the builder rejects are
        /// skipped silently. If element creation fails, a message shows the last face index tried
        /// plus the exception, and the transaction is rolled back.
        /// </summary>
        private static void DrawDirectShap(Document RevitDoc, List<List<XYZ>> faces, Material materials1, int test, string name)
        {
            //创建体生成器
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            //如果设置为true,那么构建的面是连接在任何其他的构建面上面
            builder.OpenConnectedFaceSet(true);
            int index = 0;
            //通过材质值创建面
            for (int i = 0; i < faces.Count; i++)
            {
                try
                {
                    // Remembers the last face attempted; it is read only by the error message
                    // below.
                    index = i;

                    builder.AddFace(new TessellatedFace(faces[i], materials1.Id));
                }
                catch (Exception)
                {

                }
            }
            //完成后关闭一组面识别
            builder.CloseConnectedFaceSet();
            // Build must run before GetBuildResult reads the geometry inside the transaction.
            builder.Build();

            Transaction trans = new Transaction(RevitDoc, "asdas");
            trans.Start();
            try
            {
                TessellatedShapeBuilderResult buildResult = builder.GetBuildResult();
                // Created under the Generic Model category, so the shapes appear with generic
                // models.
                DirectShape directshape = DirectShape.CreateElement(RevitDoc, new ElementId(BuiltInCategory.OST_GenericModel));
                directshape.SetShape(buildResult.GetGeometricalObjects());
                directshape.Name = name;
                trans.Commit();
            }
            catch (Exception q)
            {
                System.Windows.Forms.MessageBox.Show(index.ToString() + q.ToString());
                trans.RollBack();
            }


        }
        /// <summary>
        /// 判断XYZ点的Z和Z值相对
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="elvation"></param>
        /// <returns></returns>
        public bool CompareElvation(XYZ xyz, double elvation)
        {
            bool judge = true;
            if (xyz.Z >= elvation)
            {
                judge = false;
            }
            if (xyz.Z < elvation)
            {
                judge = true;
            }
            return judge;
        }
        //在视图下获取阳光的方向的面
        public static XYZ GetSunDirection(Autodesk.Revit.DB.View view, double framecount)
        {
            XYZ sunlightDirection = new XYZ(0, 0, 0);
            XYZ normlight = XYZ.BasisY;
            SunAndShadowSettings settings = view.SunAndShadowSettings;
            double lightAltitude = settings.GetFrameAltitude(framecount);
            Transform transform = Transform.CreateRotation(XYZ.BasisX, lightAltitude);
            XYZ lightHeight = transform.OfVector(normlight);

            double Azimuth = settings.GetFrameAzimuth(framecount);
            double lightAzimuth = 2 * Math.PI - Azimuth;
            Transform transformn = Transform.CreateRotation(XYZ.BasisZ, lightAzimuth);
            sunlightDirection = transformn.OfVector(lightHeight);

            return sunlightDirection;
        }
        /// <summary>
        /// 删除之前的模型
        /// </summary>
        /// <param name="document"></param>
        private void DeleteOldDirecShape(Document document)
        {
            FilteredElementCollector floors = new FilteredElementCollector(document).OfClass(typeof(DirectShape));
            List<ElementId> ids = new List<ElementId>();
            foreach (DirectShape l in floors)
            {
                if (l.Name.Contains("TempDirect"))
                {
                    ids.Add(l.Id);
                }
            }
            Transaction trans_delete = new Transaction(document, "Delete");
            trans_delete.Start();
            document.Delete(ids);
            trans_delete.Commit();
        }

        /// <summary>
        /// 在文档中创建材料
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private List<Material> CreateMaterial(Document document)
        {
            bool Create = false;
            List<Material> RevitMaterial = new List<Material>();
            List<ElementId> md = new List<ElementId>();
            //检查是否有材料名为shadowmat的材料，如果有就表示不是第一次创建
            FilteredElementCollector flt_Material = new FilteredElementCollector(document).OfClass(typeof(Material));
            foreach (Autodesk.Revit.DB.Material m in flt_Material)
            {
                if (m.Name.Contains("ShadowMat"))
                {
                    Create = true;
                    md.Add(m.Id);
                }
            }
            //删除之前的材料
            Transaction trans = new Transaction(document, "CreateShadowMaterial");
            trans.Start();
            // Deleting first frees the ShadowMat names before the same names are created again
            // below.
            document.Delete(md);
            for (int i = 0; i < colors.Count; i++)
            {
                ElementId id = Material.Create(document, "ShadowMat" + i);
                Material newMaterial = document.GetElement(id) as Material;
                // Only R, G and B are copied from the WPF color; alpha is dropped.
                newMaterial.Color = new Autodesk.Revit.DB.Color(colors[i].R, colors[i].G, colors[i].B);
                RevitMaterial.Add(newMaterial);
            }
            trans.Commit();
            return RevitMaterial;

        }
        /// <summary>
        /// 坡度值计算
        /// </summary>
        /// <param name="meshTriangle">每个三角平面</param>
        /// <returns>[0]坡度，[1]南北，[2]东西</returns>
        #region 坡度计算
        public static double[] SlopeValue(Autodesk.Revit.DB.MeshTriangle meshTriangle, Autodesk.Revit.DB.XYZ lightRay = null, double precision = 1.0e-12)
        {

            if (null != meshTriangle)// 判断三角形是否为空.
            {
                double Angle1 = 0.0;
                double Angle2 = 0.0;
                double Angle3 = 0.0;

                XYZ XYZ_First = meshTriangle.get_Vertex(0);
                XYZ XYZ_Second = meshTriangle.get_Vertex(1);
                XYZ XYZ_Third = meshTriangle.get_Vertex(2);

                // Both edges must be longer than precision and their cross product non-zero;
                // otherwise the points do not span a plane.
                if ((XYZ_Second - XYZ_First).GetLength() > precision && (XYZ_Third - XYZ_First).GetLength() > precision && (XYZ_Second - XYZ_First).CrossProduct(XYZ_Third - XYZ_Second).GetLength() > precision)//三点不共线，即可确定一个三角形。
                {
                    double[] value = new double[3];
                    // The normal's sign follows vertex order, but no result depends on it: the
                    // angles below use plane lines, folding and an upward-flipped normal.
                    Autodesk.Revit.DB.XYZ norlmal = (XYZ_Second - XYZ_First).CrossProduct(XYZ_Third - XYZ_Second);
                    Angle1 = 0.0;
                    Angle2 = 0.0;
                    Angle3 = 0.0;
                    Autodesk.Revit.DB.XYZ[] plane1 = new Autodesk.Revit.DB.XYZ[] { XYZ_First, norlmal };//第一个平面
                    Autodesk.Revit.DB.XYZ zjiao = new Autodesk.Revit.DB.XYZ();//垂交点

                    Autodesk.Revit.DB.XYZ nor2 = plane1[1].Normalize();
                    Autodesk.Revit.DB.XYZ[] plane2 = new XYZ[2];
                    // Intersects the triangle's plane with a horizontal plane 10 units below the
                    // first vertex. The result is a point and a direction of their common line, or
                    // null when the triangle is horizontal.
                    plane2 = PridaLor.TopoSurfaceSimulation.twoplanestopoint(new Autodesk.Revit.DB.XYZ[] { plane1[0], nor2 }, new Autodesk.Revit.DB.XYZ[] { new Autodesk.Revit.DB.XYZ(plane1[0].X, plane1[0].Y, plane1[0].Z - 10), new Autodesk.Revit.DB.XYZ(0, 0, 1) });

                    if (plane2 != null)
                    {
                        double dis = 0.0;
                        Autodesk.Revit.DB.XYZ footPoint = new XYZ();
                        // Mode 1 projects the first vertex onto that line; the vector from the
                        // vertex to the foot runs straight downhill within the triangle's plane.
                        PridaLor.TopoSurfaceSimulation.pointtoface(plane1[0], plane2, out dis, out footPoint, 1);
                        zjiao = (footPoint - plane1[0]).Normalize();//垂交点方向
                        double angle11 = zjiao.DotProduct(new Autodesk.Revit.DB.XYZ(0, 0, 1));
                        if (Math.Abs(angle11 - 1.0) < 1.0e-12)
                            angle11 = 1.0;
                        // angle11 is the Z of the downhill unit vector, at most 0, so acos is at
                        // least 90°; e.g. a 30° slope gives Z -0.5, acos 120° and |90 - 120| =
                        // 30°.
                        Angle1 = Math.Abs((Math.PI / 2) - Math.Acos(angle11));
                    }
                    else
                    {
                        // Horizontal triangle: the slope is 0, and +Y stands in as downhill so the
                        // signs below come out positive.
                        zjiao = new Autodesk.Revit.DB.XYZ(0, 1, 0);
                        Angle1 = 0.0;
                    }

                    #region 角度2
                    Autodesk.Revit.DB.XYZ[] plane3 = new XYZ[2];
                    // The plane through the vertex with normal X is the vertical YZ section; its
                    // line with the triangle's plane shows the tilt along Y.
                    plane3 = PridaLor.TopoSurfaceSimulation.twoplanestopoint(new Autodesk.Revit.DB.XYZ[] { plane1[0], nor2 }, new Autodesk.Revit.DB.XYZ[] { new Autodesk.Revit.DB.XYZ(plane1[0].X, plane1[0].Y, plane1[0].Z), new Autodesk.Revit.DB.XYZ(1, 0, 0) });
                    if (plane3 != null)
                    {
                        Autodesk.Revit.DB.XYZ nor3 = plane3[1].Normalize();   // 远离X轴的方向  
                        double angle21 = nor3.DotProduct(new Autodesk.Revit.DB.XYZ(0, 1, 0));
                        if (Math.Abs(angle21 - 1.0) < 1.0e-12)
                            angle21 = 1.0;
                        // Folded into 0 to 90° because the line direction's sign is arbitrary;
                        // e.g. a section line (0, 0.866, 0.5) gives 30°.
                        Angle2 = Math.Abs((Math.Acos(angle21)));

                        if (Angle2 > Math.PI / 2)
                            Angle2 = Math.PI - Angle2;
                        // The sign comes from the downhill vector, not from the line: downhill
                        // toward negative Y makes the angle negative.
                        if (zjiao.DotProduct(new Autodesk.Revit.DB.XYZ(0, 1, 0)) < 0.0)
                        {
                            Angle2 = -Angle2;
                        }
                    }
                    else
                    {
                        Angle2 = 0.0;
                    }
                    #endregion
                    #region 角度3
                    Autodesk.Revit.DB.XYZ[] plane34 = new XYZ[2];
                    // Same procedure in the XZ section, giving the tilt along X signed by downhill
                    // X.
                    plane34 = PridaLor.TopoSurfaceSimulation.twoplanestopoint(new Autodesk.Revit.DB.XYZ[] { plane1[0], nor2 }, new Autodesk.Revit.DB.XYZ[] { new Autodesk.Revit.DB.XYZ(plane1[0].X, plane1[0].Y, plane1[0].Z), new Autodesk.Revit.DB.XYZ(0, 1, 0) });
                    if (plane34 != null)
                    {
                        Autodesk.Revit.DB.XYZ nor4 = plane34[1].Normalize();   // 远离X轴的方向  
                        double angle31 = nor4.DotProduct(new Autodesk.Revit.DB.XYZ(1, 0, 0));
                        if (Math.Abs(angle31 - 1.0) < 1.0e-12)
                            angle31 = 1.0;
                        Angle3 = Math.Abs((Math.Acos(angle31)));

                        if (Angle3 > Math.PI / 2)
                            Angle3 = Math.PI - Angle3;
                        if (zjiao.DotProduct(new Autodesk.Revit.DB.XYZ(1, 0, 0)) < 0.0)
                        {
                            Angle3 = -Angle3;
                        }
                    }
                    else
                    {
                        Angle3 = 0.0;
                    }
                    #endregion
                    if ((null != lightRay) && lightRay.GetLength() > precision)
                    {
                        // The normal is flipped to point upward, so the result does not depend on
                        // vertex winding.
                        XYZ upZ = (nor2.Z >= 0 ? nor2 : -nor2);
                        double cosangle = upZ.DotProduct((-lightRay).Normalize());
                        if (Math.Abs(cosangle - 1.0) < 1.0e-12)
                            cosangle = 1.0;
                        double radianangle = Math.Acos(cosangle);
                        // Ninety degrees minus the angle to the upward normal is the elevation
                        // above the plane; it is negative when the ray comes from below.
                        double ForAngle = Math.PI / 2 - radianangle;
                        // A fresh length-4 array; entries 0 to 2 are filled after this block.
                        value = new double[4];
                        value[3] = ForAngle;

                    }
                    value[0] = Angle1;
                    value[1] = Angle2;
                    value[2] = Angle3;
                    return value;
                }
                else if ((XYZ_First - XYZ_Second).GetLength() > precision)
                {
                    double Angle = 0.0;
                    // Degenerate case with a usable first edge. The edge is oriented to point down
                    // or level, so its Z dot product is at most 0 and the angle is its
                    // inclination; e.g. a rise of 1 over a run of 1 gives 45°.
                    XYZ AA = (XYZ_Second - XYZ_First).Normalize();
                    if (XYZ_First.Z < XYZ_Second.Z)
                        AA = (XYZ_First - XYZ_Second).Normalize();
                    double Judge = AA.DotProduct(new XYZ(0, 0, 1));
                    if (Math.Abs(Judge - 1.0) < 1.0e-12)
                        Judge = 1.0;
                    Angle = Math.Abs((Math.PI / 2) - Math.Acos(Judge));
                    return new double[3] { Angle, double.MaxValue, double.MaxValue };
                }
                else if ((XYZ_First - XYZ_Third).GetLength() > precision)
                {
                    double Angle = 0.0;
                    // Same calculation for the first-to-third edge when the first two vertices
                    // coincide.
                    XYZ AA = (XYZ_Third - XYZ_First).Normalize();
                    if (XYZ_First.Z < XYZ_Third.Z)
                        AA = (XYZ_First - XYZ_Third).Normalize();
                    double Judge = AA.DotProduct(new XYZ(0, 0, 1));
                    if (Math.Abs(Judge - 1.0) < 1.0e-12)
                        Judge = 1.0;
                    Angle = Math.Abs((Math.PI / 2) - Math.Acos(Judge));
                    return new double[3] { Angle, double.MaxValue, double.MaxValue };
                }
                else
                    return new double[3] { double.MaxValue, double.MaxValue, double.MaxValue };
            }
            else
                return new double[3] { double.MaxValue, double.MaxValue, double.MaxValue };

        }

        #endregion
        /// <summary>
        /// Same angles as the single-ray overload, but [3] is a lit flag. It is 0 when the
        /// direction from the centroid toward some point in lightRays rises less than lightlimit
        /// radians above the plane, and the remaining points are then skipped; otherwise it is 1.
        /// Degenerate triangles always report 1.
        /// </summary>
        public static double[] SlopeValue(Autodesk.Revit.DB.MeshTriangle meshTriangle, System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> lightRays = null, double lightlimit = 0.0, double precision = 1.0e-12)
        {

            if (null != meshTriangle)// 判断三角形是否为空.
            {
                double Angle1 = 0.0;
                double Angle2 = 0.0;
                double Angle3 = 0.0;

                XYZ XYZ_First = meshTriangle.get_Vertex(0);
                XYZ XYZ_Second = meshTriangle.get_Vertex(1);
                XYZ XYZ_Third = meshTriangle.get_Vertex(2);

                if ((XYZ_Second - XYZ_First).GetLength() > precision && (XYZ_Third - XYZ_First).GetLength() > precision && (XYZ_Second - XYZ_First).CrossProduct(XYZ_Third - XYZ_Second).GetLength() > precision)//三点不共线，即可确定一个三角形。
                {
                    double[] value = new double[3];
                    Autodesk.Revit.DB.XYZ norlmal = (XYZ_Second - XYZ_First).CrossProduct(XYZ_Third - XYZ_Second);
                    Angle1 = 0.0;
                    Angle2 = 0.0;
                    Angle3 = 0.0;
                    Autodesk.Revit.DB.XYZ[] plane1 = new Autodesk.Revit.DB.XYZ[] { XYZ_First, norlmal };//第一个平面
                    Autodesk.Revit.DB.XYZ zjiao = new Autodesk.Revit.DB.XYZ();//垂交点

                    Autodesk.Revit.DB.XYZ nor2 = plane1[1].Normalize();
                    Autodesk.Revit.DB.XYZ[] plane2 = new XYZ[2];
                    plane2 = PridaLor.TopoSurfaceSimulation.twoplanestopoint(new Autodesk.Revit.DB.XYZ[] { plane1[0], nor2 }, new Autodesk.Revit.DB.XYZ[] { new Autodesk.Revit.DB.XYZ(plane1[0].X, plane1[0].Y, plane1[0].Z - 10), new Autodesk.Revit.DB.XYZ(0, 0, 1) });

                    if (plane2 != null)
                    {
                        double dis = 0.0;
                        Autodesk.Revit.DB.XYZ footPoint = new XYZ();
                        PridaLor.TopoSurfaceSimulation.pointtoface(plane1[0], plane2, out dis, out footPoint, 1);
                        zjiao = (footPoint - plane1[0]).Normalize();//垂交点方向
                        double angle11 = zjiao.DotProduct(new Autodesk.Revit.DB.XYZ(0, 0, 1));
                        if (Math.Abs(angle11 - 1.0) < 1.0e-12)
                            angle11 = 1.0;
                        Angle1 = Math.Abs((Math.PI / 2) - Math.Acos(angle11));
                    }
                    else
                    {
                        zjiao = new Autodesk.Revit.DB.XYZ(0, 1, 0);
                        Angle1 = 0.0;
                    }

                    #region 角度2
                    Autodesk.Revit.DB.XYZ[] plane3 = new XYZ[2];
                    plane3 = PridaLor.TopoSurfaceSimulation.twoplanestopoint(new Autodesk.Revit.DB.XYZ[] { plane1[0], nor2 }, new Autodesk.Revit.DB.XYZ[] { new Autodesk.Revit.DB.XYZ(plane1[0].X, plane1[0].Y, plane1[0].Z), new Autodesk.Revit.DB.XYZ(1, 0, 0) });
                    if (plane3 != null)
                    {
                        Autodesk.Revit.DB.XYZ nor3 = plane3[1].Normalize();   // 远离X轴的方向  
                        double angle21 = nor3.DotProduct(new Autodesk.Revit.DB.XYZ(0, 1, 0));
                        if (Math.Abs(angle21 - 1.0) < 1.0e-12)
                            angle21 = 1.0;
                        Angle2 = Math.Abs((Math.Acos(angle21)));

                        if (Angle2 > Math.PI / 2)
                            Angle2 = Math.PI - Angle2;
                        if (zjiao.DotProduct(new Autodesk.Revit.DB.XYZ(0, 1, 0)) < 0.0)
                        {
                            Angle2 = -Angle2;
                        }
                    }
                    else
                    {
                        Angle2 = 0.0;
                    }
                    #endregion
                    #region 角度3
                    Autodesk.Revit.DB.XYZ[] plane34 = new XYZ[2];
                    plane34 = PridaLor.TopoSurfaceSimulation.twoplanestopoint(new Autodesk.Revit.DB.XYZ[] { plane1[0], nor2 }, new Autodesk.Revit.DB.XYZ[] { new Autodesk.Revit.DB.XYZ(plane1[0].X, plane1[0].Y, plane1[0].Z), new Autodesk.Revit.DB.XYZ(0, 1, 0) });
                    if (plane34 != null)
                    {
                        Autodesk.Revit.DB.XYZ nor4 = plane34[1].Normalize();   // 远离X轴的方向  
                        double angle31 = nor4.DotProduct(new Autodesk.Revit.DB.XYZ(1, 0, 0));
                        if (Math.Abs(angle31 - 1.0) < 1.0e-12)
                            angle31 = 1.0;
                        Angle3 = Math.Abs((Math.Acos(angle31)));

                        if (Angle3 > Math.PI / 2)
                            Angle3 = Math.PI - Angle3;
                        if (zjiao.DotProduct(new Autodesk.Revit.DB.XYZ(1, 0, 0)) < 0.0)
                        {
                            Angle3 = -Angle3;
                        }
                    }
                    else
                    {
                        Angle3 = 0.0;
                    }
                    #endregion
                    value = new double[4];
                    // Starts lit; with no points at all, the flag stays 1.
                    value[3] = 1;
                    if (null != lightRays && lightRays.Count() > 0)
                    {

                        for (int i = 0; i < lightRays.Count(); i++)
                        {
                            // Centroid minus the point; with Execute's 9.1E13-long vectors, this
                            // is almost exactly the reversed sun direction.
                            XYZ lightray = (XYZ_First + XYZ_Second + XYZ_Third) / 3 - lightRays[i];
                            if ((null != lightray) && lightray.GetLength() > precision)
                            {
                                XYZ upZ = (nor2.Z >= 0 ? nor2 : -nor2);
                                double cosangle = upZ.DotProduct((-lightray).Normalize());
                                if (Math.Abs(cosangle - 1.0) < 1.0e-12)
                                    cosangle = 1.0;
                                double radianangle = Math.Acos(cosangle);
                                double ForAngle = Math.PI / 2 - radianangle;
                                // Example on flat ground with lightlimit 0: a sun direction with Z
                                // 0.5 gives cos 0.5, acos 60° and ForAngle 30°, so the triangle
                                // stays lit. A sun below the horizon gives a negative angle and
                                // sets the flag to 0.
                                if (ForAngle < lightlimit)
                                {
                                    // A new array so that [3] is 0; [0] to [2] are written after
                                    // the loop.
                                    value = new double[4];
                                    value[3] = 0;
                                    break;
                                }
                            }
                        }
                    }
                    value[0] = Angle1;
                    value[1] = Angle2;
                    value[2] = Angle3;
                    return value;
                }
                else if ((XYZ_First - XYZ_Second).GetLength() > precision)
                {
                    double Angle = 0.0;
                    XYZ AA = (XYZ_Second - XYZ_First).Normalize();
                    if (XYZ_First.Z < XYZ_Second.Z)
                        AA = (XYZ_First - XYZ_Second).Normalize();
                    double Judge = AA.DotProduct(new XYZ(0, 0, 1));
                    if (Math.Abs(Judge - 1.0) < 1.0e-12)
                        Judge = 1.0;
                    Angle = Math.Abs((Math.PI / 2) - Math.Acos(Judge));
                    // Degenerate triangles are reported lit, with MaxValue direction angles.
                    return new double[4] { Angle, double.MaxValue, double.MaxValue, 1 };
                }
                else if ((XYZ_First - XYZ_Third).GetLength() > precision)
                {
                    double Angle = 0.0;
                    XYZ AA = (XYZ_Third - XYZ_First).Normalize();
                    if (XYZ_First.Z < XYZ_Third.Z)
                        AA = (XYZ_First - XYZ_Third).Normalize();
                    double Judge = AA.DotProduct(new XYZ(0, 0, 1));
                    if (Math.Abs(Judge - 1.0) < 1.0e-12)
                        Judge = 1.0;
                    Angle = Math.Abs((Math.PI / 2) - Math.Acos(Judge));
                    return new double[4] { Angle, double.MaxValue, double.MaxValue, 1 };
                }
                else
                    return new double[4] { double.MaxValue, double.MaxValue, double.MaxValue, 1 };

            }
            else
                return new double[4] { double.MaxValue, double.MaxValue, double.MaxValue, 1 };

        }
        /// <summary>
        /// Projects q onto f, where f[0] is a point and f[1] a vector. Mode 0 treats f[1] as a
        /// plane normal and gives the signed distance along it, plus the foot point. Mode 1 treats
        /// f[1] as a line direction and gives the foot on the line and the unsigned distance. A
        /// zero-length f[1] or any other index throws NotImplementedException after d is set to
        /// MaxValue.
        /// </summary>
        public static void pointtoface(Autodesk.Revit.DB.XYZ q, Autodesk.Revit.DB.XYZ[] f, out double d, out Autodesk.Revit.DB.XYZ fp, int index)
        {
            d = 0;
            fp = null;
            if (index == 0)
            {
                if (Math.Sqrt(f[1].DotProduct(f[1])) > 0.0)
                {
                    d = f[1].DotProduct(q - f[0]) / Math.Sqrt(f[1].DotProduct(f[1]));//归一化的距离：证明是凸多面体内部
                    fp = q - d * f[1] / Math.Sqrt(f[1].DotProduct(f[1]));//垂点
                }
                else
                {
                    d = double.MaxValue;
                    fp = null;
                    throw new NotImplementedException("法向量f[1]程度小于等于0");
                }
            }
            if (index == 1)
            {
                if (f[1].GetLength() > 0.0)
                {
                    // Equals the distance from q to f[0] + ((q - f[0])·u)u, with u the unit
                    // direction; e.g. f[0] at the origin, f[1] = (2,0,0) and q = (3,4,0) give the
                    // foot (3,0,0) and d 4.
                    d = ((q - f[0]).DotProduct(f[1] / f[1].GetLength()) / f[1].GetLength() * f[1] + f[0] - q).GetLength();
                    fp = (q - f[0]).DotProduct(f[1] / f[1].GetLength()) / f[1].GetLength() * f[1] + f[0];
                }
                else
                {
                    d = double.MaxValue;
                    fp = null;
                    throw new NotImplementedException("方向向量f[1]程度小于等于0");
                }
            }
            if (index != 1 && index != 0)
            {
                d = double.MaxValue;
                fp = null;
                throw new NotImplementedException("index值仅有0（平行四边形体）或者1（平行四边形）");
            }
        }
        /// <summary>
        /// 两平面的交点计算
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public static Autodesk.Revit.DB.XYZ[] twoplanestopoint(Autodesk.Revit.DB.XYZ[] p1, Autodesk.Revit.DB.XYZ[] p2)
        {
            Autodesk.Revit.DB.XYZ[] bb = new Autodesk.Revit.DB.XYZ[2];
            try
            {
                Autodesk.Revit.DB.XYZ nor1 = p1[1].Normalize();//平面1的法向量
                Autodesk.Revit.DB.XYZ nor2 = p2[1].Normalize();//平面2的法向量
                Autodesk.Revit.DB.XYZ norr = nor1.CrossProduct(nor2);//y方向向量
                double d1 = nor1.DotProduct(p1[0]);//第一个平面截距
                double d2 = nor2.DotProduct(p2[0]);//第二个平面截距
                // Parallel or identical planes have a near-zero cross product and give null.
                if (norr.GetLength() > 1.0E-8)
                {
                    norr = norr.Normalize();
                    //x、y、z平面计算公式如下（Ax+By+Cz+d=0推导过来,三个平面的解也是如此计算）：
                    double A = nor1.DotProduct(nor1);
                    double B = nor1.DotProduct(nor2);
                    double C = nor2.DotProduct(nor2);
                    double I = A * C - B * B;//公式的分母
                    double v1 = (C * d1 - B * d2) / I;
                    double v2 = (A * d2 - B * d1) / I;
                    // Finds the line point nearest the origin as v1·n1 + v2·n2, lying on both n1·x
                    // = d1 and n2·x = d2. Example: plane z = 0 with plane x = 2 gives v1 0 and v2
                    // 2, so the point is (2,0,0) and the direction Z×X = +Y.
                    bb[0] = v1 * nor1 + v2 * nor2;
                    bb[1] = norr;
                }
                else
                {
                    bb = null;
                }
            }
            catch (Exception)
            {
                bb = null;
            }
            return bb;
        }
        //获取三角面面积
        public double MeshSquare(MeshTriangle meshTriangle)
        {
            double SS = 0;
            Curve curve1 = Line.CreateBound(meshTriangle.get_Vertex(0), meshTriangle.get_Vertex(1));
            double Line1 = curve1.ApproximateLength;
            Line1 = UnitUtils.Convert(Line1, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_METERS);
            Curve curve2 = Line.CreateBound(meshTriangle.get_Vertex(0), meshTriangle.get_Vertex(2));
            double Line2 = curve2.ApproximateLength;
            Line2 = UnitUtils.Convert(Line2, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_METERS);
            Curve curve3 = Line.CreateBound(meshTriangle.get_Vertex(1), meshTriangle.get_Vertex(2));
            double Line3 = curve3.ApproximateLength;
            Line3 = UnitUtils.Convert(Line3, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_METERS);
            if ((Line1 + Line2 > Line3 && Line1 + Line3 > Line2 && Line2 + Line3 > Line1))
            {
                double PP = (Line1 + Line2 + Line3) / 2;
                SS = (Math.Sqrt(PP * (PP - Line1) * (PP - Line2) * (PP - Line3)));
            }
            return SS;
        }
        #endregion
    }
}
