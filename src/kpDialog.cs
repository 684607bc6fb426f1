/*
 * Lets the user pick a KeyPilot USB device from a combo box and connect to it or disconnect from
 * it. Showing the form raises VisibleChanged, which rescans the devices, refills the list and
 * keeps or drops the current connection to match. The connect and disconnect handlers switch which
 * of the two buttons is enabled. DeviceID is the shared state, and -1 means no device is
 * connected. Closing only hides the form, so a connection outlives the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using KeyPilotCom;

namespace keypilot
{
    public class kpDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnConnect;
        /// <summary>
        /// Items are KP_USB_DEV values, shown through their ToString because no DisplayMember is
        /// set.
        /// </summary>
        private System.Windows.Forms.ComboBox cbKpList;
        private System.Windows.Forms.Label lbCbKpList;
        private System.Windows.Forms.Label numKP;
        private System.Windows.Forms.Label lbNumKP;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label connectedKP;
        private System.Windows.Forms.Label lbConnectedKP;

        /// <summary>
        /// -1 means no KeyPilot is connected.
        /// </summary>
        public int DeviceID {
            get { return _deviceID; }
            // The setter is protected, so callers can read the connected device but only this form
            // or a subclass can change it.
            protected set { _deviceID = value; }
        }

        private int _deviceID = -1;

        public kpDialog()
        {
            InitializeComponent();
            DeviceID = -1;
        }
		
        // scan attached KeyPilots
        // fills control cbKpList with entries
        private int ScanKeyPilots()
        {
            cbKpList.Items.Clear();

            // The scan runs first, then the count is read, then the list, all from that one scan.
            KeyPilot.kpUSBScanDevices();
            int n = KeyPilot.kpUSBGetNumberOfDevices();
            numKP.Text = n.ToString();

            // With no KeyPilots, or if the list cannot be read, any open connection is dropped
            // because its KeyPilot cannot be listed.
            if (n <= 0) {
                if (DeviceID >= 0) {
                    btnDisconnect_Click(this, null);
                }
                return -1;
            }

            // The array is sized to the reported count n, and n is also passed as the list
            // capacity.
            KP_USB_DEV[] kplist = new KP_USB_DEV[n];
            KP_RETURN res = KeyPilot.kpUSBGetDeviceList(kplist, n);
            if (res != KP_RETURN.KP_ERROR_OK) {
                if (DeviceID >= 0) {
                    btnDisconnect_Click(this, null);
                }
                return -1;
            }

            // This stays -1 unless the connected device is found. For example, with DeviceID 3 and
            // scanned ids 1 and 3, it becomes 1.
            int selectIndex = -1;
            for (int i=0; i < n; i++) {
                int item = cbKpList.Items.Add(kplist[i]);
                // Reselects the KeyPilot that is still connected, so a rescan keeps the current
                // connection shown.
                if (DeviceID >= 0 && kplist[i].deviceID == DeviceID) {
                    selectIndex = item;
                }
            }

            if (selectIndex >= 0) {
                try {
                    cbKpList.SelectedIndex = selectIndex;
                }
                catch (ArgumentOutOfRangeException) { }
            }
            else {
                // The connected KeyPilot is missing from the new list, so it is disconnected before
                // the first entry is preselected.
                if (DeviceID >= 0) {
                    btnDisconnect_Click(this, null);
                }

                // Index 0 exists here because n is at least 1.
                cbKpList.SelectedIndex = 0;
            }
            return n;
        }

        private void EvVisibilityChanged(object sender_, EventArgs evArgs_)
        {
            // VisibleChanged fires on both show and hide, so the rescan runs only when the form
            // becomes visible.
            if (Visible) {
                ScanKeyPilots();
            }
        }

        private void btnConnect_Click(object sender_, EventArgs evArgs_)
        {
            if (cbKpList.SelectedIndex < 0) {
                return;
            }

            // The cast holds because ScanKeyPilots adds only KP_USB_DEV items.
            KP_USB_DEV dev = (KP_USB_DEV)cbKpList.SelectedItem;
            // DeviceID is set before the connect attempt and goes back to -1 if the attempt fails.
            DeviceID = dev.deviceID;
            if (DeviceID < 0) {
                return;
            }
			
            // The label is cleared first, so a failed connect leaves "-" shown.
            connectedKP.Text = "-";
            KP_RETURN res = KeyPilot.kpUSBConnectToDevice(DeviceID);
            if (res == KP_RETURN.KP_ERROR_OK) {
                KP_USB_DEV kpdev = new KP_USB_DEV();
                KeyPilot.kpUSBGetDevice(DeviceID, ref kpdev);
                connectedKP.Text = kpdev.ToString();
                btnConnect.Enabled = false;
                btnDisconnect.Enabled = true;
            }
            else {
                DeviceID = -1;
            }
        }

        private void btnClose_Click(object sender_, EventArgs evArgs_)
        {
            // Hiding keeps the form and its connection alive, and the next show triggers a rescan.
            Hide();
        }

        private void btnDisconnect_Click(object sender_, EventArgs evArgs_)
        {
            // ScanKeyPilots also calls this with no event args. With no connection, only the label
            // is reset.
            if (DeviceID >= 0) {
                KeyPilot.kpUSBDisconnectFromDevice(DeviceID);
                DeviceID = -1;
                btnConnect.Enabled = true;
                btnDisconnect.Enabled = false;
            }
            connectedKP.Text = "-";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // components is only set when the designer adds container-owned components, so it
                // may be null.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbNumKP = new System.Windows.Forms.Label();
            this.numKP = new System.Windows.Forms.Label();
            this.lbCbKpList = new System.Windows.Forms.Label();
            this.cbKpList = new System.Windows.Forms.ComboBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lbConnectedKP = new System.Windows.Forms.Label();
            this.connectedKP = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbNumKP
            // 
            this.lbNumKP.AutoSize = true;
            this.lbNumKP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbNumKP.Location = new System.Drawing.Point(3, 3);
            this.lbNumKP.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lbNumKP.Name = "lbNumKP";
            this.lbNumKP.Size = new System.Drawing.Size(112, 23);
            this.lbNumKP.TabIndex = 0;
            this.lbNumKP.Text = "Anzahl KeyPilots:";
            this.lbNumKP.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numKP
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.numKP, 2);
            this.numKP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numKP.Location = new System.Drawing.Point(121, 3);
            this.numKP.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.numKP.Name = "numKP";
            this.numKP.Size = new System.Drawing.Size(303, 23);
            this.numKP.TabIndex = 1;
            this.numKP.Text = "0";
            // 
            // lbCbKpList
            // 
            this.lbCbKpList.AutoSize = true;
            this.lbCbKpList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCbKpList.Location = new System.Drawing.Point(3, 52);
            this.lbCbKpList.Name = "lbCbKpList";
            this.lbCbKpList.Size = new System.Drawing.Size(112, 26);
            this.lbCbKpList.TabIndex = 2;
            this.lbCbKpList.Text = "KeyPilots";
            this.lbCbKpList.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbKpList
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.cbKpList, 2);
            this.cbKpList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbKpList.DropDownWidth = 250;
            this.cbKpList.FormattingEnabled = true;
            this.cbKpList.Location = new System.Drawing.Point(121, 55);
            this.cbKpList.Name = "cbKpList";
            this.cbKpList.Size = new System.Drawing.Size(303, 21);
            this.cbKpList.TabIndex = 2;
            // 
            // btnConnect
            // 
            this.btnConnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnConnect.Location = new System.Drawing.Point(124, 84);
            this.btnConnect.Margin = new System.Windows.Forms.Padding(6);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(142, 44);
            this.btnConnect.TabIndex = 3;
            this.btnConnect.Text = "&Verbinden";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnClose.Location = new System.Drawing.Point(0, 134);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(427, 32);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "S&chließen";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDisconnect.Enabled = false;
            this.btnDisconnect.Location = new System.Drawing.Point(278, 84);
            this.btnDisconnect.Margin = new System.Windows.Forms.Padding(6);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(143, 44);
            this.btnDisconnect.TabIndex = 4;
            this.btnDisconnect.Text = "Verbindung &lösen";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.lbConnectedKP, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.connectedKP, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbNumKP, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnDisconnect, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.numKP, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbCbKpList, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnConnect, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.cbKpList, 1, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(427, 134);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // lbConnectedKP
            // 
            this.lbConnectedKP.AutoSize = true;
            this.lbConnectedKP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbConnectedKP.Location = new System.Drawing.Point(3, 26);
            this.lbConnectedKP.Name = "lbConnectedKP";
            this.lbConnectedKP.Size = new System.Drawing.Size(112, 26);
            this.lbConnectedKP.TabIndex = 8;
            this.lbConnectedKP.Text = "Verbundener KeyPilot:";
            this.lbConnectedKP.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // connectedKP
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.connectedKP, 2);
            this.connectedKP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.connectedKP.Location = new System.Drawing.Point(121, 26);
            this.connectedKP.Name = "connectedKP";
            this.connectedKP.Size = new System.Drawing.Size(303, 26);
            this.connectedKP.TabIndex = 7;
            this.connectedKP.Text = "-";
            // 
            // kpDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(427, 166);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btnClose);
            this.Name = "kpDialog";
            this.Text = "KeyPilot Connect";
            this.VisibleChanged += new System.EventHandler(this.EvVisibilityChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
