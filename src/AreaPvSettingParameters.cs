using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Windows;
using System.Windows.Forms;
using PridaLor;


namespace PridaLor
{
    /// <summary>
    /// Holds one panel-area setting; every field is kept as a string, including width and length,
    /// so callers must parse them before doing arithmetic.
    /// </summary>
    public class AreaPvSettingParameters
    {
        /// <summary>
        /// 子阵区域编号
        /// </summary>
        public string AreaNumber { get; set; }
        /// <summary>
        /// 组件类型
        /// </summary>
        public string PvType { get; set; }
        /// <summary>
        /// 组件编号
        /// </summary>
        public string PvID { get; set; }
        /// <summary>
        /// 组件高度
        /// </summary>
        public string PvWidth { get; set; }
        /// <summary>
        /// 组件长度
        /// </summary>
        public string PvLength { get; set; }
    }
}
