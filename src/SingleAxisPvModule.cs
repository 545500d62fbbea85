/*
 * Places a single-axis PV mount family instance on a terrain surface in a 3D view. Execute takes
 * the first topography surface whose 名称 parameter contains 地形. It also takes the first family type
 * found whose name contains 带参数控制平单轴支架 and reads the module width and length from that type. Of
 * two picked points, the first is dropped onto the terrain by GetFourPointOfSolarLevel, which
 * casts vertical rays through DrawPoint and fits a reference plane to the hits; the second only
 * sets the instance's facing. The placement reads the Orgin field that the plane fitting writes,
 * so that call must come first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace PridaLor
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    class SingleAxisPvModule : IExternalCommand
    {
        /// <summary>
        /// Set by Execute before any ray is cast; DrawPoint restricts its ray tests to this one
        /// element.
        /// </summary>
        public TopographySurface CorrectTopoGraph = null;
        /// <summary>
        /// Fallback module width and length in feet, used only when no matching family type exists;
        /// otherwise Execute overwrites both.
        /// </summary>
        public double PvModuleWidth = UnitUtils.Convert(31500, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
        public double PvModuleHight = UnitUtils.Convert(50356, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
        public FamilySymbol SingleAxisPvModuleSymbol = null;
        /// <summary>
        /// Written by the plane-fitting methods and read by Execute right after
        /// GetFourPointOfSolarLevel returns, to place the instance.
        /// </summary>
        XYZ Orgin = new XYZ(0, 0, 0);
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document m_doc = commandData.Application.ActiveUIDocument.Document;
            // DrawPoint hands the view, cast to View3D, to ReferenceIntersector, so this check
            // keeps that cast from yielding null.
            if (!(m_doc.ActiveView is View3D)) { message = "请选择一个三维视图"; return Result.Failed; }
            FilteredElementCollector topGraHps = new FilteredElementCollector(m_doc).OfClass(typeof(TopographySurface));
            List<TopographySurface> topographySurfaces = new List<TopographySurface>();
            foreach (TopographySurface e in topGraHps)
            {
                string name = e.LookupParameter("名称").AsString();
                if (name != null && name.Contains("地形"))
                {
                    topographySurfaces.Add(e);
                }
            }
            // Requires at least one topography named with 地形, otherwise the command stops.
            if (topographySurfaces.Count == 0) { message = "请先创建名称含“地形”的地形表面，谢谢"; return Result.Failed; }
            CorrectTopoGraph = topographySurfaces[0];
            FilteredElementCollector fil = new FilteredElementCollector(m_doc).OfClass(typeof(FamilySymbol));
            foreach (FamilySymbol el in fil)
            {
                if (el.Name.Contains("带参数控制平单轴支架"))
                {
                    SingleAxisPvModuleSymbol = el;
                    // Only the first matching type is used. AsDouble gives lengths in Revit's
                    // internal feet, the same unit as the fallback values.
                    PvModuleWidth = SingleAxisPvModuleSymbol.LookupParameter("组件宽度").AsDouble();
                    PvModuleHight = SingleAxisPvModuleSymbol.LookupParameter("组件长度").AsDouble();
                    break;
                }
            }

            CorrectTopoGraph = topographySurfaces[0];

            UIDocument mUidoc = commandData.Application.ActiveUIDocument;
            Selection selection = mUidoc.Selection;
            // Point1 anchors the plane on the terrain; Point2 only supplies the direction from
            // Point1, so the distance between the picks does not matter.
            XYZ Point1 = selection.PickPoint(ObjectSnapTypes.Points | ObjectSnapTypes.Intersections | ObjectSnapTypes.Nearest);
            XYZ Point2 = selection.PickPoint(ObjectSnapTypes.Points | ObjectSnapTypes.Intersections | ObjectSnapTypes.Nearest);

            // Commits its own transaction, so it must finish before the placement transaction
            // starts; it also leaves Orgin 5 ft above the terrain below Point1.
            ReferencePlane referencePlane1 = GetFourPointOfSolarLevel(Point1, m_doc, m_doc.ActiveView);
            XYZ Yvec = referencePlane1.GetPlane().YVec;
            using (Autodesk.Revit.DB.Transaction transaction = new Transaction(m_doc, "SettingFamilyInstance"))
            {
                transaction.Start();
                // The instance sits on the fitted plane, offset half the module width along +X from
                // Orgin. The mount type must have been found, or placement gets a null symbol and the
                // transaction is rolled back.
                Autodesk.Revit.DB.FamilyInstance instance = m_doc.Create.NewFamilyInstance(referencePlane1.GetReference(), Orgin - new XYZ(PvModuleWidth/2 *(-1), 0, 0),(Point2 - Point1).Normalize(), SingleAxisPvModuleSymbol);
                // SetValueString parses each text in the display units the project uses for that
                // parameter.
                instance.LookupParameter("偏移").SetValueString("-0.7");
                instance.LookupParameter("追踪太阳角度").SetValueString("0");
                transaction.Commit();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// The pick is raised very high so the downward rays start above the terrain. Probes sit
        /// half the width left and right along X and one module length ahead along Y: width 10,
        /// length 20 and a pick at (100, 50) give probes at (95, 50), (105, 50) and (100, 70). The
        /// plane runs through the hit below the pick, the upper hit and the right hit.
        /// </summary>
        public ReferencePlane GetFourPointOfSolarLevel(XYZ offest, Document doc, Autodesk.Revit.DB.View activeview)
        {
          
            Orgin = new XYZ(0, 0, 0);
            
                offest = offest + new XYZ(0, 0, 8.8888888E7);
                XYZ xyz1 = offest - new XYZ(PvModuleWidth/2 , 0, 0);
                XYZ xyz2 = offest + new XYZ(PvModuleWidth / 2, 0, 0);
                XYZ xyz3 = offest + new XYZ(0, PvModuleHight, 0);
                XYZ xyz1p = DrawPoint(doc, xyz1, new XYZ(0, 0, -10000), activeview as View3D);
                XYZ xyz2p = DrawPoint(doc, xyz2, new XYZ(0, 0, -10000), activeview as View3D);
                XYZ xyz3p = DrawPoint(doc, xyz3, new XYZ(0, 0, -10000), activeview as View3D);


                Transaction transaction = new Transaction(doc, "CreatePlane");
                transaction.Start();
                // On a miss DrawPoint returns (0,0,0), and only its Z of 0 is used here, while X
                // and Y stay at the pick.
                Orgin = new XYZ(offest.X, offest.Y, DrawPoint(doc, offest, new XYZ(0, 0, -10000), activeview as View3D).Z);
                ReferencePlane referencePlane = doc.Create.NewReferencePlane2(Orgin, xyz3p, xyz2p, doc.ActiveView);
                transaction.Commit();
                return referencePlane;
           
        }
        /// <summary>
        /// Casts from point along sundirection, scaled to a long vector, and takes the nearest face
        /// of CorrectTopoGraph seen in activeview. Exceptions while building or running the
        /// intersector are swallowed, leaving the default result.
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
                        // Hits are raised by a fixed 5 ft. A miss returns (0,0,0), which would
                        // skew the fitted plane; Execute stops first when the view is not 3D.
                        retval = intersection + new XYZ(0, 0, 5);
                    }
                    catch (Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.ToString());
                    }
                }


            }
            catch (Exception)
            {

            }

            return retval;
        }
        /// <summary>
        /// Unlike GetFourPointOfSolarLevel, every defining point here comes from a probe hit, so
        /// Orgin ends 5 ft above the left hit. It also commits its own transaction and cannot run
        /// while another transaction is open.
        /// </summary>
        public ReferencePlane GetFourPointOfSolarLevelOfAngle(XYZ offest, Document doc, Autodesk.Revit.DB.View activeview)
        {
            double angle = 30.00 / 180 * Math.PI;
            Orgin = new XYZ(0, 0, 0);
            offest = offest + new XYZ(0, 0, 8.8888888E7);
            XYZ xyz1 = offest - new XYZ(PvModuleWidth / 2, 0, 0);
            XYZ xyz2 = offest + new XYZ(PvModuleWidth / 2, 0, 0);
            XYZ xyz3 = offest + new XYZ(0, PvModuleHight, 0);
            XYZ xyz1p = DrawPoint(doc, xyz1, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ xyz2p = DrawPoint(doc, xyz2, new XYZ(0, 0, -10000), activeview as View3D);
            XYZ xyz3p = DrawPoint(doc, xyz3, new XYZ(0, 0, -10000), activeview as View3D);

            Transaction transaction = new Transaction(doc, "CreatePlane");
            transaction.Start();
            // The plane passes through the ground hits under the left, upper and right probes.
            Orgin = xyz1p;
            ReferencePlane referencePlane = doc.Create.NewReferencePlane2(Orgin, xyz3p, xyz2p, doc.ActiveView);
            transaction.Commit();
            return referencePlane;
        }
    }
}
