/*
 * Draws a tilted PV array as one two-triangle DirectShape over terrain in a 3D view. Execute finds
 * the first topography surface whose 名称 contains 地形, reads spacing, tilt and layout from
 * SydeTiaBanSettingWindow, and gets or creates a ShadowMat material. It then derives the array's
 * overall size from a composed name string. After one point pick, GetPointXyzs finds four raised
 * corners through DrawElvationPoint and DrawDirectShap turns them into the shape. CorrectTopoGraph
 * and pvModuleElvation are fields that Execute must set before any ray is cast.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PridaLor
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    class SinglePvModule : IExternalCommand
    {
        public TopographySurface CorrectTopoGraph = null;
        public FamilySymbol SingleAxisPvModuleSymbol = null;
        XYZ Orgin = new XYZ(0,0,0);
        /// <summary>
        /// Mounting height in feet, added to every terrain hit by DrawElvationPoint; it stays 0
        /// until Execute sets it from 1.65 m, about 5.41 ft.
        /// </summary>
        public double pvModuleElvation = 0.0;
        public Autodesk.Revit.DB.Line AngleLine = null;
        public Autodesk.Revit.DB.Line TestLine = null;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document m_doc = commandData.Application.ActiveUIDocument.Document;
            if (!(m_doc.ActiveView is View3D)) { message = "请选择一个三维视图"; return Result.Failed; }
            FilteredElementCollector topGraHps = new FilteredElementCollector(m_doc).OfClass(typeof(TopographySurface));
            List<TopographySurface> topographySurfaces = new List<TopographySurface>();
            foreach (TopographySurface e in topGraHps)
            {
                string topoName = e.LookupParameter("名称").AsString();
                if (topoName != null && topoName.Contains("地形"))
                { 
                    topographySurfaces.Add(e);
                }
            }
            // Uses the first topography surface whose 名称 parameter contains 地形. Without one the
            // command fails before any dialog opens.
            if (topographySurfaces.Count == 0) { message = "请先创建名称含“地形”的地形表面，谢谢"; return Result.Failed; }
            CorrectTopoGraph = topographySurfaces[0];

            SydeTiaBanSettingWindow mySettingWindow = new SydeTiaBanSettingWindow();
            mySettingWindow.AreaSquare = 929.03;
            // Anything other than OK ends the command as Cancelled before any material or geometry
            // is created.
            if (mySettingWindow.ShowDialog() != DialogResult.OK) return Result.Cancelled;
            double angle = mySettingWindow.SydeTiaBanAngle;
            double angle1 = mySettingWindow.SydeTiaBanAngle;
            double ShadowOffest = mySettingWindow.ShadowOffestDistance;
            double pvHorDistance = mySettingWindow.PvDistance;
            double PvDistance_Ver = mySettingWindow.PvDistance_Ver;
            double HorDistance = mySettingWindow.HorDistance;//坡地距离，单位mm
            // Runs and commits its own transaction, which must finish before DrawDirectShap opens
            // the next one.
            List<Material> materials = CreateMaterial(m_doc);
            // The layout is encoded in this string and read back by position: the underscore
            // pieces at index 2 and 3 must be the module width and height in mm, and the last
            // piece must be digits.
            string name = mySettingWindow.PvDistance.ToString() + mySettingWindow.PvDistance_Ver.ToString() + "_光伏板_" + mySettingWindow.SydeTiaBanFianlStyle + mySettingWindow.SydeTiaBanCont;
            string[] arrSingleLine = name.Split('_');
            arrSingleLine = name.Split('_');
            string pvContext = arrSingleLine[arrSingleLine.Length - 1];//个数
            // Convert.ToInt32 throws on non-numeric text, and this sits outside the try below, so
            // such an exception leaves Execute.
            int sydeTiaBanCount = Convert.ToInt32(mySettingWindow.TextBox_SydeTiaBanCount.Text);
            double length = name.Length;
            // Only the first digit of the last piece is read as the row count, so rows range 0 to
            // 9; every digit after it forms the modules per row.
            double length1 = Convert.ToDouble(pvContext.Substring(1, (pvContext.Length - 1)));
            double length2 = Convert.ToDouble(name.Split('_')[name.Split('_').Length - 1].Substring(0, 1));//行数
            double moduleCount = length1 * length2;
            // Neighbouring modules are 25 mm apart. Example: last piece 36 and a 2000 by 1000 mm
            // module give 3 rows of 6, so width 6×2000+25×5 = 12125 mm and height 3×1000+25×2 =
            // 3050 mm, about 39.78 ft and 10.01 ft.
            double pvWidthLength = (Convert.ToDouble(name.Split('_')[2]) * length1 + 25 * (length1 - 1));//长度mm
            double pvWidthLength_ft = UnitUtils.Convert(pvWidthLength, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
            double pvHight = (Convert.ToDouble(name.Split('_')[3]) * length2 + 25 * (length2 - 1));//高度mm
            double pvHight_ft = UnitUtils.Convert(pvHight, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
            double pvDistanceFtHor = UnitUtils.Convert(HorDistance, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);//水平间距ft
            double elvation_m = 1.65;
            pvModuleElvation = UnitUtils.Convert(elvation_m, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_DECIMAL_FEET);
            UIDocument mUidoc = commandData.Application.ActiveUIDocument;
            Selection selection = mUidoc.Selection;
            XYZ xyz = selection.PickPoint(ObjectSnapTypes.Points | ObjectSnapTypes.Intersections | ObjectSnapTypes.Nearest) ;
            Autodesk.Revit.DB.View activeview = m_doc.ActiveView;
            try
            {
                double i = 1;
                double j = 0;
                // angle1 is the tilt in degrees; the sizes passed are the array's overall width
                // along X and its slope length, both in feet.
                List<XYZ> points = this.GetPointXyzs(xyz, m_doc, activeview, pvWidthLength_ft, pvHight_ft, angle1);
                // Written to the shape's 安装 parameter; both sizes are in feet with default double
                // formatting.
                string MoudleName = pvWidthLength_ft.ToString() + "_" + pvHight_ft.ToString();
                DrawDirectShap(m_doc, points, materials[0], "test",MoudleName);
            }
            catch (Exception ex)
            {
                // Also catches DrawElvationPoint's out-of-terrain exception, so a corner off the
                // surface shows a message, draws nothing and still returns Succeeded.
                MessageBox.Show(ex.ToString());
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Returns corners in the order near-left, far-left, far-right, near-right, taking +X as
        /// right and +Y as far. The panel tilts about the X axis: far corners move Higth·cos(angle)
        /// along Y and rise Higth·sin(angle) above their own terrain hit. Example: Higth 10 ft at
        /// 30° gives 8.66 ft along Y and 5 ft up. Each probe starts 6000 ft above the pick.
        /// </summary>
        private List<XYZ> GetPointXyzs(XYZ xYZ, Document document, Autodesk.Revit.DB.View view3D, double Length, double Higth, double angle)
        {
            double hudu = angle * Math.PI / 180;
            List<XYZ> xyzs = new List<XYZ>();
            Autodesk.Revit.DB.XYZ xyz1 = DrawElvationPoint(document, xYZ + new XYZ(0, 0,6000), new XYZ(0, 0, -9999), view3D as View3D);
            Autodesk.Revit.DB.XYZ xyz2 = DrawElvationPoint(document, xYZ + new Autodesk.Revit.DB.XYZ(0, Higth * Math.Cos(hudu), 6000), new XYZ(0, 0, -9999), view3D as View3D) + new XYZ(0, 0, Higth * Math.Sin(hudu));
            Autodesk.Revit.DB.XYZ xyz3 = DrawElvationPoint(document, xYZ + new Autodesk.Revit.DB.XYZ(Length, Higth * Math.Cos(hudu),6000), new XYZ(0, 0, -9999), view3D as View3D) + new Autodesk.Revit.DB.XYZ(0, 0, Higth * Math.Sin(hudu));
            Autodesk.Revit.DB.XYZ xyz4 = DrawElvationPoint(document, xYZ + new Autodesk.Revit.DB.XYZ(Length, 0,6000), new XYZ(0, 0, -9999), view3D as View3D);
            xyzs.Add(xyz1);
            xyzs.Add(xyz2);
            xyzs.Add(xyz3);
            xyzs.Add(xyz4);
            return xyzs;
        }
        /// <summary>
        /// Returns a one-element list in both branches. Any material whose name contains ShadowMat
        /// counts, so a ShadowMat11 created on a first run is reused later; with several matches
        /// the first one found is used. When none exists, a new pure-blue material is created.
        /// </summary>
        private List<Material> CreateMaterial(Document document)
        {
            bool hasMaterial = false;
            List<Material> materials = new List<Material>();
            List<ElementId> ids = new List<ElementId>();
            FilteredElementCollector fil = new FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.Material));
            foreach (Autodesk.Revit.DB.Material el in fil)
            {
                if (el.Name.Contains("ShadowMat"))
                {
                    hasMaterial = true;
                    ids.Add(el.Id);
                }
            }
            if (!hasMaterial)
            {
                Transaction tran = new Transaction(document, "CreateShadowMaterial");
                tran.Start();
                document.Delete(ids);
                ElementId elementId = Autodesk.Revit.DB.Material.Create(document, "ShadowMat11");
                Autodesk.Revit.DB.Material material = document.GetElement(elementId) as Autodesk.Revit.DB.Material;
                material.Color = new Color(0x00, 0x00, (byte)255);
                materials.Add(material);
                tran.Commit();
            }
            else
            {
                materials.Add(document.GetElement(ids[0]) as Material);
            }
            return materials;
        }
        /// <summary>
        /// Both triangles share corners 0 and 2, so together they cover the quadrilateral from
        /// GetPointXyzs split along that diagonal. Both parts go into one DirectShape in the
        /// OST_ElectricalEquipment category inside a single transaction; name only becomes the
        /// suffix of the element name.
        /// </summary>
        private static void DrawDirectShap(Document RevitDoc, List<XYZ> faces, Autodesk.Revit.DB.Material materials1, string name,string MoudleName)
        {
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(RevitDoc, "asdas");
            transaction.Start();
            List<XYZ> vertices = new List<XYZ>();
            vertices.Add(faces[0]);
            vertices.Add(faces[1]);
            vertices.Add(faces[2]);
            List<XYZ> vertices1 = new List<XYZ>();
            vertices1.Add(faces[0]);
            vertices1.Add(faces[3]);
            vertices1.Add(faces[2]);

            DirectShape ds = DirectShape.CreateElement(RevitDoc, new ElementId(BuiltInCategory.OST_ElectricalEquipment));
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();

            // Each triangle is built in its own builder and appended separately. A failed face
            // rolls the shape back and is reported by the caller.
            builder.OpenConnectedFaceSet(true);
            int i = 0;

            try
            {
                ElementId id = materials1.Id;
                builder.AddFace(new TessellatedFace(vertices, id));
            }
            catch (Exception ex)
            {
                transaction.RollBack();
                throw;
            }
            builder.CloseConnectedFaceSet();
            builder.Build();
            ds.AppendShape(builder.GetBuildResult().GetGeometricalObjects());

            TessellatedShapeBuilder builder1 = new TessellatedShapeBuilder();
            builder1.OpenConnectedFaceSet(true);
            try
            {
                ElementId id = materials1.Id;
                builder1.AddFace(new TessellatedFace(vertices1, id));
            }
            catch (Exception ex)
            {
                transaction.RollBack();
                throw;
            }
            builder1.CloseConnectedFaceSet();
            builder1.Build();
            ds.AppendShape(builder1.GetBuildResult().GetGeometricalObjects());
            // The key, the naming and the commit are guarded. A failure here rolls back the whole
            // shape.
            try
            {
                // If the category has no 安装 parameter, LookupParameter yields null and the Set
                // call throws into the catch below.
                ds.LookupParameter("安装").Set(MoudleName);
                IList<GeometryObject> geometryObjects = new List<GeometryObject>();
                // With the caller's "test" the element is named 光伏方阵_test.
                ds.Name = "光伏方阵_" + name;
                transaction.Commit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(i.ToString() + ex.ToString());
                transaction.RollBack();
            }
        }
        /// <summary>
        /// Same ray test as the DrawPoint of SingleAxisPvModule, but hits are raised by 3 ft. A
        /// miss or any exception yields (0,0,0) rather than null, so callers cannot tell a miss
        /// from a real hit at the origin.
        /// </summary>
        public XYZ DrawPoint(Document doc, XYZ point, XYZ sundirection, View3D activeview)
        {
            XYZ retval = new XYZ(0, 0, 0);

            XYZ rayDirection = sundirection;
            ElementClassFilter filter = new ElementClassFilter(typeof(TopographySurface));
            try
            {

                ReferenceIntersector refIntersector
                  = new ReferenceIntersector(CorrectTopoGraph.Id,  // element to be searched
                    FindReferenceTarget.Face, activeview);// find faces

                ReferenceWithContext referenceWithContext = refIntersector.FindNearest(point, rayDirection.Normalize() * 999999999);
                if (referenceWithContext != null)
                {

                    try
                    {
                        Reference reference = referenceWithContext.GetReference();
                        XYZ intersection = reference.GlobalPoint;
                        retval = intersection +new XYZ(0,0,3);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }
                

            }
            catch (Exception)
            {

    }

            return retval;
        }

        /// <summary>
        /// Unlike DrawPoint, this starts the ray 999999 ft above point, keeps the direction at unit
        /// length and signals failure by throwing instead of returning a default. GetPointXyzs
        /// already adds 6000 ft, so each cast starts 1005999 ft above the pick.
        /// </summary>
        public XYZ DrawElvationPoint(Document doc, XYZ point, XYZ sundirection, View3D activeview)
        {
            XYZ retval = null;

            XYZ rayDirection = sundirection;
            ElementClassFilter filter = new ElementClassFilter(typeof(TopographySurface));
            try
            {

                ReferenceIntersector refIntersector
                  = new ReferenceIntersector(CorrectTopoGraph.Id,  // element to be searched
                    FindReferenceTarget.Face, activeview);// find faces

                ReferenceWithContext referenceWithContext = refIntersector.FindNearest(point + new XYZ(0,0,999999), rayDirection.Normalize());
                if (referenceWithContext != null)
                {

                    try
                    {
                        Reference reference = referenceWithContext.GetReference();
                        XYZ intersection = reference.GlobalPoint;
                        // The mounting height is added to every hit. A miss throws below.
                        retval = intersection + new XYZ(0, 0, pvModuleElvation);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }


            }
            catch (Exception)
            {

            }
            // Reached on a miss and also when building the intersector fails, since the outer
            // catch leaves retval null; the exception passes through GetPointXyzs to Execute's
            // catch.
            if (retval == null) throw new InvalidOperationException("光伏方阵超出地形表面");

            return retval;
        }
    }
}
