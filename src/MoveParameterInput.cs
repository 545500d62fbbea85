using System;

using System.Windows.Forms;
namespace PridaLor
{
    public partial class MoveParameterInput : Form
    {
        /// <summary>
        /// The distance to move, in mm. Its sign gives the direction: positive is +Y, negative is -Y.
        /// </summary>
        public double NeedToMove = 0;
        /// <summary>
        /// The tilt of the redrawn arrays, in degrees.
        /// </summary>
        public double Angle = 0;
        // The caller reads IsClickDown after the form closes to tell confirm from cancel.
        public bool IsClickDown = false;
        public MoveParameterInput()
        {
            InitializeComponent();
        }

        private void button_MakeSure_Click(object sender, EventArgs e)
        {
            NeedToMove = Convert.ToDouble(this.textBox_NeedToMove.Text);
            Angle = Convert.ToDouble(this.textBox_Angle.Text);
            IsClickDown = true;
            this.Close();
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            IsClickDown = false;
            this.Close();
        }
    }
}
