using System;

using System.Windows.Forms;
namespace PridaLor
{
    /// <summary>
    /// Asks for one fixed-tilt array: the panel size, the rows and the panels per row, the tilt and
    /// the spacings. The caller reads the values from the boxes after the form closes; ShowDialog
    /// returns OK only when 确定 was clicked.
    /// </summary>
    public partial class SydeTiaBanSettingWindow : Form
    {
        double areaSquare = 0;
        public SydeTiaBanSettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The area available for the layout, in m², shown at the top of the form.
        /// </summary>
        public double AreaSquare
        {
            get { return areaSquare; }
            set { areaSquare = value; this.label_AreaSquare.Text = "区域面积：" + value + " ㎡"; }
        }

        /// <summary>
        /// The tilt of the array, in degrees.
        /// </summary>
        public double SydeTiaBanAngle => Convert.ToDouble(this.TextBox_Angle.Text);
        public double ShadowOffestDistance => Convert.ToDouble(this.TextBox_ShadowOffest.Text);
        /// <summary>
        /// Spacing between arrays along X and along Y, in mm.
        /// </summary>
        public double PvDistance => Convert.ToDouble(this.TextBox_PvDistance.Text);
        public double PvDistance_Ver => Convert.ToDouble(this.TextBox_PvDistance_Ver.Text);
        /// <summary>
        /// 坡地距离, in mm.
        /// </summary>
        public double HorDistance => Convert.ToDouble(this.TextBox_HorDistance.Text);

        /// <summary>
        /// The panel size as "width_height_" in mm, for example "992_1956_".
        /// </summary>
        public string SydeTiaBanFianlStyle => this.comboBox_PvStyle.Text + "_";
        /// <summary>
        /// The row count (one digit) followed by the panels per row, for example "210" for 2 rows
        /// of 10.
        /// </summary>
        public string SydeTiaBanCont => this.TextBox_RowCount.Text + this.TextBox_SydeTiaBanCount.Text;

        private void button_MakeSure_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
