namespace PridaLor
{
    /// <summary>
    /// One module specification from the library file's pvpcomponents section; arrays link to it by Id.
    /// </summary>
    public class PvpComponent
    {
        /// <summary>
        /// 组件编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 功率
        /// </summary>
        public double Power { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        public double Length { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// 厚度
        /// </summary>
        public double Thickness { get; set; }
    }
}
