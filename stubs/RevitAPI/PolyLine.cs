// Stand-in for Revit's PolyLine (Autodesk.Revit.DB), a geometry object through points: the add-in only
// names the type.
namespace Autodesk.Revit.DB
{
    public class PolyLine { }
}
