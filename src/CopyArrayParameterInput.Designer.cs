namespace PridaLor
{
    partial class CopyArrayParameterInput
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label_CopyDir = new System.Windows.Forms.Label();
            this.label_CopyCount = new System.Windows.Forms.Label();
            this.comboBox_CopyDistance = new System.Windows.Forms.ComboBox();
            this.textBox_CopyCount = new System.Windows.Forms.TextBox();
            this.textBox_UserDistance = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_MakeSure = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.TextBox_Angle = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label_CopyDir
            // 
            this.label_CopyDir.AutoSize = true;
            this.label_CopyDir.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_CopyDir.ForeColor = System.Drawing.Color.Red;
            this.label_CopyDir.Location = new System.Drawing.Point(30, 37);
            this.label_CopyDir.Name = "label_CopyDir";
            this.label_CopyDir.Size = new System.Drawing.Size(88, 26);
            this.label_CopyDir.TabIndex = 0;
            this.label_CopyDir.Text = "阵列距离";
            // 
            // label_CopyCount
            // 
            this.label_CopyCount.AutoSize = true;
            this.label_CopyCount.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_CopyCount.ForeColor = System.Drawing.Color.Red;
            this.label_CopyCount.Location = new System.Drawing.Point(30, 112);
            this.label_CopyCount.Name = "label_CopyCount";
            this.label_CopyCount.Size = new System.Drawing.Size(88, 26);
            this.label_CopyCount.TabIndex = 0;
            this.label_CopyCount.Text = "阵列个数";
            // 
            // comboBox_CopyDistance
            // 
            this.comboBox_CopyDistance.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.comboBox_CopyDistance.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.comboBox_CopyDistance.Items.AddRange(new object[] {
            "500",
            "600",
            "700",
            "800",
            "900",
            "1000",
            "1100",
            "4540"});
            this.comboBox_CopyDistance.Location = new System.Drawing.Point(195, 37);
            this.comboBox_CopyDistance.Name = "comboBox_CopyDistance";
            this.comboBox_CopyDistance.Size = new System.Drawing.Size(121, 30);
            this.comboBox_CopyDistance.TabIndex = 1;
            this.comboBox_CopyDistance.Text = "4540";
            // 
            // textBox_CopyCount
            // 
            this.textBox_CopyCount.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBox_CopyCount.Location = new System.Drawing.Point(195, 112);
            this.textBox_CopyCount.MaxLength = 10;
            this.textBox_CopyCount.Name = "textBox_CopyCount";
            this.textBox_CopyCount.Size = new System.Drawing.Size(100, 33);
            this.textBox_CopyCount.TabIndex = 2;
            this.textBox_CopyCount.Text = "6";
            this.textBox_CopyCount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox_CopyCount_KeyPress);
            // 
            // textBox_UserDistance
            // 
            this.textBox_UserDistance.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBox_UserDistance.Location = new System.Drawing.Point(448, 37);
            this.textBox_UserDistance.Name = "textBox_UserDistance";
            this.textBox_UserDistance.Size = new System.Drawing.Size(100, 33);
            this.textBox_UserDistance.TabIndex = 3;
            this.textBox_UserDistance.Text = "600";
            this.textBox_UserDistance.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox_UserDistance.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox_UserDistance_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(335, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "自定义距离";
            // 
            // button_MakeSure
            // 
            this.button_MakeSure.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button_MakeSure.Location = new System.Drawing.Point(340, 165);
            this.button_MakeSure.Name = "button_MakeSure";
            this.button_MakeSure.Size = new System.Drawing.Size(75, 38);
            this.button_MakeSure.TabIndex = 4;
            this.button_MakeSure.Text = "确定";
            this.button_MakeSure.UseVisualStyleBackColor = true;
            this.button_MakeSure.Click += new System.EventHandler(this.button_MakeSure_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button_Cancel.Location = new System.Drawing.Point(473, 165);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 38);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "取消";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(335, 112);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(107, 26);
            this.label2.TabIndex = 0;
            this.label2.Text = "自定义角度";
            // 
            // TextBox_Angle
            // 
            this.TextBox_Angle.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TextBox_Angle.Location = new System.Drawing.Point(448, 112);
            this.TextBox_Angle.Name = "TextBox_Angle";
            this.TextBox_Angle.Size = new System.Drawing.Size(100, 33);
            this.TextBox_Angle.TabIndex = 3;
            this.TextBox_Angle.Text = "36";
            this.TextBox_Angle.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // CopyArrayParameterInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(567, 215);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_MakeSure);
            this.Controls.Add(this.TextBox_Angle);
            this.Controls.Add(this.textBox_UserDistance);
            this.Controls.Add(this.textBox_CopyCount);
            this.Controls.Add(this.comboBox_CopyDistance);
            this.Controls.Add(this.label_CopyCount);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_CopyDir);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(583, 254);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(583, 254);
            this.Name = "CopyArrayParameterInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "阵列参数设置";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label_CopyDir;
        public System.Windows.Forms.Label label_CopyCount;
        public System.Windows.Forms.ComboBox comboBox_CopyDistance;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_MakeSure;
        private System.Windows.Forms.Button button_Cancel;
        public System.Windows.Forms.TextBox textBox_CopyCount;
        public System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TextBox_Angle;
        public System.Windows.Forms.TextBox textBox_UserDistance;
    }
}
