using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Shared;
using Xunit;
using static WIND.Tests.Harness;

namespace WIND.Tests
{
    /// <summary>
    /// One test a job, through the program's own classes joined as the program joins them.
    /// </summary>
    public class JobTests
    {
        public static readonly string[] AllSubjects = { "Weekly plan", "Spare parts arrived", "Work order 1042 assigned" };

        internal static void Main()
        {
            typeof(FrmMain).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        }

        private static bool LockedElsewhere()
        {
            using (FileStream oStream = new FileStream(Path.Combine(Path.GetTempPath(), "TEST.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                try
                {
                    oStream.Lock(0, 1);
                    oStream.Unlock(0, 1);
                    return false;
                }
                catch (IOException)
                {
                    return true;
                }
            }
        }

        [Fact]
        public void Start_RefusesWithoutTheComponentDllsAndBesideARunningCopy()
        {
            FreshDatabase();
            string sDll = Path.Combine(Home, "Interop.IWshRuntimeLibrary.dll");
            File.Move(sDll, sDll + ".away");
            try
            {
                Assert.Equal(new[] { "Component dlls missing." }, Run(Main));
            }
            finally
            {
                File.Move(sDll + ".away", sDll);
            }

            Process oFirst = Process.Start(new ProcessStartInfo("mono", "WIND.exe") { WorkingDirectory = Home, UseShellExecute = false });
            try
            {
                Assert.True(Until(LockedElsewhere), "The first copy did not start.");
                Assert.Equal(new[] { "Application is alreay running." }, Run(Main));
            }
            finally
            {
                oFirst.Kill();
                oFirst.WaitForExit();
            }
        }

        [Fact]
        public void Configuration_IsRead_AMissingFileOrSettingIsReportedAndEndsTheProgram()
        {
            FreshDatabase();
            Tools oTools;
            Connect(out oTools);
            Assert.Equal("WIND.db", oTools.ServerURL);
            Assert.Equal("", oTools.ProxyURL);
            Assert.Equal(1, oTools.LocalServerID);

            string sConfig = Path.Combine(Home, "WrenchConfig.xml");
            string sKept = File.ReadAllText(sConfig);
            try
            {
                // Run fails unless Program.Main's Application.Run returns.
                File.Delete(sConfig);
                Assert.Equal(new[] { "Configuration file is missing" }, Run(Main));
                File.WriteAllText(sConfig, sKept.Replace("SERVER_URL", "OTHER_URL"));
                Assert.Equal(new[] { "Configuration URL is missing" }, Run(Main));
                File.WriteAllText(sConfig, sKept.Replace("f3op0ARAp3N6cfapU/bmyw==", ""));
                Assert.Equal(new[] { "Invalid target server specified in configuration file.  Please contact your administor" }, Run(Main));
            }
            finally
            {
                File.WriteAllText(sConfig, sKept);
            }
        }

        [Fact]
        public void ServerCheck_TheProgramEndsWhereWindIsNotIntegrated()
        {
            FreshDatabase("UPDATE CONFIG_INTEGRATION SET INTEGRATE_WIND = 0");
            bool bEnded = false;
            Assert.Equal(new[] { "Wind is not installed in your server. Please integrate Wind with your server and try again." },
                Run(() => bEnded = Start().IsDisposed));
            Assert.True(bEnded);
        }

        [Fact]
        public void AutomaticSignIn_AKnownAccountGetsItsMailWithoutTheLoginDialog()
        {
            FreshDatabase(KnownAccount("admin"));
            string[] sSubjects = null;
            Assert.Empty(Run(() => { Start(); sSubjects = NoticeSubjects(); }));
            Assert.Equal(AllSubjects, sSubjects);
        }

        [Fact]
        public void LoginDialog_SignsInAnUnknownAccountsUser()
        {
            FreshDatabase();
            string[] sSubjects = null;
            Assert.Equal(new[] { "WIND LOGIN" }, Run(() => { Start(); sSubjects = NoticeSubjects(); }, Login("admin", "wind123")));
            Assert.Equal(AllSubjects, sSubjects);

            // The dialog made with a login name reads its own settings; its timer stops and starts
            // as asked.
            startWIND oDialog = null;
            string sTimer = null;
            Run(() =>
            {
                oDialog = new startWIND("admin");
                Timer oTimer = (Timer)typeof(startWIND).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oDialog);
                oDialog.ChangeTimerStatus("start");
                sTimer = oTimer.Enabled + "/";
                oDialog.ChangeTimerStatus("stop");
                sTimer += oTimer.Enabled;
                oDialog.ShowDialog();
            }, Login("admin", "wind123"));
            Assert.Equal("True/False", sTimer);
            Assert.Equal(1, oDialog.iLoginSuccess);
            Assert.Equal("admin", oDialog.sWindLoginName);
        }

        [Fact]
        public void TimedAlerts_LaterChecksShowOnlyTheMailNotYetPoppedUp()
        {
            FreshDatabase(KnownAccount("admin"));
            string[] sFirst = null, sSecond = null;
            bool bShownWhileStopped = true;
            Run(() =>
            {
                FrmMain fm = Start();
                // Later checks wait the interval that the first check reads from the server.
                Sql("UPDATE USER_MSTR SET ALERT_INTERVAL = 0");
                sFirst = NoticeSubjects();
                fm.ChangeTimerStatus("stop");
                Sql("INSERT INTO MAIL_BOX VALUES (4, 'planner', '2026-12-04 08:00:00', 'High', 'Work order 1043 assigned', 'Check valve V-2.', 1, 1043, 0, 0)");
                Sql("INSERT INTO MAIL_RECIPIENTS VALUES (4, 'admin', 0)");
                bShownWhileStopped = Until(() => Application.OpenForms.OfType<Notification>().Any(n => n.Visible), 2);
                fm.ChangeTimerStatus("start");
                sSecond = NoticeSubjects();
            });
            Assert.Equal(AllSubjects, sFirst);
            Assert.False(bShownWhileStopped);
            Assert.Equal(new[] { "Work order 1043 assigned" }, sSecond);
        }

        [Fact]
        public void NoticeWindow_MarksItsMailsPoppedUpAndAnOpenedMailRead()
        {
            FreshDatabase();
            string sMessage = null;
            ShowNotice(oNotice =>
            {
                OpenMail(oNotice, 2);
                sMessage = oNotice.Controls["txtMessage"].Text;
            });
            Assert.Equal("Please inspect pump P-7 today.", sMessage);
            Assert.Equal("1,1,1", Value("SELECT GROUP_CONCAT(POP_STATUS) FROM MAIL_BOX"));
            Assert.Equal("1", Value("SELECT GROUP_CONCAT(MAIL_ID) FROM MAIL_RECIPIENTS WHERE MAIL_STATUS = 1"));
        }

        [Fact]
        public void TrayMenu_ChecksMailLogsOutAndInAndExits()
        {
            FreshDatabase(KnownAccount("admin"));
            string sSignedIn = null, sLoggedOut = null, sSignedInAgain = null;
            string[] sChecked = null;
            bool bExited = false;
            List<string> texts = Run(() =>
            {
                FrmMain fm = Start();
                NoticeSubjects();
                sSignedIn = MenuState(fm);
                Click(fm, "Check Mail");
                sChecked = NoticeSubjects();
                Sql("UPDATE MAIL_RECIPIENTS SET MAIL_STATUS = 1");
                Click(fm, "Check Mail");
                Click(fm, "Logout");
                sLoggedOut = MenuState(fm);
                Click(fm, "Login");
                sSignedInAgain = MenuState(fm);
                Click(fm, "Exit");
                bExited = Until(() => fm.IsDisposed, 5);
            }, Answer(DialogResult.OK), Login("admin", "wind123"));
            Assert.Equal(new[] { "Check Mails completed. There are no new mails available.", "WIND LOGIN" }, texts);
            Assert.Equal("Check Mail,Logout,Exit", sSignedIn);
            Assert.Equal(AllSubjects, sChecked);
            Assert.Equal("Login,Exit", sLoggedOut);
            Assert.Equal("Check Mail,Logout,Exit", sSignedInAgain);
            Assert.True(bExited);
        }

        [Fact]
        public void ErrorLog_AFailedCheckIsLoggedWhenLoggingIsOn()
        {
            FreshDatabase(KnownAccount("admin"), "UPDATE SYS_CONFIG SET ENABLE_ERR_LOG = 1");
            Run(() =>
            {
                FrmMain fm = Start();
                NoticeSubjects();
                Sql("DROP TABLE MAIL_BOX");
                Click(fm, "Check Mail");
            });
            Assert.Contains("no such table: MAIL_BOX", File.ReadAllText(Path.Combine(Home, "ErrorLog.txt")));
        }
    }
}
