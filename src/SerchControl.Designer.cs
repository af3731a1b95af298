namespace MusicDownloader
{
    partial class SerchControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtKeyword = new System.Windows.Forms.TextBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.txtList = new System.Windows.Forms.ListBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnRight = new System.Windows.Forms.Button();
            this.btnLeft = new System.Windows.Forms.Button();
            this.lbNum = new System.Windows.Forms.Label();
            this.lblserchOption = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // txtKeyword
            // 
            this.txtKeyword.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.txtKeyword.Location = new System.Drawing.Point(1, 1);
            this.txtKeyword.Name = "txtKeyword";
            this.txtKeyword.ReadOnly = true;
            this.txtKeyword.Size = new System.Drawing.Size(166, 21);
            this.txtKeyword.TabIndex = 0;
            // 
            // btnRemove
            // 
            this.btnRemove.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRemove.Location = new System.Drawing.Point(327, 0);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(67, 23);
            this.btnRemove.TabIndex = 1;
            this.btnRemove.Text = "Remove";
            this.toolTip1.SetToolTip(this.btnRemove, "Delete this tap");
            this.btnRemove.UseVisualStyleBackColor = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // txtList
            // 
            this.txtList.FormattingEnabled = true;
            this.txtList.HorizontalScrollbar = true;
            this.txtList.ItemHeight = 12;
            this.txtList.Location = new System.Drawing.Point(2, 26);
            this.txtList.Name = "txtList";
            this.txtList.ScrollAlwaysVisible = true;
            this.txtList.Size = new System.Drawing.Size(392, 148);
            this.txtList.TabIndex = 12;
            // 
            // timer1
            // 
            this.timer1.Interval = 300;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btnRight
            // 
            this.btnRight.BackColor = System.Drawing.Color.Transparent;
            this.btnRight.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRight.Location = new System.Drawing.Point(310, 0);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(15, 23);
            this.btnRight.TabIndex = 13;
            this.btnRight.Text = ">";
            this.toolTip1.SetToolTip(this.btnRight, "Next page");
            this.btnRight.UseVisualStyleBackColor = false;
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.BackColor = System.Drawing.Color.Transparent;
            this.btnLeft.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnLeft.Location = new System.Drawing.Point(281, 0);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(15, 23);
            this.btnLeft.TabIndex = 13;
            this.btnLeft.Text = "<";
            this.toolTip1.SetToolTip(this.btnLeft, "Previous page");
            this.btnLeft.UseVisualStyleBackColor = false;
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
            // 
            // lbNum
            // 
            this.lbNum.AutoSize = true;
            this.lbNum.Location = new System.Drawing.Point(298, 6);
            this.lbNum.Name = "lbNum";
            this.lbNum.Size = new System.Drawing.Size(11, 12);
            this.lbNum.TabIndex = 14;
            this.lbNum.Text = "1";
            // 
            // lblserchOption
            // 
            this.lblserchOption.BackColor = System.Drawing.SystemColors.MenuBar;
            this.lblserchOption.Location = new System.Drawing.Point(173, 1);
            this.lblserchOption.Name = "lblserchOption";
            this.lblserchOption.ReadOnly = true;
            this.lblserchOption.Size = new System.Drawing.Size(102, 21);
            this.lblserchOption.TabIndex = 0;
            this.lblserchOption.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.lblserchOption, "Serch Site");
            // 
            // SerchControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbNum);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.btnRight);
            this.Controls.Add(this.txtList);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.lblserchOption);
            this.Controls.Add(this.txtKeyword);
            this.Name = "SerchControl";
            this.Size = new System.Drawing.Size(398, 178);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtKeyword;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ListBox txtList;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.Button btnLeft;
        private System.Windows.Forms.Label lbNum;
        private System.Windows.Forms.TextBox lblserchOption;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
