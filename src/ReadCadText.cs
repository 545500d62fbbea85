/*
 * Provides a Revit external command that looks for a ground-level floor plan and then launches a
 * separate CAD text reader process, returning success as soon as that process starts. Alongside it
 * sit a helper that orders family instances from left to right by the X coordinate of their
 * location point, and a failure preprocessor that deletes warnings from a transaction's failure
 * messages so they do not reach Revit's own failure handling.
 */
#region Namespaces
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Architecture;


using System.Windows.Forms;
using System.Diagnostics;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
#endregion // Namespaces

namespace PridaLor
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so any change to
    /// the model must open its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    class ReadCadText : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Converts 9000 meters into Revit's internal foot unit, about 29527.56 feet (9000 /
            // 0.3048).
            double num = UnitUtils.Convert(9000, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_DECIMAL_FEET);
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            
            // Collects every ViewPlan in the document, including plan types other than floor
            // plans, which the loop below filters out.
            FilteredElementCollector viewPlanCollector = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan));
            ViewPlan groundViewPlan=null;

            foreach(ViewPlan viewPlan in viewPlanCollector)
            {
                // GenLevel is null for plans not tied to a level, so it is checked before
                // Elevation is read. The elevation is compared exactly against zero in internal
                // feet.
                if(viewPlan.GenLevel != null && viewPlan.GenLevel.Elevation==0 && viewPlan.ViewType==ViewType.FloorPlan)
                {
                    groundViewPlan = viewPlan;
                    // Stops at the first match, so when several floor plans sit at zero elevation,
                    // the collector's order decides which one is kept.
                    break;
                }
            }

            // Starts the CAD text reader as a separate process and does not wait for it to exit.
            // A reader that cannot be started fails the command with the reason as its message.
            try
            {
                Process.Start(@"D:\E_二次开发文件\RevitSdk_Study\CadReadTest\CadReadTest\bin\Debug\CadReadTest.exe");
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// 按X坐标的从小到大顺序排序
        /// </summary>
        /// <param name="tempFamilyInstance"></param>
        private static void OrderFamilyInstancesByX(List<FamilyInstance> tempFamilyInstance)
        {

            FamilyInstance tempInstance = null;

            // Sorts in place with a bubble sort: the outer loop repeats Count passes, and each
            // pass swaps neighbours whose X values are out of order. For X values 3, 1, 2, the
            // first pass gives 1, 3, 2 and then 1, 2, 3. Equal X values are never swapped, so they
            // keep their relative order, and an empty list is left unchanged.
            for (int i = tempFamilyInstance.Count; i > 0; i--)
            {

                for (int j = 0; j < tempFamilyInstance.Count - 1; j++)
                {

                    FamilyInstance item = tempFamilyInstance[j];

                    FamilyInstance itemNext = tempFamilyInstance[j + 1];

                    var tempStartPoint1 = item.Location as LocationPoint;

                    var tempStartPoint2 = itemNext.Location as LocationPoint;

                    if (tempStartPoint1.Point.X > tempStartPoint2.Point.X)
                    {
                        tempInstance = tempFamilyInstance[j + 1];

                        tempFamilyInstance[j + 1] = tempFamilyInstance[j];

                        tempFamilyInstance[j] = tempInstance;
                    }

                }

            }

        }

        /// <summary>
        /// Revit calls PreprocessFailures with the failure messages raised while a transaction
        /// commits, if this class is set on that transaction's failure handling options.
        /// </summary>
        public class FailurePreProcessor : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                 IList<FailureMessageAccessor> faultList = new List<FailureMessageAccessor>();
                 faultList = failuresAccessor.GetFailureMessages();
                foreach (FailureMessageAccessor fma in faultList)
                {
                    //房间未包裹警告
                    FailureDefinitionId failureID = fma.GetFailureDefinitionId();
                    if (failureID == BuiltInFailures.RoomFailures.RoomNotEnclosed)
                    {
                        failuresAccessor.DeleteWarning(fma);
                    }
                    // Any other item of warning severity is removed. Errors are left for Revit
                    // to handle.
                    else if (fma.GetSeverity() == FailureSeverity.Warning)
                    {
                        failuresAccessor.DeleteWarning(fma);
                    }
                }
                // Continue lets the commit go ahead with whatever failures were not deleted above.
                return FailureProcessingResult.Continue;
            }

        }

        public void GetCADTextInfo(string dwgFile)
        {
           
        }
    }


        
        
}
