/*
 * Keeps a hidden form in the system tray that checks at startup whether the user may receive
 * alerts, then polls the database for new mail and shows it in a Notification window. FrmMain_Load
 * opens the configuration, checks that the feature is integrated, and either starts the timer
 * directly or goes through ShowLogin; both routes end in StartTimer and set sWindCrntStatus to
 * Logined. timer1_Tick and the Check Mail menu item both call AlertingMessages, which reads the
 * mail rows and the alert interval. sWindCrntStatus, iLogined and iCheckMailDone decide which tray
 * menu items cMenuStrip_Opening enables, and iCheckMailOn is passed to every fetch and reset
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Shared;


namespace WIND
{
    public partial class FrmMain : Form 
    {
        /// <summary>
        /// Holds "starting" or "showing". The initial empty string, or any other value, makes a
        /// tick do nothing beyond computing td.
        /// </summary>
        private string TimerStatus = string.Empty;
        private string sTimeNow = string.Empty;
        public enum WindLoginStatus { LogOff,Logined};
         /// <summary>
         /// These members are compared by their names as text, in ShowNotification and against
         /// sWindCrntStatus, so renaming one changes which branch matches. Their numeric values are
         /// not used here.
         /// </summary>
         public enum UserStatus {ENABLED = 1,DISABLED = 2,NOTEXISTS = 3};
        /// <summary>
        /// Holds the name of a WindLoginStatus or UserStatus member. It starts null, which matches
        /// no branch in cMenuStrip_Opening, so only Exit is enabled until a status is set.
        /// </summary>
        private string sWindCrntStatus;
        private string duration;
        private string msg = string.Empty;
        private string sErr = string.Empty;
        private string sWrenchLoginName = string.Empty;
        private string sWindLoginName = string.Empty;
        /// <summary>
        /// Minutes between automatic checks. IsWindUser, the login dialog and the ALERT_INTERVAL
        /// column can each overwrite it.
        /// </summary>
        private int iTimeIntvl = 1;
        /// <summary>
        /// Passed by ref to startWIND, but the outcome is read afterwards from
        /// objWindStart.iLoginSuccess.
        /// </summary>
        private int iIsLoginSuccess = -1;
        /// <summary>
        /// Sent to getMailDetails. Startup, Login and Check Mail set it to 1, and every
        /// AlertingMessages run sets it back to -1.
        /// </summary>
        private int iCheckMailOn = -1;
        /// <summary>
        /// Set to 1 by the Login menu item and back to 0 by ShowLogin once the dialog closes.
        /// </summary>
        private int iLogined = 0;
        /// <summary>
        /// Starts at the default DateTime and is the reference point for the elapsed time measured
        /// on each tick.
        /// </summary>
        private DateTime dtLastCheck = new DateTime();
        private int iCheckMailDone = 1;
        /// <summary>
        /// True only for a Check Mail click, so the "no new mails" box never appears for automatic
        /// checks.
        /// </summary>
        private bool isCheckMailClicked;
        double dStart;
        TimeSpan td;

        public clsDB objDb;
        public Shared.Tools oTools;
        /// <summary>
        /// Reused while its window is open, so at most one notification window is shown at a time.
        /// </summary>
        Notification objNoti;
        startWIND objWindStart;

        public FrmMain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Filled from the first command-line argument, passed to IsWindUser during load, and
        /// cleared when the load finishes.
        /// </summary>
        public string WRENCHLOGINNAME
        {
            get { return sWrenchLoginName; }
            set { sWrenchLoginName = value; }
        }
        public int iStartUp
        {
            get { return iCheckMailOn; }
            set { iCheckMailOn = value; }
        }

        /// <summary>
        /// The result code decides the path: -1 throws into the catch, and success supplies mail
        /// rows in table 0 and an optional interval in table 1.
        /// </summary>
        private void AlertingMessages()
        {
            DataTable dtMails = null;
            DataSet dsAlert = null;
            string sErr=string.Empty;
            int iResult = -1;
            try
            {
                iResult = objDb.getMailDetails(oTools.LoginName, ref dsAlert, iCheckMailOn, ref sErr);
                if (iResult == -1)
                {
                    throw new Exception(sErr);
                }
                // The interval changes only when table 1 has a non-null, non-empty value; "15"
                // makes the next tick wait for more than 15 minutes. A non-numeric value throws,
                // and the mails in this result are then not shown.
                if (dsAlert != null && dsAlert.Tables.Count > 1 && dsAlert.Tables[1].Rows.Count > 0 && dsAlert.Tables[1].Rows[0]["ALERT_INTERVAL"] != System.DBNull.Value && dsAlert.Tables[1].Rows[0]["ALERT_INTERVAL"].ToString().Length > 0)
                {
                    iTimeIntvl = Convert.ToInt32(dsAlert.Tables[1].Rows[0]["ALERT_INTERVAL"].ToString());
                }
                if (dsAlert != null && dsAlert.Tables.Count>0 && dsAlert.Tables[0].Rows.Count > 0)
                {
                    // The copy gives the notification its own table, because dsAlert is dropped in
                    // the finally block.
                    dtMails = dsAlert.Tables[0].Copy();
                    if (dtMails.Rows.Count > 0)
                    {
                        // Setting iCheckMailDone back to 1 lets cMenuStrip_Opening enable Check Mail
                        // and Logout again.
                        iCheckMailDone = 1;
                        //To avoid multiple instances simultaneously show to the end user
                        if (objNoti == null)
                        {
                            objNoti = new Notification(ref oTools, ref objDb);
                            objNoti.DtMailDetails = dtMails;
                        }
                        else if (objNoti.IsDisposed)
                        {
                            objNoti = new Notification(ref oTools, ref objDb);
                            objNoti.DtMailDetails = dtMails;
                        }
                        // A notification window that is still open keeps its earlier
                        // DtMailDetails; only a newly created window receives dtMails.
                        this.Hide();
                        objNoti.Show();
                    }
                }
                else
                {
                    // This branch also covers a null dataset and an empty table 0. Automatic
                    // checks stay silent here.
                    if (isCheckMailClicked == true)
                    {
                        MessageBox.Show("Check Mails completed. There are no new mails available.", oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        iCheckMailDone = 1;
                        // Closes the tray menu if it is still open after the message box.
                        cMenuStrip.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // iCheckMailDone is reset here as well, so a failed check does not leave the menu
                // items disabled.
                iCheckMailDone = 1;
                try
                {
                    // A logging failure is swallowed, so an error never escapes the timer or the
                    // click handler.
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "startWind", "WIND");
                }
                catch 
                {
                    //do nothing
                }
            }
            finally
            {
                // This block runs on success, on no mail and on failure alike, so every path ends
                // with iCheckMailOn at -1 and isCheckMailClicked false.
                dtMails = null;
                dsAlert = null;
                sErr = string.Empty;
                iResult = -1;
                iCheckMailOn = -1;//without this while logging off from system we're getting alert messages...
                isCheckMailClicked = false;
            }
        }

        /// <summary>
        /// This arms the polling clock. Ticks stay in the "starting" phase until the elapsed
        /// seconds pass dStart, then move to "showing". In "showing", mail is fetched once more
        /// than iTimeIntvl minutes have passed since dtLastCheck.
        /// </summary>
        private void StartTimer()
        {
            // Turning the time of day into text and parsing it back gives a DateTime on today's
            // date at the current time.
            sTimeNow = System.DateTime.Now.TimeOfDay.ToString();
            DateTime n = Convert.ToDateTime(sTimeNow);
            td = n - dtLastCheck;
            // The threshold is the elapsed seconds at this moment plus 2.
            dStart = td.TotalSeconds + 2;
            this.TimerStatus = "starting";
            // dtLastCheck is replaced after dStart is computed, so ticks measure from this new
            // value and not from the one used for the threshold.
            dtLastCheck = Convert.ToDateTime(duration);//initial value
            // The timer is enabled last, so the first tick sees the new phase, threshold and
            // reference time.
            timer1.Enabled = true;
        }

        /// <summary>
        /// Only the exact texts "stop" and "start" have an effect; any other value leaves the timer
        /// as it is.
        /// </summary>
        public void ChangeTimerStatus(string s)
        {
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
        /// Sets the tray icon, title and text from the status name, then shows the balloon with i
        /// as its timeout: 2 for ENABLED, 5 for NOTEXISTS or DISABLED, and 1 for any other status.
        /// </summary>
        public void ShowNotification(string sStatus)
        {
            //Open the current application context menu on right click
            try
            {
                int i = 1;
                // A status that matches no branch keeps the previous icon and title and reuses msg
                // from the last call.
                if (sStatus == UserStatus.ENABLED.ToString())
                {
                    msg = "You have enabled WIND (Wrench Interactive Notification\r\nDevice), which is now running and minimized. Now onwards\r\nyou will be notified for any new assigned works in your\r\nworkspace, along with mails you received for that.";
                    i = 2;
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
                    notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("App")));
                    notifyIcon1.BalloonTipTitle = "Wind Started, and now running...";
                }
                else if (sStatus == UserStatus.NOTEXISTS.ToString())
                {
                    // The ENABLED branch leaves sWindCrntStatus alone, so each caller sets Logined
                    // after this call.
                    this.sWindCrntStatus = UserStatus.NOTEXISTS.ToString();
                    msg = "Invalid Login to WIND..!";
                    i = 5;
                    notifyIcon1.Icon = this.Icon;
                    notifyIcon1.BalloonTipTitle = "User does not exisits";
                }
                else if (sStatus == UserStatus.DISABLED.ToString())
                {
                    this.sWindCrntStatus = UserStatus.DISABLED.ToString();
                    msg = "WIND Disabled.";
                    i = 5;
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
                    notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("icon32")));
                    notifyIcon1.BalloonTipTitle = "Wind Disabled";
                }

                notifyIcon1.Visible = true;
                notifyIcon1.Text = "WIND";
                // The designer gives the icon no menu, so right-click shows cMenuStrip only after
                // the first call here.
                notifyIcon1.ContextMenuStrip = cMenuStrip;
                notifyIcon1.BalloonTipText = msg;
                notifyIcon1.ShowBalloonTip(i);
            }
            catch 
            {
                //do nothing
            }
        }

        /// <summary>
        /// Shows startWIND modally. Result 1 logs the user in and starts polling, 0 and 2 exit, and
        /// any other value shows the not-exists balloon and then exits.
        /// </summary>
        private void ShowLogin()
        {
            try
            {
                objWindStart = new startWIND(ref iIsLoginSuccess, ref oTools, ref objDb);
                objWindStart.BringToFront();
                objWindStart.ShowDialog();
                // Set back to 0 whatever the outcome, so the Login item can be enabled the next
                // time the menu opens.
                iLogined = 0;
                if (objWindStart.iLoginSuccess == 1)
                {
                    // cMenuStrip_Opening recomputes every item, so this setting lasts only until
                    // the menu next opens.
                    loginToolStripMenuItem.Enabled = true;
                    this.sWindLoginName = objWindStart.sWindLoginName;
                    ShowNotification(UserStatus.ENABLED.ToString());
                    // LoginName is set before StartTimer, so later getMailDetails calls fetch mail
                    // for this user.
                    oTools.LoginName = objWindStart.sWindLoginName;
                    iTimeIntvl = objWindStart.iTimeInterval;
                    StartTimer();
                    sWindCrntStatus = WindLoginStatus.Logined.ToString();
                }
                else if (objWindStart.iLoginSuccess == 0)
                {
                    // Application.Exit returns to this method, so this return skips the Dispose
                    // below, while the code-2 and other branches still reach it.
                    Application.Exit();
                    return;
                }
                else if (objWindStart.iLoginSuccess == 2)//Cancel
                {

                    Application.Exit();
                }
                else
                {
                    ShowNotification(UserStatus.NOTEXISTS.ToString());
                    Application.Exit();
                }
                objWindStart.Dispose();
            }
            catch
            {
                //do nothing
            }
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            try
            {

                // The form is placed beyond the working area and made fully transparent, so only
                // the tray icon is seen. With a working area 1920 wide, Left becomes 2020 plus the
                // form's width.
                int iWidth = Screen.PrimaryScreen.WorkingArea.Width + 100;
                int iHeight = Screen.PrimaryScreen.WorkingArea.Height + 100;
                this.Left = iWidth + this.Width;
                this.Top = iHeight + this.Height;
                this.Opacity = 0;
                string sErr = string.Empty;

                new clsDB(ref oTools).OpenConfig(ref oTools);
                // If the form has been disposed by the time OpenConfig returns, the rest of the
                // load is skipped.
                if (this.IsDisposed)
                    return;

                objDb = new clsDB(ref oTools);
                // Any result other than 1 ends the application; a message appears only when sErr
                // has text.
                if (objDb.isWindIntegratedInENT(ref sErr) != 1)
                {
                    if (sErr.Length > 0)
                    {
                        MessageBox.Show(sErr, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    Application.Exit();
                    return;
                }

                string sResult;
                // Besides the bool, sErr carries a status word, and iTimeIntvl and sWindLoginName
                // are filled by ref. Each recognised word below picks a path, and any other word
                // is shown before the application exits.
                bool isWindUser = objDb.IsWindUser(ref iTimeIntvl, ref oTools, sWrenchLoginName, ref sWindLoginName, ref sErr);
                if (isWindUser == true)
                {
                    if (sErr == "DISABLED")
                    {
                        if (MessageBox.Show("Wind Alerts are disabled for this user in his personal preference,\r\ndo you want to enable alert service and start Wind?\r\nClick 'Yes' to start Wind by enabling alert service and 'No' to cancel this operation.", oTools.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.No)
                        {
                            Application.Exit();
                            return;
                        }
                        else
                        {
                            sResult = string.Empty;
                            // If enabling does not return 1, nothing starts: the form stays loaded
                            // with no timer running and no status set.
                            if (objDb.EnableUserInWIND(oTools.LoginName, ref sResult) == 1)
                            {
                                ShowNotification(UserStatus.ENABLED.ToString());
                                // This copies the name in the opposite direction from the SUCCESS
                                // branch, where oTools.LoginName takes sWindLoginName.
                                sWindLoginName = oTools.LoginName;
                                StartTimer();
                                sWindCrntStatus = WindLoginStatus.Logined.ToString();
                            }
                        }
                    }
                    else if (sErr == "WrenchDISABLED")
                    {
                        MessageBox.Show("Current user is disabled in Wrench.", oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                        return;
                    }
                    else if (sErr == "NOT A WIND USER")
                    {
                        this.ShowLogin();
                    }
                    else if (sErr == "SUCCESS")
                    {
                        ShowNotification(UserStatus.ENABLED.ToString());
                        oTools.LoginName = sWindLoginName;
                        StartTimer();
                        sWindCrntStatus = WindLoginStatus.Logined.ToString();
                    }
                    else
                    {
                        MessageBox.Show(sErr, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                        return;
                    }
                }
                else
                {
                    // A false result shows its message and then offers the login dialog instead of
                    // exiting.
                    MessageBox.Show(sErr, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.ShowLogin();
                }

            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "startWind", "WIND");
                }
                catch
                {
                    //do nothing
                }
                // After an unexpected error the form keeps running in the tray.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // The Wrench login name is used once and cleared, and the login dialog reference
                // is released.
                sWrenchLoginName = string.Empty;
                objWindStart = null;
            }

        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The form reacts to a double-click only after Logout.
            if (this.sWindCrntStatus == WindLoginStatus.LogOff.ToString())
            {
                Show();
            }
        }

        /// <summary>
        /// Every item but Exit, which is always enabled, is disabled first and then enabled to match
        /// the current state, so nothing carries over from the last time the menu opened.
        /// </summary>
        private void cMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                loginToolStripMenuItem.Enabled = false;
                logoutToolStripMenuItem.Enabled = false;
                exitToolStripMenuItem.Enabled = true;
                tsmCheckMail.Enabled = false;

                if (sWindCrntStatus == WindLoginStatus.Logined.ToString())
                {
                    logoutToolStripMenuItem.Enabled = true;
                    tsmCheckMail.Enabled = true;
                }
                else if (sWindCrntStatus == WindLoginStatus.LogOff.ToString())
                {
                    // iLogined is 1 from the Login click until ShowLogin returns, which keeps
                    // Login disabled during that time.
                    if (iLogined == 0)
                    {

                        loginToolStripMenuItem.Enabled = true;
                    }
                    tsmCheckMail.Enabled = false;
                }
                else if (sWindCrntStatus == UserStatus.DISABLED.ToString())
                {
                    if (iLogined == 0)
                    {
                        loginToolStripMenuItem.Enabled = true;
                    }
                    exitToolStripMenuItem.Enabled = true;
                    tsmCheckMail.Enabled = false;
                }
                else if (sWindCrntStatus == UserStatus.NOTEXISTS.ToString())
                {
                    // Unlike the other states, NOTEXISTS enables Login regardless of iLogined.
                    loginToolStripMenuItem.Enabled = true;
                    tsmCheckMail.Enabled = false;
                }

                // iCheckMailDone is 0 while a manual check is running. Check Mail and Logout stay
                // disabled until AlertingMessages sets iCheckMailDone back to 1.
                if (iCheckMailDone == 0)
                {
                    tsmCheckMail.Enabled = false;
                    logoutToolStripMenuItem.Enabled = false;
                }
            }
            catch
            {
                //do nothing
            }
        }
        /// <summary>
        /// Elapsed time is measured from dtLastCheck on every tick. The comparison is strictly greater,
        /// so with iTimeIntvl = 30 a check runs on the first tick after 30 minutes have passed
        /// since the last one.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            sTimeNow = System.DateTime.Now.TimeOfDay.ToString();
            DateTime n = Convert.ToDateTime(sTimeNow);
            // Elapsed time is measured with the same round trip through text as in StartTimer.
            td = n - dtLastCheck;
            if (this.TimerStatus=="starting")
            {
                if (td.TotalSeconds > dStart)
                {
                    this.TimerStatus = "showing";
                }
            }
            else if (this.TimerStatus == "showing")
            {
                if (td.TotalMinutes > iTimeIntvl)
                {
                    if (iCheckMailOn == 1)
                    {
                        // Hiding and showing the icon again adds it back to the tray before the
                        // check runs.
                        notifyIcon1.Visible = false;
                        notifyIcon1.Visible = true;
                    }
                    // Cleared here so that an automatic check with no mail shows no message box.
                    isCheckMailClicked = false;
                    AlertingMessages();
                    // Resetting dtLastCheck to now restarts the interval, so the next check waits
                    // another full iTimeIntvl minutes.
                    dtLastCheck = System.DateTime.Now;
                }
            }
        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
            this.timer1.Stop();
            // The icon is disposed as well so that it leaves the tray when the form closes.
            this.notifyIcon1.Dispose();
        }

        private void logoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // LogOff makes the menu offer Login and lets a double-click show the form.
            sWindCrntStatus = WindLoginStatus.LogOff.ToString();
            // Stopping the timer ends automatic checks until a new login calls StartTimer.
            this.timer1.Stop();
            if (objNoti != null)
            {
                // The reference is kept; AlertingMessages replaces it when it finds the window
                // disposed.
                objNoti.Close();
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("icon32")));
        }

        private void loginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes 1 on the first fetch after logging in again, as at startup.
            iCheckMailOn = 1;
            iLogined = 1;
            ShowLogin();
        }

        private void tsmCheckMail_Click(object sender, EventArgs e)
        {
            iCheckMailOn = 1;
            // These flags are set before the call, so Check Mail and Logout stay disabled until
            // AlertingMessages resets iCheckMailDone on every path.
            iCheckMailDone = 0;
            isCheckMailClicked = true;
            tsmCheckMail.Enabled = false;
            AlertingMessages();
        }
    }
}
