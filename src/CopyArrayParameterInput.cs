/*
 * Collects the array count, spacing and angle, and returns them in the public fields. The
 * constructor fills the angle box from the third '&'-separated field of the settings file's first
 * line. Confirming reads the spacing from the preset combo box when the custom box holds exactly
 * "0", and from the custom box otherwise. It then writes the old line back to the file with the
 * new angle in that third field. The KeyPress handlers let only digits and Backspace through and
 * cap the values already typed.
 */
using System;

using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
namespace PridaLor
{
    public partial class CopyArrayParameterInput : Form
    {
        /// <summary>
        /// The caller reads these after the dialog closes; they hold parsed values only when IsSure
        /// is true.
        /// </summary>
        public double CopyCount=0;
        public double CopyDistance=0;
       public double Angle = 0;
       
        public string RecoderPath = "D:/PvModuleSettingRecoder.txt";
        /// <summary>
        /// The first line of the settings file as loaded, or empty; button_MakeSure_Click rebuilds
        /// the file from it.
        /// </summary>
        public string oldparameter = "";
        /// <summary>
        /// Only the confirm path sets this to true, after every field has parsed.
        /// </summary>
        public bool IsSure = false;
        public CopyArrayParameterInput()
        {
           
            InitializeComponent();
            if (File.Exists(RecoderPath))
            {
                StreamReader read = new StreamReader(RecoderPath, System.Text.Encoding.Default);
                oldparameter = read.ReadLine() ?? "";
                string[] array = oldparameter.Split('&');
                // A line with fewer than three fields keeps the designer default angle of "36".
                if (array.Length > 2)
                {
                    this.TextBox_Angle.Text = array[2];
                }
                read.Close();
            }
            
        }
        
        /// <summary>
        /// Both the custom distance box and the angle box are wired here, but only the custom
        /// distance text decides the result. The preset combo box stays enabled only while that
        /// text is exactly "0".
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (textBox_UserDistance.Text != "0")
            {
                this.comboBox_CopyDistance.Enabled = false;

            }
            if (textBox_UserDistance.Text == "0")
            {
                this.comboBox_CopyDistance.Enabled = true;

            }

        }
       

        private void button_MakeSure_Click(object sender, EventArgs e)
        {
            // Empty or non-numeric text keeps the dialog open, before the settings file is touched.
            if (!double.TryParse(this.textBox_CopyCount.Text, out CopyCount)) return;
            // "0" in the custom box means "use the preset", so the combo box text is parsed
            // instead.
            if (textBox_UserDistance.Text == "0")
            {
                if (!double.TryParse(this.comboBox_CopyDistance.Text, out CopyDistance)) return;
                MessageBox.Show(CopyDistance.ToString());
            }
            if (textBox_UserDistance.Text != "0")
            {
                if (!double.TryParse(this.textBox_UserDistance.Text, out CopyDistance)) return;
            }
            if (!double.TryParse(this.TextBox_Angle.Text, out Angle)) return;
            if (File.Exists(RecoderPath))
            {
                File.Delete(RecoderPath);
            }
            // For example, old "a&b&30" with Angle 45 is written as "a&b&45&": every field gets a
            // trailing '&', and index 2 is replaced.
            string[] array = oldparameter.Split('&');
            string newparamater = "";
            for (int i = 0; i < array.Length; i++)
            {

                if (i == 2)
                {
                    newparamater = newparamater + this.Angle + "&";
                }
                else
                {


                    newparamater = newparamater + array[i] + "&";
                }

            }
            FileStream fsfile = new FileStream(RecoderPath, FileMode.Create);
            StreamWriter file = new StreamWriter(fsfile);
            file.Write(newparamater);
            file.Close();
            fsfile.Close();
            

            IsSure = true;
                this.Close();
           
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
           
          
                IsSure =false;
                this.Close();
            
        }
       

        private void TextBox_CopyCount_KeyPress(object sender, KeyPressEventArgs e)
        {

            // Backspace always passes, so the value can still be shortened when it is over the
            // limit.
            if (Convert.ToInt32(e.KeyChar) == 8)//判断是不是退格键:8是Backspace键的Ascii码,32为Space键的Ascii码
            {
                e.Handled = false;
            }
            else if (Convert.ToInt32(e.KeyChar) == 127)//127是Delete字符的Ascii码
            {
                (sender as TextBox).Text = "0";
            }
            else
            {
                // The pattern is matched against the single typed character, so in practice only
                // one digit matches.
                Regex reg = new Regex(@"^(\d{0,2}|100)$");
                Match m = reg.Match(Convert.ToString(e.KeyChar));
                if (m.Success)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }

            int count;
            // KeyPress runs before the character is inserted, so this checks the text as it was.
            // Text over 99 is cleared.
            if (int.TryParse((sender as TextBox).Text, out count) && count > 99)
            {
                (sender as TextBox).Text = "";
            }
        }

        private void TextBox_UserDistance_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Convert.ToInt32(e.KeyChar) == 8)//判断是不是退格键:8是Backspace键的Ascii码,32为Space键的Ascii码
            {
                e.Handled = false;
            }
            // An empty box is reset to "0", which selects the preset again; the "0" is selected, so
            // a typed digit replaces it, and any other key is blocked.
            else if (Convert.ToInt32(e.KeyChar) == 127 || (sender as TextBox).Text == "")
            {
                (sender as TextBox).Text = "0";
                (sender as TextBox).SelectAll();
                e.Handled = !char.IsDigit(e.KeyChar);
            }
            else
            {

                Regex reg = new Regex(@"^(\d{0,2}|100)$");
                Match m = reg.Match(Convert.ToString(e.KeyChar));
                if (m.Success)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }

            int distance;
            // This also checks the text before the key is inserted. For example, "12000" becomes
            // "10000".
            if (int.TryParse((sender as TextBox).Text, out distance) && distance > 10000)
            {
                (sender as TextBox).Text = "10000";
            }
        }
    }
   
}
