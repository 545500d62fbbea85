namespace PridaLor
{
    partial class SydeTiaBanSettingWindow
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
            this.label_AreaSquare = new System.Windows.Forms.Label();
            this.label_PvStyle = new System.Windows.Forms.Label();
            this.comboBox_PvStyle = new System.Windows.Forms.ComboBox();
            this.label_RowCount = new System.Windows.Forms.Label();
            this.TextBox_RowCount = new System.Windows.Forms.TextBox();
            this.label_SydeTiaBanCount = new System.Windows.Forms.Label();
            this.TextBox_SydeTiaBanCount = new System.Windows.Forms.TextBox();
            this.label_Angle = new System.Windows.Forms.Label();
            this.TextBox_Angle = new System.Windows.Forms.TextBox();
            this.label_PvDistance = new System.Windows.Forms.Label();
            this.TextBox_PvDistance = new System.Windows.Forms.TextBox();
            this.label_PvDistance_Ver = new System.Windows.Forms.Label();
            this.TextBox_PvDistance_Ver = new System.Windows.Forms.TextBox();
            this.label_HorDistance = new System.Windows.Forms.Label();
            this.TextBox_HorDistance = new System.Windows.Forms.TextBox();
            this.label_ShadowOffest = new System.Windows.Forms.Label();
            this.TextBox_ShadowOffest = new System.Windows.Forms.TextBox();
            this.button_MakeSure = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_AreaSquare
            // 
            this.label_AreaSquare.AutoSize = true;
            this.label_AreaSquare.Location = new System.Drawing.Point(30, 15);
            this.label_AreaSquare.Name = "label_AreaSquare";
            this.label_AreaSquare.Size = new System.Drawing.Size(80, 12);
            this.label_AreaSquare.TabIndex = 0;
            this.label_AreaSquare.Text = "区域面积：";
            // 
            // label_PvStyle
            // 
            this.label_PvStyle.AutoSize = true;
            this.label_PvStyle.Location = new System.Drawing.Point(30, 49);
            this.label_PvStyle.Name = "label_PvStyle";
            this.label_PvStyle.Size = new System.Drawing.Size(100, 12);
            this.label_PvStyle.TabIndex = 0;
            this.label_PvStyle.Text = "组件规格(宽_高mm)";
            // 
            // comboBox_PvStyle
            // 
            this.comboBox_PvStyle.Items.AddRange(new object[] {
            "992_1956",
            "1002_2008",
            "1134_2278"});
            this.comboBox_PvStyle.Location = new System.Drawing.Point(160, 45);
            this.comboBox_PvStyle.Name = "comboBox_PvStyle";
            this.comboBox_PvStyle.Size = new System.Drawing.Size(120, 21);
            this.comboBox_PvStyle.TabIndex = 1;
            this.comboBox_PvStyle.Text = "992_1956";
            // 
            // label_RowCount
            // 
            this.label_RowCount.AutoSize = true;
            this.label_RowCount.Location = new System.Drawing.Point(30, 81);
            this.label_RowCount.Name = "label_RowCount";
            this.label_RowCount.Size = new System.Drawing.Size(100, 12);
            this.label_RowCount.TabIndex = 0;
            this.label_RowCount.Text = "组件行数";
            // 
            // TextBox_RowCount
            // 
            this.TextBox_RowCount.MaxLength = 1;
            this.TextBox_RowCount.Location = new System.Drawing.Point(160, 77);
            this.TextBox_RowCount.Name = "TextBox_RowCount";
            this.TextBox_RowCount.Size = new System.Drawing.Size(120, 21);
            this.TextBox_RowCount.TabIndex = 2;
            this.TextBox_RowCount.Text = "2";
            // 
            // label_SydeTiaBanCount
            // 
            this.label_SydeTiaBanCount.AutoSize = true;
            this.label_SydeTiaBanCount.Location = new System.Drawing.Point(30, 113);
            this.label_SydeTiaBanCount.Name = "label_SydeTiaBanCount";
            this.label_SydeTiaBanCount.Size = new System.Drawing.Size(100, 12);
            this.label_SydeTiaBanCount.TabIndex = 0;
            this.label_SydeTiaBanCount.Text = "每行块数";
            // 
            // TextBox_SydeTiaBanCount
            // 
            this.TextBox_SydeTiaBanCount.Location = new System.Drawing.Point(160, 109);
            this.TextBox_SydeTiaBanCount.Name = "TextBox_SydeTiaBanCount";
            this.TextBox_SydeTiaBanCount.Size = new System.Drawing.Size(120, 21);
            this.TextBox_SydeTiaBanCount.TabIndex = 3;
            this.TextBox_SydeTiaBanCount.Text = "10";
            // 
            // label_Angle
            // 
            this.label_Angle.AutoSize = true;
            this.label_Angle.Location = new System.Drawing.Point(30, 145);
            this.label_Angle.Name = "label_Angle";
            this.label_Angle.Size = new System.Drawing.Size(100, 12);
            this.label_Angle.TabIndex = 0;
            this.label_Angle.Text = "组件倾角";
            // 
            // TextBox_Angle
            // 
            this.TextBox_Angle.Location = new System.Drawing.Point(160, 141);
            this.TextBox_Angle.Name = "TextBox_Angle";
            this.TextBox_Angle.Size = new System.Drawing.Size(120, 21);
            this.TextBox_Angle.TabIndex = 4;
            this.TextBox_Angle.Text = "36";
            // 
            // label_PvDistance
            // 
            this.label_PvDistance.AutoSize = true;
            this.label_PvDistance.Location = new System.Drawing.Point(30, 177);
            this.label_PvDistance.Name = "label_PvDistance";
            this.label_PvDistance.Size = new System.Drawing.Size(100, 12);
            this.label_PvDistance.TabIndex = 0;
            this.label_PvDistance.Text = "横向间距(mm)";
            // 
            // TextBox_PvDistance
            // 
            this.TextBox_PvDistance.Location = new System.Drawing.Point(160, 173);
            this.TextBox_PvDistance.Name = "TextBox_PvDistance";
            this.TextBox_PvDistance.Size = new System.Drawing.Size(120, 21);
            this.TextBox_PvDistance.TabIndex = 5;
            this.TextBox_PvDistance.Text = "500";
            // 
            // label_PvDistance_Ver
            // 
            this.label_PvDistance_Ver.AutoSize = true;
            this.label_PvDistance_Ver.Location = new System.Drawing.Point(30, 209);
            this.label_PvDistance_Ver.Name = "label_PvDistance_Ver";
            this.label_PvDistance_Ver.Size = new System.Drawing.Size(100, 12);
            this.label_PvDistance_Ver.TabIndex = 0;
            this.label_PvDistance_Ver.Text = "纵向间距(mm)";
            // 
            // TextBox_PvDistance_Ver
            // 
            this.TextBox_PvDistance_Ver.Location = new System.Drawing.Point(160, 205);
            this.TextBox_PvDistance_Ver.Name = "TextBox_PvDistance_Ver";
            this.TextBox_PvDistance_Ver.Size = new System.Drawing.Size(120, 21);
            this.TextBox_PvDistance_Ver.TabIndex = 6;
            this.TextBox_PvDistance_Ver.Text = "4540";
            // 
            // label_HorDistance
            // 
            this.label_HorDistance.AutoSize = true;
            this.label_HorDistance.Location = new System.Drawing.Point(30, 241);
            this.label_HorDistance.Name = "label_HorDistance";
            this.label_HorDistance.Size = new System.Drawing.Size(100, 12);
            this.label_HorDistance.TabIndex = 0;
            this.label_HorDistance.Text = "坡地距离(mm)";
            // 
            // TextBox_HorDistance
            // 
            this.TextBox_HorDistance.Location = new System.Drawing.Point(160, 237);
            this.TextBox_HorDistance.Name = "TextBox_HorDistance";
            this.TextBox_HorDistance.Size = new System.Drawing.Size(120, 21);
            this.TextBox_HorDistance.TabIndex = 7;
            this.TextBox_HorDistance.Text = "0";
            // 
            // label_ShadowOffest
            // 
            this.label_ShadowOffest.AutoSize = true;
            this.label_ShadowOffest.Location = new System.Drawing.Point(30, 273);
            this.label_ShadowOffest.Name = "label_ShadowOffest";
            this.label_ShadowOffest.Size = new System.Drawing.Size(100, 12);
            this.label_ShadowOffest.TabIndex = 0;
            this.label_ShadowOffest.Text = "阴影偏移(mm)";
            // 
            // TextBox_ShadowOffest
            // 
            this.TextBox_ShadowOffest.Location = new System.Drawing.Point(160, 269);
            this.TextBox_ShadowOffest.Name = "TextBox_ShadowOffest";
            this.TextBox_ShadowOffest.Size = new System.Drawing.Size(120, 21);
            this.TextBox_ShadowOffest.TabIndex = 8;
            this.TextBox_ShadowOffest.Text = "0";
            // 
            // button_MakeSure
            // 
            this.button_MakeSure.Location = new System.Drawing.Point(205, 309);
            this.button_MakeSure.Name = "button_MakeSure";
            this.button_MakeSure.Size = new System.Drawing.Size(75, 30);
            this.button_MakeSure.TabIndex = 9;
            this.button_MakeSure.Text = "确定";
            this.button_MakeSure.UseVisualStyleBackColor = true;
            this.button_MakeSure.Click += new System.EventHandler(this.button_MakeSure_Click);
            // 
            // SydeTiaBanSettingWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 354);
            this.Controls.Add(this.button_MakeSure);
            this.Controls.Add(this.TextBox_ShadowOffest);
            this.Controls.Add(this.label_ShadowOffest);
            this.Controls.Add(this.TextBox_HorDistance);
            this.Controls.Add(this.label_HorDistance);
            this.Controls.Add(this.TextBox_PvDistance_Ver);
            this.Controls.Add(this.label_PvDistance_Ver);
            this.Controls.Add(this.TextBox_PvDistance);
            this.Controls.Add(this.label_PvDistance);
            this.Controls.Add(this.TextBox_Angle);
            this.Controls.Add(this.label_Angle);
            this.Controls.Add(this.TextBox_SydeTiaBanCount);
            this.Controls.Add(this.label_SydeTiaBanCount);
            this.Controls.Add(this.TextBox_RowCount);
            this.Controls.Add(this.label_RowCount);
            this.Controls.Add(this.comboBox_PvStyle);
            this.Controls.Add(this.label_PvStyle);
            this.Controls.Add(this.label_AreaSquare);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SydeTiaBanSettingWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "固定式组件参数设置";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label_AreaSquare;
        public System.Windows.Forms.Label label_PvStyle;
        public System.Windows.Forms.ComboBox comboBox_PvStyle;
        public System.Windows.Forms.Label label_RowCount;
        public System.Windows.Forms.TextBox TextBox_RowCount;
        public System.Windows.Forms.Label label_SydeTiaBanCount;
        public System.Windows.Forms.TextBox TextBox_SydeTiaBanCount;
        public System.Windows.Forms.Label label_Angle;
        public System.Windows.Forms.TextBox TextBox_Angle;
        public System.Windows.Forms.Label label_PvDistance;
        public System.Windows.Forms.TextBox TextBox_PvDistance;
        public System.Windows.Forms.Label label_PvDistance_Ver;
        public System.Windows.Forms.TextBox TextBox_PvDistance_Ver;
        public System.Windows.Forms.Label label_HorDistance;
        public System.Windows.Forms.TextBox TextBox_HorDistance;
        public System.Windows.Forms.Label label_ShadowOffest;
        public System.Windows.Forms.TextBox TextBox_ShadowOffest;
        private System.Windows.Forms.Button button_MakeSure;
    }
}
