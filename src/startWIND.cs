/*
 * A fixed-size, always-on-top login dialog that checks a username and password through clsDB,
 * returns the outcome to its creator in the public field iLoginSuccess, and remembers credentials
 * between runs in an XML file beside the executable. The first constructor takes the shared tools
 * and database objects from the caller and pre-fills the boxes from that file. The second builds
 * its own tools and database objects and only pre-fills the name. btnSubmit_Click does the check,
 * writes the file through writeLoginInfoXML, handles the alert-status string returned in sErr, and
 * closes the form. The creator reads iLoginSuccess, sWindLoginName and iTimeInterval after the
 * dialog ends.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
namespace WIND
{
    public class startWIND : Form
    {
        public Shared.Tools oTools;
        /// <summary>
        /// Used only to create an empty UserLoginInfo.xml when none exists; the finally block in
        /// writeLoginInfoXML closes it again.
        /// </summary>
        FileStream objS;
        /// <summary>
        /// All credential checks and the alert-enabling call go through this object, so it must be
        /// set by a constructor before the submit button is used.
        /// </summary>
        private clsDB objDb;
        
        /// <summary>
        /// to pass the login status whether success or failure
        /// </summary>
        public int iLoginSuccess = -1;
        private System.ComponentModel.IContainer components;
        private Timer timer1;
        private string TimerStatus = string.Empty;
        private ContextMenuStrip cMenuStrip;
        private ToolStripMenuItem loginToolStripMenuItem;
        private ToolStripMenuItem logoutToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private NotifyIcon notifyIcon1;
        private ImageList imageList1;
        private CheckBox chkRembr;
        private TextBox txtPwd;
        private TextBox txtUserName;
        private PictureBox pictureBox1;
        private Button btnSubmit;
        private Button btnExit;
        private string sTimeNow = string.Empty;
        
        /// <summary>
        /// To get current logged in user
        /// </summary>
        public string sWindLoginName = string.Empty;
        private string msg = string.Empty;
        /// <summary>
        /// Status text filled by getUserID; btnSubmit_Click branches on the exact values "DISABLED"
        /// and "WrenchDISABLED", and any other value takes the plain success path.
        /// </summary>
        private string sErr = string.Empty;

        /// <summary>
        /// to get time interval to update wind data
        /// </summary>
        public int iTimeInterval = -1;

        public startWIND(ref int riLoginSuccess, ref Shared.Tools roTools, ref clsDB oCls)
        {
            InitializeComponent();
            // The ref arguments are copied into fields, so later changes made by this form are
            // seen through the fields, not through the caller's variables.
            this.iLoginSuccess = riLoginSuccess;
            this.oTools = roTools;
            this.objDb = oCls;

            // Runs after InitializeComponent because it writes into the text boxes and check box
            // that InitializeComponent creates.
            readLoginInfoXML();
        }

        /// <summary>
        /// On successfull login 
        /// </summary>
        /// <param name="sLoginName"></param>
        public startWIND(string sLoginName)
        {
            InitializeComponent();
            // oTools is passed by ref so OpenConfig can fill the field; this must happen before
            // the next line builds the clsDB that uses it.
            new clsDB().OpenConfig(ref oTools);
            objDb = new clsDB(ref oTools);
            this.txtUserName.Text = sLoginName;
        }

        /// <summary>
        /// to write login info to xml
        /// </summary>
        public void writeLoginInfoXML()
        {
            DataTable dtInfo = new DataTable("UserLoginInfo");
            DataRow dr = null;

            string sEncrypted = string.Empty;
            string sKey = string.Empty;
            string strEncrypted = string.Empty;
            int iRet = -1;
            try
            {
                // The password is encrypted whether or not "remember" is ticked. Ciphertext is
                // kept only when Encrypt_String returns 1 and the box is ticked; otherwise an
                // empty password is stored, while the name is still saved.
                iRet = Shared.Cryptography.Encrypt_String(this.txtPwd.Text, ref sEncrypted, ref sKey);
                if (iRet == 1 && chkRembr.Checked == true)
                {
                    strEncrypted = sEncrypted;
                }
                else
                {
                    strEncrypted = string.Empty;
                }
                dtInfo.Columns.Add("Name");
                dtInfo.Columns.Add("Password");
                // Typed as bool so the schema written below records it, and readLoginInfoXML gets
                // "True" or "False" back from ToString.
                dtInfo.Columns.Add("isRemember", typeof(bool));

                dr = dtInfo.NewRow();
                dr["Name"] = this.txtUserName.Text;
                dr["Password"] = strEncrypted;
                dr["isRemember"] = chkRembr.Checked;

                dtInfo.Rows.Add(dr);
                dtInfo.AcceptChanges();

                if (dtInfo != null && dtInfo.Rows.Count > 0)
                {
                    // Creates an empty file on first use; WriteXml on the next lines then replaces
                    // its whole contents with the single row.
                    if (!File.Exists(Application.StartupPath + "\\UserLoginInfo.xml"))
                    {
                        objS = new FileStream(Application.StartupPath + "\\UserLoginInfo.xml", FileMode.Create);
                        objS.Close();
                    }

                    dtInfo.AcceptChanges();
                    // WriteSchema puts the table schema inline, which readLoginInfoXML loads with
                    // ReadXmlSchema before reading the data.
                    dtInfo.WriteXml(Application.StartupPath + "\\UserLoginInfo.xml", XmlWriteMode.WriteSchema);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; a failure inside the logger is swallowed, so saving the
                // file never stops the login flow.
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", "startWind", "WIND"); }
                catch { }
            }
            finally
            {
                dtInfo = null;
                dr = null;

                // objS is a field, so this also closes a stream left from an earlier call; closing
                // an already closed FileStream is harmless.
                if (objS != null)
                {
                    objS.Close();
                }
            }
        }

        /// <summary>
        /// to read log in info from xml (if existed) and display in text boxes
        /// </summary>
        private bool readLoginInfoXML()
        {
            DataTable dtUserInfo = null;

            try
            {
                if (File.Exists(Application.StartupPath + "\\UserLoginInfo.xml"))
                {
                    dtUserInfo = new DataTable("UserLoginInfo");
                    // Loads the column definitions written inline by writeLoginInfoXML so ReadXml
                    // has a table shape to fill.
                    dtUserInfo.ReadXmlSchema(Application.StartupPath + "\\UserLoginInfo.xml");
                    dtUserInfo.ReadXml(Application.StartupPath + "\\UserLoginInfo.xml");

                    if (dtUserInfo != null && dtUserInfo.Rows.Count > 0)
                    {
                        // Only the first row is read. A value other than "True" or "False", such
                        // as an empty cell, makes Convert.ToBoolean throw, which the catch turns
                        // into a false return.
                        if (Convert.ToBoolean(dtUserInfo.Rows[0]["isRemember"].ToString()) == true)
                        {
                            string sDeEncrypted = string.Empty;
                            string sKey = string.Empty;
                            int iRet = -1;

                            this.txtUserName.Text = dtUserInfo.Rows[0]["Name"].ToString();
                            // If decryption does not return 1, the name is still shown and the
                            // check box ticked, but the password box is left blank.
                            iRet = Shared.Cryptography.Decrypt_String(dtUserInfo.Rows[0]["Password"].ToString(), ref sDeEncrypted, ref sKey);
                            if (iRet == 1)
                            {
                                this.txtPwd.Text = sDeEncrypted;
                            }
                            else
                                txtPwd.Text = "";
                            this.chkRembr.Checked = true;
                            return true;
                        }
                        else
                        {
                            this.txtUserName.Text = string.Empty;
                            this.txtPwd.Text = string.Empty;
                            this.chkRembr.Checked = false;
                            return false;
                        }
                    }
                    else
                    {
                        this.txtUserName.Text = string.Empty;
                        this.txtPwd.Text = string.Empty;
                        this.chkRembr.Checked = false;
                        return false;
                    }
                }
                else
                {
                    // No file means the text boxes keep whatever they already hold.
                    return false;
                }
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", "startWind", "WIND"); }
                catch { }
                return false;
            }
            finally
            {
                dtUserInfo = null;
            }
        }

        /// <summary>
        /// to start or stop timer
        /// </summary>
        /// <param name="s"></param>
        public void ChangeTimerStatus(string s)
        {
            // Matching is exact and case-sensitive; any other string, such as "Stop", leaves the
            // timer as it is.
            if (s == "stop")
            {
                timer1.Enabled = false;
            }
            else if (s == "start")
            {
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// to show notification in system tray
        /// </summary>
        /// <param name="status"></param>
        private void ShowNotification(bool status)
        {
            int i;

            if (status == true)
            {
                msg = "You have enabled WIND(Wrench Interactive Notification\r\nDevice),which is now running and minimized. Now onwards\r\nyou will be notified for any new assigned works in your\r\nworkspace, along with mails you received for that."
                    ;
                i = 1;
                // Success uses the form's own icon from resources; failure loads an .ico from a
                // path relative to the current working directory, and a missing file throws here.
                notifyIcon1.Icon = base.Icon;
            }
            else
            {
                msg = "Invalid Login to WIND..!";
                i = 5;
                notifyIcon1.Icon = new System.Drawing.Icon("Images\\icon32.ico");
            }
            notifyIcon1.Visible = true;
            notifyIcon1.Text = "WIND";
            notifyIcon1.ContextMenuStrip = cMenuStrip;
            notifyIcon1.BalloonTipTitle = "Wind Started, and now running...";
            notifyIcon1.BalloonTipText = msg;
            // The value is passed as the balloon timeout in milliseconds: 1 for success and 5 for
            // failure.
            notifyIcon1.ShowBalloonTip(i);
        }

        #region " Events "

        /// <summary>
        /// Current form load event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startWIND_Load(object sender, EventArgs e)
        {
            try
            {
                TopMost = true;
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", "startWind", "WIND"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        
        /// <summary>
        /// when wind start/OK button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an empty box is rejected; a name of spaces passes here and is trimmed only
                // when stored in sWindLoginName.
                if (txtUserName.Text.Length <= 0)
                {
                    MessageBox.Show("Enter a valid WIND username.", oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.txtUserName.Focus();
                    iLoginSuccess = -1;
                }
                else
                {
                    // Besides the true or false result, getUserID fills iTimeInterval and the
                    // status text in sErr that the branches below test.
                    if (objDb.getUserID(this.txtUserName.Text, this.txtPwd.Text, ref iTimeInterval, ref sErr) == true)
                    {
                        //writing user login information in XML
                        writeLoginInfoXML();

                        sWindLoginName = this.txtUserName.Text.Trim();

                        #region " Wind : Wrench,WBS,RR - alert status handling "

                        if (sErr == "DISABLED")
                        {
                            if (MessageBox.Show("Wind Alerts are disabled for this user in his personal preference,\r\ndo you want to enable alert service and start Wind? \r\nClick 'Yes' to start Wind by enabling alert service and 'No' to cancel this operation."
                                , oTools.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                            {
                                // 0 marks "valid login, but the user refused to enable alerts",
                                // which differs from -1 for failed input and 2 for the exit
                                // button.
                                iLoginSuccess = 0;
                                this.Close();
                                return;
                            }
                            else
                            {
                                string strRet = string.Empty;
                                // The alert service is enabled for oTools.LoginName, not for the
                                // typed name. If the call does not return 1, execution goes on to
                                // the common path below, which closes the form and sets
                                // iLoginSuccess to 1.
                                int iStat = objDb.EnableUserInWIND(oTools.LoginName, ref strRet);
                                if (iStat == 1)
                                {
                                    iLoginSuccess = 1;
                                    this.Close();
                                    return;
                                }
                            }
                        }
                        else if (sErr == "WrenchDISABLED")
                        {
                            MessageBox.Show("Current user is disabled in Wrench.", oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // This closes the dialog and leaves iLoginSuccess unchanged, so ShowLogin
                            // ends the program.
                            this.Close();
                            return;
                        }
                        #endregion "Wind : Wrench,WBS,RR - alert status handling"

                        // Close comes before the assignment, but the field is still set, and the
                        // caller reads it from the form object after the dialog has ended.
                        this.Close();

                        iLoginSuccess = 1;
                    }
                    else
                    {
                        // The form stays open so the user can try again; the password box is not
                        // cleared.
                        iLoginSuccess = -1;
                        MessageBox.Show("Username and password \r\ndoes not match.", oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", "startWind", "WIND"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// when exit button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, EventArgs e)
        {
            // btnExit has DialogResult set to Cancel in InitializeComponent, so WinForms closes a
            // modally shown form; this handler only records 2 as the outcome.
            iLoginSuccess = 2;
        }
        #endregion " Events "

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns the timer, context menu, tray icon and image list, so disposing
                // it removes the tray icon as well.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls. AcceptButton makes Enter trigger btnSubmit_Click, equal minimum and
        /// maximum sizes lock the window size, and all three tray menu items start disabled with no
        /// click handlers attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(startWIND));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.cMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.chkRembr = new System.Windows.Forms.CheckBox();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.cMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // cMenuStrip
            // 
            this.cMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loginToolStripMenuItem,
            this.logoutToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.cMenuStrip.Name = "cMenuStrip";
            this.cMenuStrip.Size = new System.Drawing.Size(119, 70);
            // 
            // loginToolStripMenuItem
            // 
            this.loginToolStripMenuItem.Enabled = false;
            this.loginToolStripMenuItem.Name = "loginToolStripMenuItem";
            this.loginToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.loginToolStripMenuItem.Text = "Login";
            // 
            // logoutToolStripMenuItem
            // 
            this.logoutToolStripMenuItem.Enabled = false;
            this.logoutToolStripMenuItem.Name = "logoutToolStripMenuItem";
            this.logoutToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.logoutToolStripMenuItem.Text = "Logout";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Enabled = false;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // chkRembr
            // 
            this.chkRembr.AutoSize = true;
            this.chkRembr.BackColor = System.Drawing.Color.Transparent;
            this.chkRembr.Location = new System.Drawing.Point(117, 288);
            this.chkRembr.Name = "chkRembr";
            this.chkRembr.Size = new System.Drawing.Size(15, 14);
            this.chkRembr.TabIndex = 4;
            this.chkRembr.UseVisualStyleBackColor = false;
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new System.Drawing.Point(117, 252);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new System.Drawing.Size(142, 20);
            this.txtPwd.TabIndex = 1;
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(117, 213);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(142, 20);
            this.txtUserName.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::WIND.Properties.Resources.wind;
            this.pictureBox1.Location = new System.Drawing.Point(-1, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(292, 405);
            this.pictureBox1.TabIndex = 50;
            this.pictureBox1.TabStop = false;
            // 
            // btnSubmit
            // 
            this.btnSubmit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSubmit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSubmit.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmit.Image")));
            this.btnSubmit.Location = new System.Drawing.Point(198, 367);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(38, 28);
            this.btnSubmit.TabIndex = 2;
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // btnExit
            // 
            this.btnExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.Image = ((System.Drawing.Image)(resources.GetObject("btnExit.Image")));
            this.btnExit.Location = new System.Drawing.Point(240, 366);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(38, 28);
            this.btnExit.TabIndex = 3;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // startWIND
            // 
            this.AcceptButton = this.btnSubmit;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(289, 405);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.chkRembr);
            this.Controls.Add(this.txtPwd);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(297, 439);
            this.MinimumSize = new System.Drawing.Size(297, 439);
            this.Name = "startWIND";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WIND LOGIN";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.startWIND_Load);
            this.cMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
