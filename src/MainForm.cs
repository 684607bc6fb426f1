/*
 * A Windows Forms window that reports on a USB key reader through the KeyPilotCom library. The
 * constructor shows the library version and path once. After a device is picked in a modal dialog,
 * the form lists the reader's details and can read the key ID or dump every key page as hex. The
 * event-mode button hands a callback to the KPCallBack singleton; callbacks are moved onto the UI
 * thread before any control is touched. The selected device ID, held by m_kpDlg, is the shared
 * state; a negative value means no device, and every handler checks it before calling into the
 * library.
 */
namespace keypilot
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Threading;

    using KeyPilotCom;

    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Created in the constructor and reused for every selection; its DeviceID is the only
        /// record of which reader the form talks to.
        /// </summary>
        kpDialog m_kpDlg = null;

        /// <summary>
        /// Same signature as kpEventGUIUpdate, so Control.Invoke can run that method on the UI
        /// thread with the callback's three arguments boxed into an object array.
        /// </summary>
        public delegate void KpEventGUIDelegate(int deviceID_, KP_KEYDATA kpData_, bool disconnected_);


        public MainForm()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            m_kpDlg = new kpDialog();

            String version;
            // Queried only once, at construction; a return code other than KP_ERROR_OK shows "-"
            // instead of a version.
            if (KeyPilot.kpUSBGetLibraryVersion(out version) == KP_RETURN.KP_ERROR_OK)
                dllVersion.Text = version;
            else
                dllVersion.Text = "-";

            String path;
            if (KeyPilot.kpUSBGetLibraryPath(out path) == KP_RETURN.KP_ERROR_OK)
                dllPath.Text = path;
            else
                dllPath.Text = "-";
        }

        void ExitToolStripMenuItemClick(object sender_, EventArgs evArgs_)
        {
            Application.Exit();
        }
        
        void KeyPilotToolStripMenuItemClick(object sender_, EventArgs evArgs_)
        {
            // ShowDialog blocks until the dialog closes. The DeviceID it leaves behind then
            // decides whether the device buttons are enabled and the details filled in, or
            // cleared.
            m_kpDlg.ShowDialog();
            if (m_kpDlg.DeviceID >= 0)
            {
                btnReadKey.Enabled = true;
                btnReadPages.Enabled = true;
                btnEventMode.Enabled = true;

                statusBarText.Text = "KeyPilot verbunden";

                // read key-pilot data
                KP_USB_DEV dev = new KP_USB_DEV();
                // The fields of dev fill the serial, name and description labels below.
                KeyPilot.kpUSBGetDevice(m_kpDlg.DeviceID, ref dev);

                kpSerialNo.Text = dev.serialNumber;
                
                String fw;
                KeyPilot.kpUSBGetFirmwareVersion(m_kpDlg.DeviceID, out fw);
                kpFirmware.Text = fw;

                kpName.Text = dev.prName;
                kpDescription.Text = dev.description;
            }
            else
            {
                // With no device, all device-dependent buttons are disabled and every detail label
                // is reset to "-", so details of an earlier reader are not left on screen.
                btnReadKey.Enabled = false;
                btnReadPages.Enabled = false;
                btnEventMode.Enabled = false;

                statusBarText.Text = "Kein KeyPilot verbunden";
                
                kpSerialNo.Text = "-";
                kpFirmware.Text = "-";
                kpName.Text = "-";
                kpDescription.Text = "-";
            }
        }

        void btnReadKey_Click(object sender_, EventArgs evArgs_)
        {
            // Also reached from other handlers, which pass null event args; without a device it
            // does nothing.
            if (m_kpDlg.DeviceID < 0)
                return;

            KP_KEYDATA kp_KeyData = new KP_KEYDATA();
            // Only an OK result changes the labels; on any other return code the previous key ID
            // and family code stay visible.
            KP_RETURN retVal = KeyPilot.kpUSBGetKeyID(m_kpDlg.DeviceID, ref kp_KeyData);
            if (retVal == KP_RETURN.KP_ERROR_OK)
            {
                // validData false means the read worked but no key lies on the reader.
                if (kp_KeyData.validData == true)
                {
                    keyID.Text = kp_KeyData.keyID;
                    famCode.Text = kp_KeyData.famCode;
                }
                else
                {
                    keyID.Text = "Kein Schlüssel aufgelegt";
                    famCode.Text = "-";
                }
            }
        }

        void btnReadPages_Click(object sender_, EventArgs evArgs_)
        {
            if (m_kpDlg.DeviceID < 0)
                return;

            Cursor.Current = Cursors.WaitCursor;

            // Refreshes the key ID labels first, so the page dump and the shown key belong
            // together.
            btnReadKey_Click(this, null);

            if (m_kpDlg.DeviceID < 0)
                return;

            // Zero or a negative count is treated as "no content", and no pages are read.
            int nrOfPages = KeyPilot.kpUSBGetNrOfPages(m_kpDlg.DeviceID);
            if (nrOfPages <= 0)
            {
                pagesContent.Text = "Keine Inhaltsdaten vorhanden";
            }
            else
            {
                int pageSize = KeyPilot.kpUSBGetKeyPageSize(m_kpDlg.DeviceID);
                if (pageSize <= 0)
                {
                    pagesContent.Text = "Seitengrösse kann nicht bestimmt werden";
                }
                else
                {
                    // One buffer of pageSize bytes is reused for every page and overwritten by
                    // each read.
                    Byte[] arData = new Byte[pageSize];

                    statusBarText.Text = "Lese " + nrOfPages + " Datenseiten ein...";
                    pagesContent.Text = "";

                    for (int page = 0;  page < nrOfPages; page++)
                    {
                        KP_RETURN retVal = KeyPilot.kpUSBReadPageFromKey(m_kpDlg.DeviceID, page, arData, pageSize);
                        if (page > 0)
                            pagesContent.AppendText(Environment.NewLine);
                        // "d2" pads the page number to two digits, e.g. page 3 becomes "03: ".
                        pagesContent.AppendText(page.ToString("d2") + ": ");
                        
                        // A failed read is marked instead of showing the previous page's bytes again.
                        if (retVal == KP_RETURN.KP_ERROR_OK)
                            pagesContent.AppendText(byte2hexstring(arData, 4, " ", 16, Environment.NewLine+"    "));
                        else
                            pagesContent.AppendText("Seite kann nicht gelesen werden");
                    }

                    statusBarText.Text = "Inhaltsdaten eingelesen.";
                }
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Renders each byte as two uppercase hex digits plus a trailing space. Before byte n (n
        /// &gt; 0), it adds group2Seperator_ if n is a multiple of group2Size_; otherwise it adds
        /// group1Seperator_ if n is a multiple of group1Size_. The larger group wins at shared
        /// boundaries, and a size of 0 or less turns that grouping off. Example with sizes 4 and
        /// 16: bytes 0A 1B 2C 3D 4E give "0A 1B 2C 3D  4E ". The double space comes from the
        /// trailing space plus the separator. An empty array returns "".
        /// </summary>
        String byte2hexstring(Byte[] data_, int group1Size_, String group1Seperator_, int group2Size_, String group2Seperator_)
        {
            String s = "";
            for (int n = 0; n < data_.Length; n++)
            {
                if ((group2Size_ > 0) && (n != 0) && ((n % group2Size_) == 0))
                    s += group2Seperator_;
                else if ((group1Size_ > 0) && (n != 0) && ((n % group1Size_) == 0))
                    s += group1Seperator_;
                
                s += String.Format("{0:X2} ", data_[n]);
            }
            return s;
        }

        /// <summary>
        /// Toggles event mode. The lock on this serializes the toggle with kpEventGUIUpdate, and
        /// both buttons stay disabled while the mode changes.
        /// </summary>
        void btnEventMode_Click(object sender_, EventArgs evArgs_)
        {
            lock (this)
            {
                Cursor.Current = Cursors.WaitCursor;

                KPCallBack kpCallBack = KPCallBack.getInstance();

                // The singleton's own flag, not the button text, decides whether this click starts
                // or stops event mode.
                if (kpCallBack.EventModeStarted == false)
                {
                    btnEventMode.Enabled = false;
                    btnReadKey.Enabled = false;

                    // turn on LED as visual feedback that event-mode is enabled
                    KeyPilot.kpUSBSetLED(m_kpDlg.DeviceID, KP_LED_COLORS.KP_LED_RED);

                    // The button now offers the opposite action.
                    btnEventMode.Text = "&Eventmodus aus";

                    // read key-informations first
                    btnReadKey_Click(this, null);

                    // establish the event-mode
                    kpCallBack.startEventMode(m_kpDlg.DeviceID,
                                              new KPCallBack.KpEventDelegate(this.kpEvent));

                    btnEventMode.Enabled = true;
                    btnReadKey.Enabled = true;
                }
                else
                {
                    btnEventMode.Enabled = false;
                    btnReadKey.Enabled = false;

                    // stop event-mode
                    kpCallBack.stopEventMode(m_kpDlg.DeviceID,
                                             new KPCallBack.KpEventDelegate(this.kpEvent));

                    // read key-informations one last time
                    btnReadKey_Click(this, null);

                    btnEventMode.Text = "&Eventmodus ein";

                    btnEventMode.Enabled = true;
                    btnReadKey.Enabled = true;
                }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Callback passed to KPCallBack; the InvokeRequired check shows it may run off the UI
        /// thread. Events with a negative ID or for a device other than the selected one are
        /// dropped. On disconnect it stops event mode before updating the UI, so no further
        /// callbacks are requested for the lost device.
        /// </summary>
        public void kpEvent(int deviceID_, KP_KEYDATA kpData_, bool disconnected_)
        {
            if ((deviceID_ < 0) || (deviceID_ != m_kpDlg.DeviceID))
                return;

            if (disconnected_ == true)
            {
                //  stop event-mode if a device was disconnected
                KPCallBack kpCallBack = KPCallBack.getInstance();
                kpCallBack.stopEventMode(deviceID_,
                                         new KPCallBack.KpEventDelegate(this.kpEvent));
            }

            if (this.InvokeRequired)
            {
                KpEventGUIDelegate delg = new KpEventGUIDelegate(this.kpEventGUIUpdate);
                // Invoke is synchronous: the calling thread waits until the UI thread has run
                // kpEventGUIUpdate.
                Invoke(delg, new object[3] { deviceID_, kpData_, disconnected_ });
                // Yields the rest of the calling thread's time slice.
                Thread.Sleep(0);
            }
            else
                kpEventGUIUpdate(deviceID_, kpData_, disconnected_);
        }

        /// <summary>
        /// Runs on the UI thread. A disconnect disables all three device buttons and resets the
        /// event button text. Otherwise it compares the command text case-insensitively.
        /// KEY_PRESENT with valid data shows the key and enables reading, and KEY_REMOVED clears
        /// the labels and disables reading. Any other command changes nothing.
        /// </summary>
        protected void kpEventGUIUpdate(int deviceID_, KP_KEYDATA kpData_, bool disconnected_)
        {
            lock (this)
            {
                if (disconnected_ == true)
                {
                    btnReadKey.Enabled = false;
                    btnReadPages.Enabled = false;
                    btnEventMode.Enabled = false;

                    btnEventMode.Text = "&Eventmodus ein";
                }
                else
                {
                    if (kpData_.command.Equals("KEY_PRESENT", StringComparison.InvariantCultureIgnoreCase) &&
                        kpData_.validData == true)
                    {
                        keyID.Text = kpData_.keyID;
                        famCode.Text = kpData_.famCode;

                        btnReadKey.Enabled = true;
                        btnReadPages.Enabled = true;
                    }
                    else if (kpData_.command.Equals("KEY_REMOVED", StringComparison.InvariantCultureIgnoreCase))
                    {
                        keyID.Text = "Kein Schlüssel aufliegend";
                        famCode.Text = "-";

                        btnReadKey.Enabled = false;
                        btnReadPages.Enabled = false;
                    }
                }
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is only non-null when the designer created a container, hence the null
			// check before disposing it.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree. Texts, positions and sizes come from the form's resource file
		/// through ApplyResources, and MinimumSize values set lower bounds on top of that.
		/// UseMnemonic false makes labels show '&amp;' literally instead of treating it as an
		/// access-key marker.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mnuMain = new System.Windows.Forms.MenuStrip();
			this.mnuMainItemFile = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.keyPilotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.statusBarText = new System.Windows.Forms.ToolStripStatusLabel();
			this.gbDllData = new System.Windows.Forms.GroupBox();
			this.tabLayoutDllData = new System.Windows.Forms.TableLayoutPanel();
			this.dllPath = new System.Windows.Forms.Label();
			this.lbDllPath = new System.Windows.Forms.Label();
			this.dllVersion = new System.Windows.Forms.Label();
			this.lbDllVersion = new System.Windows.Forms.Label();
			this.tabLayoutUnten = new System.Windows.Forms.TableLayoutPanel();
			this.gbKeyPilotData = new System.Windows.Forms.GroupBox();
			this.tabLayoutKeyPilotData = new System.Windows.Forms.TableLayoutPanel();
			this.lbKpSerialNo = new System.Windows.Forms.Label();
			this.kpSerialNo = new System.Windows.Forms.Label();
			this.lbKpFirmware = new System.Windows.Forms.Label();
			this.kpFirmware = new System.Windows.Forms.Label();
			this.lbKpName = new System.Windows.Forms.Label();
			this.kpName = new System.Windows.Forms.Label();
			this.lbKpDescription = new System.Windows.Forms.Label();
			this.kpDescription = new System.Windows.Forms.Label();
			this.gbKeyData = new System.Windows.Forms.GroupBox();
			this.tabLayoutKeyData = new System.Windows.Forms.TableLayoutPanel();
			this.famCode = new System.Windows.Forms.Label();
			this.lbFamCode = new System.Windows.Forms.Label();
			this.keyID = new System.Windows.Forms.Label();
			this.lbKeyID = new System.Windows.Forms.Label();
			this.btnReadKey = new System.Windows.Forms.Button();
			this.btnEventMode = new System.Windows.Forms.Button();
			this.gbKeyPageData = new System.Windows.Forms.GroupBox();
			this.tabLayoutKeyPages = new System.Windows.Forms.TableLayoutPanel();
			this.btnReadPages = new System.Windows.Forms.Button();
			this.pagesContent = new System.Windows.Forms.TextBox();
			this.mnuMain.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.gbDllData.SuspendLayout();
			this.tabLayoutDllData.SuspendLayout();
			this.tabLayoutUnten.SuspendLayout();
			this.gbKeyPilotData.SuspendLayout();
			this.tabLayoutKeyPilotData.SuspendLayout();
			this.gbKeyData.SuspendLayout();
			this.tabLayoutKeyData.SuspendLayout();
			this.gbKeyPageData.SuspendLayout();
			this.tabLayoutKeyPages.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuMainItemFile,
				this.keyPilotToolStripMenuItem});
			resources.ApplyResources(this.mnuMain, "mnuMain");
			this.mnuMain.Name = "mnuMain";
			// 
			// mnuMainItemFile
			// 
			this.mnuMainItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.exitToolStripMenuItem});
			this.mnuMainItemFile.Name = "mnuMainItemFile";
			resources.ApplyResources(this.mnuMainItemFile, "mnuMainItemFile");
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
			// 
			// keyPilotToolStripMenuItem
			// 
			this.keyPilotToolStripMenuItem.Name = "keyPilotToolStripMenuItem";
			resources.ApplyResources(this.keyPilotToolStripMenuItem, "keyPilotToolStripMenuItem");
			this.keyPilotToolStripMenuItem.Click += new System.EventHandler(this.KeyPilotToolStripMenuItemClick);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.statusBarText});
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.MinimumSize = new System.Drawing.Size(200, 24);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.SizingGrip = false;
			// 
			// statusBarText
			// 
			this.statusBarText.Name = "statusBarText";
			resources.ApplyResources(this.statusBarText, "statusBarText");
			// 
			// gbDllData
			// 
			this.gbDllData.Controls.Add(this.tabLayoutDllData);
			resources.ApplyResources(this.gbDllData, "gbDllData");
			this.gbDllData.MinimumSize = new System.Drawing.Size(200, 30);
			this.gbDllData.Name = "gbDllData";
			this.gbDllData.TabStop = false;
			// 
			// tabLayoutDllData
			// 
			resources.ApplyResources(this.tabLayoutDllData, "tabLayoutDllData");
			this.tabLayoutDllData.Controls.Add(this.dllPath, 1, 1);
			this.tabLayoutDllData.Controls.Add(this.lbDllPath, 0, 1);
			this.tabLayoutDllData.Controls.Add(this.dllVersion, 1, 0);
			this.tabLayoutDllData.Controls.Add(this.lbDllVersion, 0, 0);
			this.tabLayoutDllData.Name = "tabLayoutDllData";
			// 
			// dllPath
			// 
			resources.ApplyResources(this.dllPath, "dllPath");
			this.dllPath.MinimumSize = new System.Drawing.Size(100, 14);
			this.dllPath.Name = "dllPath";
			this.dllPath.UseMnemonic = false;
			// 
			// lbDllPath
			// 
			resources.ApplyResources(this.lbDllPath, "lbDllPath");
			this.lbDllPath.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbDllPath.Name = "lbDllPath";
			this.lbDllPath.UseMnemonic = false;
			// 
			// dllVersion
			// 
			resources.ApplyResources(this.dllVersion, "dllVersion");
			this.dllVersion.MinimumSize = new System.Drawing.Size(100, 14);
			this.dllVersion.Name = "dllVersion";
			this.dllVersion.UseMnemonic = false;
			// 
			// lbDllVersion
			// 
			resources.ApplyResources(this.lbDllVersion, "lbDllVersion");
			this.lbDllVersion.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbDllVersion.Name = "lbDllVersion";
			this.lbDllVersion.UseMnemonic = false;
			// 
			// tabLayoutUnten
			// 
			resources.ApplyResources(this.tabLayoutUnten, "tabLayoutUnten");
			this.tabLayoutUnten.Controls.Add(this.gbKeyPilotData, 0, 0);
			this.tabLayoutUnten.Controls.Add(this.gbKeyData, 1, 0);
			this.tabLayoutUnten.Controls.Add(this.gbKeyPageData, 0, 1);
			this.tabLayoutUnten.MinimumSize = new System.Drawing.Size(400, 200);
			this.tabLayoutUnten.Name = "tabLayoutUnten";
			// 
			// gbKeyPilotData
			// 
			this.gbKeyPilotData.Controls.Add(this.tabLayoutKeyPilotData);
			resources.ApplyResources(this.gbKeyPilotData, "gbKeyPilotData");
			this.gbKeyPilotData.Name = "gbKeyPilotData";
			this.gbKeyPilotData.TabStop = false;
			// 
			// tabLayoutKeyPilotData
			// 
			resources.ApplyResources(this.tabLayoutKeyPilotData, "tabLayoutKeyPilotData");
			this.tabLayoutKeyPilotData.Controls.Add(this.lbKpSerialNo, 0, 0);
			this.tabLayoutKeyPilotData.Controls.Add(this.kpSerialNo, 1, 0);
			this.tabLayoutKeyPilotData.Controls.Add(this.lbKpFirmware, 0, 1);
			this.tabLayoutKeyPilotData.Controls.Add(this.kpFirmware, 1, 1);
			this.tabLayoutKeyPilotData.Controls.Add(this.lbKpName, 0, 2);
			this.tabLayoutKeyPilotData.Controls.Add(this.kpName, 1, 2);
			this.tabLayoutKeyPilotData.Controls.Add(this.lbKpDescription, 0, 3);
			this.tabLayoutKeyPilotData.Controls.Add(this.kpDescription, 1, 3);
			this.tabLayoutKeyPilotData.Name = "tabLayoutKeyPilotData";
			// 
			// lbKpSerialNo
			// 
			resources.ApplyResources(this.lbKpSerialNo, "lbKpSerialNo");
			this.lbKpSerialNo.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbKpSerialNo.Name = "lbKpSerialNo";
			this.lbKpSerialNo.UseMnemonic = false;
			// 
			// kpSerialNo
			// 
			resources.ApplyResources(this.kpSerialNo, "kpSerialNo");
			this.kpSerialNo.MinimumSize = new System.Drawing.Size(100, 14);
			this.kpSerialNo.Name = "kpSerialNo";
			this.kpSerialNo.UseMnemonic = false;
			// 
			// lbKpFirmware
			// 
			resources.ApplyResources(this.lbKpFirmware, "lbKpFirmware");
			this.lbKpFirmware.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbKpFirmware.Name = "lbKpFirmware";
			this.lbKpFirmware.UseMnemonic = false;
			// 
			// kpFirmware
			// 
			resources.ApplyResources(this.kpFirmware, "kpFirmware");
			this.kpFirmware.MinimumSize = new System.Drawing.Size(100, 14);
			this.kpFirmware.Name = "kpFirmware";
			this.kpFirmware.UseMnemonic = false;
			// 
			// lbKpName
			// 
			resources.ApplyResources(this.lbKpName, "lbKpName");
			this.lbKpName.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbKpName.Name = "lbKpName";
			this.lbKpName.UseMnemonic = false;
			// 
			// kpName
			// 
			resources.ApplyResources(this.kpName, "kpName");
			this.kpName.MinimumSize = new System.Drawing.Size(100, 14);
			this.kpName.Name = "kpName";
			this.kpName.UseMnemonic = false;
			// 
			// lbKpDescription
			// 
			resources.ApplyResources(this.lbKpDescription, "lbKpDescription");
			this.lbKpDescription.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbKpDescription.Name = "lbKpDescription";
			this.lbKpDescription.UseMnemonic = false;
			// 
			// kpDescription
			// 
			resources.ApplyResources(this.kpDescription, "kpDescription");
			this.kpDescription.MinimumSize = new System.Drawing.Size(100, 14);
			this.kpDescription.Name = "kpDescription";
			this.kpDescription.UseMnemonic = false;
			// 
			// gbKeyData
			// 
			this.gbKeyData.Controls.Add(this.tabLayoutKeyData);
			resources.ApplyResources(this.gbKeyData, "gbKeyData");
			this.gbKeyData.Name = "gbKeyData";
			this.gbKeyData.TabStop = false;
			// 
			// tabLayoutKeyData
			// 
			resources.ApplyResources(this.tabLayoutKeyData, "tabLayoutKeyData");
			this.tabLayoutKeyData.Controls.Add(this.famCode, 1, 1);
			this.tabLayoutKeyData.Controls.Add(this.lbFamCode, 0, 1);
			this.tabLayoutKeyData.Controls.Add(this.keyID, 1, 0);
			this.tabLayoutKeyData.Controls.Add(this.lbKeyID, 0, 0);
			this.tabLayoutKeyData.Controls.Add(this.btnReadKey, 0, 2);
			this.tabLayoutKeyData.Controls.Add(this.btnEventMode, 1, 2);
			this.tabLayoutKeyData.Name = "tabLayoutKeyData";
			// 
			// famCode
			// 
			resources.ApplyResources(this.famCode, "famCode");
			this.famCode.MinimumSize = new System.Drawing.Size(100, 14);
			this.famCode.Name = "famCode";
			this.famCode.UseMnemonic = false;
			// 
			// lbFamCode
			// 
			resources.ApplyResources(this.lbFamCode, "lbFamCode");
			this.lbFamCode.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbFamCode.Name = "lbFamCode";
			this.lbFamCode.UseMnemonic = false;
			// 
			// keyID
			// 
			resources.ApplyResources(this.keyID, "keyID");
			this.keyID.MinimumSize = new System.Drawing.Size(100, 14);
			this.keyID.Name = "keyID";
			this.keyID.UseMnemonic = false;
			// 
			// lbKeyID
			// 
			resources.ApplyResources(this.lbKeyID, "lbKeyID");
			this.lbKeyID.MinimumSize = new System.Drawing.Size(100, 14);
			this.lbKeyID.Name = "lbKeyID";
			this.lbKeyID.UseMnemonic = false;
			// 
			// btnReadKey
			// 
			resources.ApplyResources(this.btnReadKey, "btnReadKey");
			this.btnReadKey.MinimumSize = new System.Drawing.Size(100, 35);
			this.btnReadKey.Name = "btnReadKey";
			this.btnReadKey.UseVisualStyleBackColor = true;
			this.btnReadKey.Click += new System.EventHandler(this.btnReadKey_Click);
			// 
			// btnEventMode
			// 
			resources.ApplyResources(this.btnEventMode, "btnEventMode");
			this.btnEventMode.MinimumSize = new System.Drawing.Size(100, 35);
			this.btnEventMode.Name = "btnEventMode";
			this.btnEventMode.UseVisualStyleBackColor = true;
			this.btnEventMode.Click += new System.EventHandler(this.btnEventMode_Click);
			// 
			// gbKeyPageData
			// 
			this.tabLayoutUnten.SetColumnSpan(this.gbKeyPageData, 2);
			this.gbKeyPageData.Controls.Add(this.tabLayoutKeyPages);
			resources.ApplyResources(this.gbKeyPageData, "gbKeyPageData");
			this.gbKeyPageData.Name = "gbKeyPageData";
			this.gbKeyPageData.TabStop = false;
			// 
			// tabLayoutKeyPages
			// 
			resources.ApplyResources(this.tabLayoutKeyPages, "tabLayoutKeyPages");
			this.tabLayoutKeyPages.Controls.Add(this.btnReadPages, 0, 1);
			this.tabLayoutKeyPages.Controls.Add(this.pagesContent, 0, 0);
			this.tabLayoutKeyPages.Name = "tabLayoutKeyPages";
			// 
			// btnReadPages
			// 
			resources.ApplyResources(this.btnReadPages, "btnReadPages");
			this.btnReadPages.MinimumSize = new System.Drawing.Size(150, 30);
			this.btnReadPages.Name = "btnReadPages";
			this.btnReadPages.UseVisualStyleBackColor = true;
			this.btnReadPages.Click += new System.EventHandler(this.btnReadPages_Click);
			// 
			// pagesContent
			// 
			this.pagesContent.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.pagesContent, "pagesContent");
			this.pagesContent.MinimumSize = new System.Drawing.Size(400, 80);
			this.pagesContent.Name = "pagesContent";
			this.pagesContent.ReadOnly = true;
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tabLayoutUnten);
			this.Controls.Add(this.gbDllData);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.mnuMain);
			this.KeyPreview = true;
			this.MainMenuStrip = this.mnuMain;
			this.Name = "MainForm";
			this.mnuMain.ResumeLayout(false);
			this.mnuMain.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.gbDllData.ResumeLayout(false);
			this.tabLayoutDllData.ResumeLayout(false);
			this.tabLayoutDllData.PerformLayout();
			this.tabLayoutUnten.ResumeLayout(false);
			this.gbKeyPilotData.ResumeLayout(false);
			this.tabLayoutKeyPilotData.ResumeLayout(false);
			this.tabLayoutKeyPilotData.PerformLayout();
			this.gbKeyData.ResumeLayout(false);
			this.tabLayoutKeyData.ResumeLayout(false);
			this.tabLayoutKeyData.PerformLayout();
			this.gbKeyPageData.ResumeLayout(false);
			this.tabLayoutKeyPages.ResumeLayout(false);
			this.tabLayoutKeyPages.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Stays null unless designer-managed components are added; Dispose relies on that null
		/// check.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip mnuMain;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripMenuItem keyPilotToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mnuMainItemFile;
		private System.Windows.Forms.ToolStripStatusLabel statusBarText;
		private System.Windows.Forms.GroupBox gbDllData;
		private System.Windows.Forms.TableLayoutPanel tabLayoutDllData;
		private System.Windows.Forms.Label dllVersion;
		private System.Windows.Forms.Label lbDllVersion;
		private System.Windows.Forms.Label dllPath;
		private System.Windows.Forms.Label lbDllPath;
		private System.Windows.Forms.TableLayoutPanel tabLayoutUnten;
		private System.Windows.Forms.GroupBox gbKeyPilotData;
		private System.Windows.Forms.GroupBox gbKeyData;
		private System.Windows.Forms.GroupBox gbKeyPageData;
		private System.Windows.Forms.TableLayoutPanel tabLayoutKeyPilotData;
		private System.Windows.Forms.TableLayoutPanel tabLayoutKeyData;
		private System.Windows.Forms.Label lbKpSerialNo;
		private System.Windows.Forms.Label kpSerialNo;
		private System.Windows.Forms.Label lbKpFirmware;
		private System.Windows.Forms.Label kpFirmware;
		private System.Windows.Forms.Label lbKpName;
		private System.Windows.Forms.Label kpName;
		private System.Windows.Forms.Label lbKpDescription;
		private System.Windows.Forms.Label kpDescription;
		private System.Windows.Forms.TableLayoutPanel tabLayoutKeyPages;
		private System.Windows.Forms.Button btnReadPages;
		private System.Windows.Forms.TextBox pagesContent;
		private System.Windows.Forms.Button btnReadKey;
		private System.Windows.Forms.Button btnEventMode;
		/// <summary>
		/// Written both by the manual key read and by event-mode callbacks, so either path can
		/// overwrite what the other showed.
		/// </summary>
		private System.Windows.Forms.Label keyID;
		private System.Windows.Forms.Label lbKeyID;
		private System.Windows.Forms.Label lbFamCode;
		private System.Windows.Forms.Label famCode;
		
    }
}
