namespace mivaNix
{
    partial class PortPassForm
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
            this.m_gb_PortPass = new System.Windows.Forms.GroupBox();
            this.m_cb_LPTPortList = new System.Windows.Forms.ComboBox();
            this.m_cb_PortPassType = new System.Windows.Forms.ComboBox();
            this.m_lb_PortPassType = new System.Windows.Forms.Label();
            this.m_lb_LPTName = new System.Windows.Forms.Label();
            this.m_cb_Baud = new System.Windows.Forms.ComboBox();
            this.m_lb_Baud = new System.Windows.Forms.Label();
            this.m_lb_ComPortList = new System.Windows.Forms.Label();
            this.m_cb_ComPort = new System.Windows.Forms.ComboBox();
            this.m_bt_Save = new System.Windows.Forms.Button();
            this.m_bt_Cancel = new System.Windows.Forms.Button();
            this.m_gb_PortPass.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_gb_PortPass
            // 
            this.m_gb_PortPass.Controls.Add(this.m_cb_LPTPortList);
            this.m_gb_PortPass.Controls.Add(this.m_cb_PortPassType);
            this.m_gb_PortPass.Controls.Add(this.m_lb_PortPassType);
            this.m_gb_PortPass.Controls.Add(this.m_lb_LPTName);
            this.m_gb_PortPass.Controls.Add(this.m_cb_Baud);
            this.m_gb_PortPass.Controls.Add(this.m_lb_Baud);
            this.m_gb_PortPass.Controls.Add(this.m_lb_ComPortList);
            this.m_gb_PortPass.Controls.Add(this.m_cb_ComPort);
            this.m_gb_PortPass.Location = new System.Drawing.Point(0, 12);
            this.m_gb_PortPass.Name = "m_gb_PortPass";
            this.m_gb_PortPass.Size = new System.Drawing.Size(401, 150);
            this.m_gb_PortPass.TabIndex = 3;
            this.m_gb_PortPass.TabStop = false;
            // 
            // m_cb_LPTPortList
            // 
            this.m_cb_LPTPortList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cb_LPTPortList.FormattingEnabled = true;
            this.m_cb_LPTPortList.Location = new System.Drawing.Point(186, 148);
            this.m_cb_LPTPortList.Name = "m_cb_LPTPortList";
            this.m_cb_LPTPortList.Size = new System.Drawing.Size(177, 20);
            this.m_cb_LPTPortList.TabIndex = 7;
            // 
            // m_cb_PortPassType
            // 
            this.m_cb_PortPassType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cb_PortPassType.FormattingEnabled = true;
            this.m_cb_PortPassType.Items.AddRange(new object[] {
            "사용 안함",
            "USB to Serial",
            "PARALLEL"});
            this.m_cb_PortPassType.Location = new System.Drawing.Point(186, 29);
            this.m_cb_PortPassType.Name = "m_cb_PortPassType";
            this.m_cb_PortPassType.Size = new System.Drawing.Size(177, 20);
            this.m_cb_PortPassType.TabIndex = 1;
            this.m_cb_PortPassType.SelectedIndexChanged += new System.EventHandler(this.Combo_PortPassType_SelectedIndexChanged);
            // 
            // m_lb_PortPassType
            // 
            this.m_lb_PortPassType.AutoSize = true;
            this.m_lb_PortPassType.Location = new System.Drawing.Point(19, 32);
            this.m_lb_PortPassType.Name = "m_lb_PortPassType";
            this.m_lb_PortPassType.Size = new System.Drawing.Size(67, 12);
            this.m_lb_PortPassType.TabIndex = 6;
            this.m_lb_PortPassType.Text = "- 연결 방식";
            // 
            // m_lb_LPTName
            // 
            this.m_lb_LPTName.AutoSize = true;
            this.m_lb_LPTName.Location = new System.Drawing.Point(20, 151);
            this.m_lb_LPTName.Name = "m_lb_LPTName";
            this.m_lb_LPTName.Size = new System.Drawing.Size(94, 12);
            this.m_lb_LPTName.TabIndex = 5;
            this.m_lb_LPTName.Text = "- LPT 포트 이름";
            // 
            // m_cb_Baud
            // 
            this.m_cb_Baud.FormattingEnabled = true;
            this.m_cb_Baud.Items.AddRange(new object[] {
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.m_cb_Baud.Location = new System.Drawing.Point(186, 110);
            this.m_cb_Baud.Name = "m_cb_Baud";
            this.m_cb_Baud.Size = new System.Drawing.Size(177, 20);
            this.m_cb_Baud.TabIndex = 3;
            // 
            // m_lb_Baud
            // 
            this.m_lb_Baud.AutoSize = true;
            this.m_lb_Baud.Location = new System.Drawing.Point(20, 114);
            this.m_lb_Baud.Name = "m_lb_Baud";
            this.m_lb_Baud.Size = new System.Drawing.Size(67, 12);
            this.m_lb_Baud.TabIndex = 3;
            this.m_lb_Baud.Text = "- 전송 속도";
            // 
            // m_lb_ComPortList
            // 
            this.m_lb_ComPortList.AutoSize = true;
            this.m_lb_ComPortList.Location = new System.Drawing.Point(20, 72);
            this.m_lb_ComPortList.Name = "m_lb_ComPortList";
            this.m_lb_ComPortList.Size = new System.Drawing.Size(67, 12);
            this.m_lb_ComPortList.TabIndex = 2;
            this.m_lb_ComPortList.Text = "- 포트 목록";
            // 
            // m_cb_ComPort
            // 
            this.m_cb_ComPort.FormattingEnabled = true;
            this.m_cb_ComPort.Location = new System.Drawing.Point(186, 70);
            this.m_cb_ComPort.Name = "m_cb_ComPort";
            this.m_cb_ComPort.Size = new System.Drawing.Size(177, 20);
            this.m_cb_ComPort.TabIndex = 2;
            // 
            // m_bt_Save
            // 
            this.m_bt_Save.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.m_bt_Save.Location = new System.Drawing.Point(122, 229);
            this.m_bt_Save.Name = "m_bt_Save";
            this.m_bt_Save.Size = new System.Drawing.Size(75, 23);
            this.m_bt_Save.TabIndex = 5;
            this.m_bt_Save.Text = "Save";
            this.m_bt_Save.UseVisualStyleBackColor = false;
            this.m_bt_Save.Click += new System.EventHandler(this.m_bt_Save_Click);
            // 
            // m_bt_Cancel
            // 
            this.m_bt_Cancel.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.m_bt_Cancel.Location = new System.Drawing.Point(251, 229);
            this.m_bt_Cancel.Name = "m_bt_Cancel";
            this.m_bt_Cancel.Size = new System.Drawing.Size(75, 23);
            this.m_bt_Cancel.TabIndex = 6;
            this.m_bt_Cancel.Text = "Cancel";
            this.m_bt_Cancel.UseVisualStyleBackColor = false;
            this.m_bt_Cancel.Click += new System.EventHandler(this.m_bt_Cancel_Click);
            // 
            // PortPassForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(455, 267);
            this.Controls.Add(this.m_bt_Cancel);
            this.Controls.Add(this.m_bt_Save);
            this.Controls.Add(this.m_gb_PortPass);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PortPassForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "PortPassForm";
            this.Load += new System.EventHandler(this.PortPassForm_Load);
            this.m_gb_PortPass.ResumeLayout(false);
            this.m_gb_PortPass.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox m_gb_PortPass;
        private System.Windows.Forms.Label m_lb_Baud;
        private System.Windows.Forms.Label m_lb_ComPortList;
        private System.Windows.Forms.ComboBox m_cb_ComPort;
        private System.Windows.Forms.ComboBox m_cb_Baud;
        private System.Windows.Forms.Button m_bt_Save;
        private System.Windows.Forms.Button m_bt_Cancel;
        private System.Windows.Forms.Label m_lb_LPTName;
        private System.Windows.Forms.ComboBox m_cb_PortPassType;
        private System.Windows.Forms.Label m_lb_PortPassType;
        private System.Windows.Forms.ComboBox m_cb_LPTPortList;
    }
}
