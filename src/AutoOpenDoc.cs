/*
 * Opens a fixed Word document in the application associated with it when the command runs.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.Windows;
using Autodesk.Revit.ApplicationServices;



namespace PridaLor
{
     [Regeneration(RegenerationOption.Manual)]
     [Transaction(TransactionMode.Manual)]
     [Journaling(JournalingMode.UsingCommandData)]
    class AutoOpenDoc : IExternalCommand
    {
         public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
         {
             // A missing file or a missing file association is swallowed, so the command reports
             // success either way.
             try
             {
                 System.Diagnostics.Process.Start(@"D:\EIM2020\投标文件技术.docx");
             }
             catch(Exception)
             { 
             }
              
             return Result.Succeeded;
         }
    }
}
