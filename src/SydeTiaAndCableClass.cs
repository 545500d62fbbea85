namespace PridaLor
{
    /// <summary>
    /// One row of the project's link workbook: a PV array, the cable laid from it and the junction box
    /// it runs to. The ids are kept as the text the sheet holds.
    /// </summary>
    public class SydeTiaAndCableClass
    {
        /// <summary>
        /// 光伏板ID
        /// </summary>
        public string SydeTiaBanID { get; set; }
        /// <summary>
        /// 电缆ID
        /// </summary>
        public string CableID { get; set; }
        /// <summary>
        /// 汇流箱ID
        /// </summary>
        public string HuiLiuXiangID { get; set; }
    }
}
