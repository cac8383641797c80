/*
 * Tests for the login, alert-status, integration and mail rules, each on a database rebuilt by
 * FreshDatabase with the setup SQL it is given. clsDB checks are packed into slash-joined strings
 * so that one assertion covers every output, including ref values left at their starting values.
 * Form tests go through Run, which works through the scripted responses such as Login and Answer
 * in order and returns the texts of the windows shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Shared;
using Xunit;
using static WIND.Tests.Harness;

namespace WIND.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Rebuilds the database, asserts IsWindUser returns true, then joins error text, resolved
        /// login, interval and Tools.LoginName. For example, "NOT A WIND USER//-1/" means both ref
        /// values and the tools' name kept their starting values.
        /// </summary>
        private static string WindUser(string sLoginName, params string[] sSetup)
        {
            FreshDatabase(sSetup);
            Tools oTools;
            clsDB objDb = Connect(out oTools);
            // -1 marks an interval the call did not set.
            int iInterval = -1;
            string sWindLoginName = string.Empty, sErr = string.Empty;
            Assert.True(objDb.IsWindUser(ref iInterval, ref oTools, sLoginName, ref sWindLoginName, ref sErr));
            return sErr + "/" + sWindLoginName + "/" + iInterval + "/" + oTools.LoginName;
        }

        [Fact]
        public void IsWindUser_GivesTheStatusOfTheCurrentAccountsUser()
        {
            // An empty name resolves to the known account, just as "admin" does.
            Assert.Equal("SUCCESS/admin/1/admin", WindUser("", KnownAccount("admin")));
            Assert.Equal("SUCCESS/admin/1/admin", WindUser("admin", KnownAccount("admin")));
            Assert.Equal("NOT A WIND USER//-1/", WindUser("other", KnownAccount("admin")));
            Assert.Equal("NOT A WIND USER//-1/", WindUser(""));
            // Both disabled states still set Tools.LoginName but leave the interval at -1; only
            // the message tells them apart.
            Assert.Equal("DISABLED//-1/admin", WindUser("", KnownAccount("admin"), "UPDATE USER_MSTR SET WIND_ENABLED = 0"));
            Assert.Equal("WrenchDISABLED//-1/admin", WindUser("", KnownAccount("admin"), "UPDATE USER_MSTR SET USERDISABLED = 1"));
        }

        [Fact]
        public void GetUserID_ChecksTheEncryptedPasswordAndGivesTheAlertStatus()
        {
            // Both users copy the admin password, so wind123 works for them. The checks below
            // expect interval 5 for 'gone' and 30 for 'off', which has NULL in that position.
            FreshDatabase("INSERT INTO USER_MSTR SELECT 'off', PASSWORD, NULL, 0, 0 FROM USER_MSTR",
                "INSERT INTO USER_MSTR SELECT 'gone', PASSWORD, 5, 1, 1 FROM USER_MSTR WHERE LOGIN_NAME = 'admin'");
            Tools oTools;
            clsDB objDb = Connect(out oTools);
            Func<string, string, string> check = (sName, sPassword) =>
            {
                int iInterval = -1;
                string sErr = string.Empty;
                return objDb.getUserID(sName, sPassword, ref iInterval, ref sErr) + "/" + sErr + "/" + iInterval;
            };
            Assert.Equal("True/ENABLED/1", check("admin", "wind123"));
            Assert.Equal("True/DISABLED/30", check("off", "wind123"));
            Assert.Equal("True/WrenchDISABLED/5", check("gone", "wind123"));
            // A wrong password gives False and leaves the error and interval untouched.
            Assert.Equal("False//-1", check("admin", "wind12"));
        }

        [Fact]
        public void IsWindIntegrated_IsOneZeroOrMinusOne_AndSetsErrorLogging()
        {
            // Each case rebuilds the database, so a dropped table does not carry into later tests.
            Func<string, string> check = sSetup =>
            {
                FreshDatabase(sSetup);
                Tools oTools;
                clsDB objDb = Connect(out oTools);
                string sErr = string.Empty;
                return objDb.isWindIntegratedInENT(ref sErr) + "/" + oTools.IsLoggERROR;
            };
            Assert.Equal("1/True", check("UPDATE SYS_CONFIG SET ENABLE_ERR_LOG = 1"));
            Assert.Equal("0/False", check("UPDATE CONFIG_INTEGRATION SET INTEGRATE_WIND = 0"));
            // A missing row and a missing table both give -1 rather than an exception.
            Assert.Equal("-1/False", check("DELETE FROM CONFIG_INTEGRATION"));
            Assert.Equal("-1/False", check("DROP TABLE CONFIG_INTEGRATION"));
        }

        [Fact]
        public void LoginFile_RemembersThePasswordEncryptedOnlyWhenAsked()
        {
            FreshDatabase();
            Tools oTools;
            clsDB objDb = Connect(out oTools);
            List<string> sRead = new List<string>();
            Run(() =>
            {
                // Writes the login file once with remember on and once with it off. Each time, a
                // fresh startWIND reads the file back.
                foreach (bool bRemember in new[] { true, false })
                {
                    int iLoginSuccess = -1;
                    startWIND oFirst = new startWIND(ref iLoginSuccess, ref oTools, ref objDb);
                    oFirst.Controls["txtUserName"].Text = "admin";
                    oFirst.Controls["txtPwd"].Text = "wind123";
                    ((CheckBox)oFirst.Controls["chkRembr"]).Checked = bRemember;
                    oFirst.writeLoginInfoXML();
                    // False is expected in both rounds, so the password never appears as plain
                    // text in the file.
                    sRead.Add(File.ReadAllText(Path.Combine(Home, "UserLoginInfo.xml")).Contains("wind123").ToString());
                    startWIND oNext = new startWIND(ref iLoginSuccess, ref oTools, ref objDb);
                    sRead.Add(oNext.Controls["txtUserName"].Text + "/" + oNext.Controls["txtPwd"].Text + "/" + ((CheckBox)oNext.Controls["chkRembr"]).Checked);
                }
            });
            // Only the remembered round restores the name, password and checkbox; the other leaves
            // all three blank.
            Assert.Equal(new[] { "False", "admin/wind123/True", "False", "//False" }, sRead);
        }

        [Fact]
        public void GetMailDetails_CheckMailTakesAllUnreadMail_TheTimerOnlyMailNotPoppedUp()
        {
            // Mail 1 is already popped up, mail 2 is read by its recipient, and mail 4 goes only
            // to 'other'.
            FreshDatabase("UPDATE MAIL_BOX SET POP_STATUS = 1 WHERE MAIL_ID = 1", "UPDATE MAIL_RECIPIENTS SET MAIL_STATUS = 1 WHERE MAIL_ID = 2",
                "INSERT INTO MAIL_BOX VALUES (4, 'planner', '2026-12-04 08:00:00', 'High', 'Other work', '', NULL, NULL, NULL, 0)",
                "INSERT INTO MAIL_RECIPIENTS VALUES (4, 'other', 0)");
            Tools oTools;
            clsDB objDb = Connect(out oTools);
            oTools.LoginName = "admin";
            Func<int, string> mailIds = iCheckMail =>
            {
                DataSet dsAlert = null;
                string sErr = string.Empty;
                Assert.Equal(1, objDb.getMailDetails(oTools.LoginName, ref dsAlert, iCheckMail, ref sErr));
                // Sorted so that row order from the query does not matter.
                return string.Join(",", dsAlert.Tables[0].Rows.Cast<DataRow>().Select(r => r["MAIL_ID"].ToString()).OrderBy(s => s));
            };
            // Check mode (1) drops only read mail and other users' mail. Timer mode (-1) also
            // drops mail 1, which has already popped up.
            Assert.Equal("1,3", mailIds(1));
            Assert.Equal("3", mailIds(-1));
        }

        [Fact]
        public void NoticeWindow_MarksASingleMailPoppedUp()
        {
            // Only mail 2 stays unread, so the notice shows just that one. Afterwards only its
            // POP_STATUS becomes 1.
            FreshDatabase("UPDATE MAIL_RECIPIENTS SET MAIL_STATUS = 1 WHERE MAIL_ID <> 2");
            ShowNotice(oNotice => { });
            Assert.Equal("0,1,0", Value("SELECT GROUP_CONCAT(POP_STATUS) FROM MAIL_BOX"));
        }

        [Fact]
        public void Start_DisabledAlertsEnabledOnYes_ThenTheUsersMailComesUp()
        {
            FreshDatabase(KnownAccount("admin"), "UPDATE USER_MSTR SET WIND_ENABLED = 0");
            string[] sSubjects = null;
            // Yes answers the prompt about disabled alerts, and it is the only text shown.
            List<string> texts = Run(() => { Start(); sSubjects = NoticeSubjects(); }, Answer(DialogResult.Yes));
            Assert.StartsWith("Wind Alerts are disabled for this user", texts.Single());
            Assert.Equal("1", Value("SELECT WIND_ENABLED FROM USER_MSTR"));
            // Once enabled, the notice lists every subject in JobTests.AllSubjects.
            Assert.Equal(JobTests.AllSubjects, sSubjects);
        }

        [Fact]
        public void Start_DeclinedAlertsOrADisabledUserEndTheProgram()
        {
            bool bEnded = false;
            FreshDatabase(KnownAccount("admin"), "UPDATE USER_MSTR SET WIND_ENABLED = 0");
            // Answering No disposes the start form and leaves the flag at 0.
            Run(() => bEnded = Start().IsDisposed, Answer(DialogResult.No));
            Assert.True(bEnded);
            Assert.Equal("0", Value("SELECT WIND_ENABLED FROM USER_MSTR"));

            FreshDatabase(KnownAccount("admin"), "UPDATE USER_MSTR SET USERDISABLED = 1");
            // A disabled user gets one message and no prompt.
            Assert.Equal(new[] { "Current user is disabled in Wrench." }, Run(() => bEnded = Start().IsDisposed));
            Assert.True(bEnded);
        }

        [Fact]
        public void LoginDialog_WarnsOfAnEmptyNameAndAWrongPassword()
        {
            FreshDatabase();
            string[] sSubjects = null;
            // Responses are used in order: each failed Login is followed by an OK on its warning,
            // and the login dialog then reopens.
            List<string> texts = Run(() => { Start(); sSubjects = NoticeSubjects(); },
                Login("", "wind123"), Answer(DialogResult.OK), Login("admin", "wind12"), Answer(DialogResult.OK), Login("admin", "wind123"));
            Assert.Equal(new[] { "WIND LOGIN", "Enter a valid WIND username.", "WIND LOGIN", "Username and password \r\ndoes not match.", "WIND LOGIN" }, texts);
            Assert.Equal(JobTests.AllSubjects, sSubjects);
        }

        [Fact]
        public void LoginDialog_EnablesDisabledAlertsOnYes_ADisabledUserOrExitEndsTheProgram()
        {
            bool bEnded = false;
            FreshDatabase("UPDATE USER_MSTR SET WIND_ENABLED = 0");
            // Two texts: the login dialog and the enable prompt.
            Assert.Equal(2, Run(() => bEnded = Start().IsDisposed, Login("admin", "wind123"), Answer(DialogResult.Yes)).Count);
            Assert.False(bEnded);
            Assert.Equal("1", Value("SELECT WIND_ENABLED FROM USER_MSTR"));

            // Through Program.Main: Run fails unless its Application.Run returns.
            FreshDatabase("UPDATE USER_MSTR SET USERDISABLED = 1");
            Assert.Equal(new[] { "WIND LOGIN", "Current user is disabled in Wrench." }, Run(JobTests.Main, Login("admin", "wind123")));

            FreshDatabase();
            // Clicking Exit on the login dialog disposes the start form.
            Run(() => bEnded = Start().IsDisposed, f => ((Button)f.Controls["btnExit"]).PerformClick());
            Assert.True(bEnded);
        }
    }
}
