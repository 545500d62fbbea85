namespace PridaLor
{
    partial class MoveParameterInput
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
            this.Lable_MoveDir = new System.Windows.Forms.Label();
            this.label_Angle = new System.Windows.Forms.Label();
            this.textBox_NeedToMove = new System.Windows.Forms.TextBox();
            this.textBox_Angle = new System.Windows.Forms.TextBox();
            this.button_MakeSure = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Lable_MoveDir
            // 
            this.Lable_MoveDir.AutoSize = true;
            this.Lable_MoveDir.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Lable_MoveDir.ForeColor = System.Drawing.Color.Red;
            this.Lable_MoveDir.Location = new System.Drawing.Point(30, 37);
            this.Lable_MoveDir.Name = "Lable_MoveDir";
            this.Lable_MoveDir.Size = new System.Drawing.Size(88, 26);
            this.Lable_MoveDir.TabIndex = 0;
            this.Lable_MoveDir.Text = "移动距离";
            // 
            // label_Angle
            // 
            this.label_Angle.AutoSize = true;
            this.label_Angle.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_Angle.ForeColor = System.Drawing.Color.Red;
            this.label_Angle.Location = new System.Drawing.Point(30, 112);
            this.label_Angle.Name = "label_Angle";
            this.label_Angle.Size = new System.Drawing.Size(88, 26);
            this.label_Angle.TabIndex = 0;
            this.label_Angle.Text = "组件倾角";
            // 
            // textBox_NeedToMove
            // 
            this.textBox_NeedToMove.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBox_NeedToMove.Location = new System.Drawing.Point(195, 37);
            this.textBox_NeedToMove.Name = "textBox_NeedToMove";
            this.textBox_NeedToMove.Size = new System.Drawing.Size(100, 33);
            this.textBox_NeedToMove.TabIndex = 1;
            this.textBox_NeedToMove.Text = "4540";
            // 
            // textBox_Angle
            // 
            this.textBox_Angle.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBox_Angle.Location = new System.Drawing.Point(195, 112);
            this.textBox_Angle.Name = "textBox_Angle";
            this.textBox_Angle.Size = new System.Drawing.Size(100, 33);
            this.textBox_Angle.TabIndex = 2;
            this.textBox_Angle.Text = "36";
            // 
            // button_MakeSure
            // 
            this.button_MakeSure.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button_MakeSure.Location = new System.Drawing.Point(130, 165);
            this.button_MakeSure.Name = "button_MakeSure";
            this.button_MakeSure.Size = new System.Drawing.Size(75, 38);
            this.button_MakeSure.TabIndex = 3;
            this.button_MakeSure.Text = "确定";
            this.button_MakeSure.UseVisualStyleBackColor = true;
            this.button_MakeSure.Click += new System.EventHandler(this.button_MakeSure_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button_Cancel.Location = new System.Drawing.Point(220, 165);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 38);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "取消";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // MoveParameterInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 215);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_MakeSure);
            this.Controls.Add(this.textBox_Angle);
            this.Controls.Add(this.textBox_NeedToMove);
            this.Controls.Add(this.label_Angle);
            this.Controls.Add(this.Lable_MoveDir);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoveParameterInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "移动参数设置";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label Lable_MoveDir;
        public System.Windows.Forms.Label label_Angle;
        public System.Windows.Forms.TextBox textBox_NeedToMove;
        public System.Windows.Forms.TextBox textBox_Angle;
        private System.Windows.Forms.Button button_MakeSure;
        private System.Windows.Forms.Button button_Cancel;
    }
}
