/*
 * Reads and updates user and mail records for the WIND client through a Tools object, and loads
 * its startup settings from WrenchConfig.xml. Each query method builds SQL text into the shared
 * sSql array and passes it to oTools.GetData or oTools.ExecuteSQL. The shared array is cleared in
 * a finally block. Login checks (IsWindUser, getUserID) write the matched login into
 * oTools.LoginName, which getMailDetails and UpdateMailREAD later use to pick the current user's
 * rows. A caught exception is handed to oTools.ErrorLog, the message goes back through an error
 * string, and the method returns a failure value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Shared;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using System.Security.Principal;
namespace WIND
{
    /// <summary>
    /// Wraps the WIND data calls; every query method except OpenConfig needs oTools to be set
    /// through the Tools constructor.
    /// </summary>
    public class clsDB
    {
        /// <summary>
        /// Tools instance that runs the queries, holds LoginName and writes the error log.
        /// </summary>
        Tools oTools;
        /// <summary>
        /// Statement array for the current call; each method replaces it and sets it back to null
        /// in finally, so overlapping calls on one instance would see each other's arrays.
        /// </summary>
        string[] sSql;
        /// <summary>
        /// Per-statement status array that ExecuteSQL fills, reset the same way as sSql.
        /// </summary>
        string[] sStatus;
        /// <summary>
        /// Static, so the login name stored by IsWindUser or getUserID is shared by every clsDB
        /// instance.
        /// </summary>
        static string WrenchLoginName=string.Empty;
        
        /// <summary>
        /// Receives ExecuteSQL errors in the update methods that take no error parameter; methods
        /// with a ref sErr parameter use that parameter instead.
        /// </summary>
        string sErr = string.Empty;

        /// <summary>
        /// Keeps the caller's Tools object so later queries run on the same connection settings and
        /// LoginName.
        /// </summary>
        public clsDB(ref Tools roTools)
        {
            oTools = roTools;
        }
        /// <summary>
        /// Leaves oTools null, so an instance made this way can't run the query methods.
        /// </summary>
        public clsDB()
        {
        }
        /// <summary>
        /// Loads mail for oTools.LoginName plus that user's alert interval as two statements in one
        /// GetData call, and returns GetData's code, or -1 if an exception occurs first. Here sErr
        /// is the ref parameter, not the field.
        /// </summary>
        public int getMailDetails(string sLoginNameWrench,ref DataSet oDsMailDetails, int iCheckMail,  ref string sErr)
        {
            sErr = string.Empty;
             
           
            int iRetVal = -1;
            try
            {
                 oDsMailDetails = new DataSet();

                sSql = new string[2];
                sSql[0] = string.Empty;

                // A value of 1 asks for every unread mail (MAIL_STATUS=0), newest first. Any other
                // value also limits the result to mails whose POP_STATUS is still 0, in no set
                // order.
                if (iCheckMail == 1)
                {
                    // Style 106 in CONVERT gives the date as day, short month name and year.
                    // ISNULL turns missing object fields into 0, so readers of the DataSet don't
                    // meet DBNull there.
                    sSql[0] = "*, SELECT MAIL_BOX.MAIL_FROM ,CONVERT(VARCHAR(25),DATE_SENT,106) AS DATE, MAIL_BOX.PRIORITY, MAIL_BOX.SUBJECT"
                       + " ,MAIL_BOX.MESSAGE, MAIL_RECIPIENTS.MAIL_ID, ISNULL(MAIL_BOX.OBJECT_TYPE,0) AS OBJECT_TYPE"
                       + ",ISNULL(MAIL_BOX.OBJECT_ID,0) AS OBJECT_ID,ISNULL(MAIL_BOX.FROM_WS,0) AS FROM_WS, MAIL_RECIPIENTS.MAIL_STATUS"
                       + " FROM MAIL_RECIPIENTS INNER JOIN MAIL_BOX ON " + " MAIL_RECIPIENTS.MAIL_ID = MAIL_BOX.MAIL_ID " + " WHERE MAIL_RECIPIENTS.MAIL_STATUS=0" + " "
                       + " AND MAIL_RECIPIENTS.MAIL_TO = '" + oTools.CompileSQL(oTools.LoginName) + "' ORDER BY DATE_SENT DESC";
                }
                else
                {
                    sSql[0] = "*, SELECT MAIL_BOX.MAIL_FROM ,CONVERT(VARCHAR(25),DATE_SENT,106) AS DATE, MAIL_BOX.PRIORITY, MAIL_BOX.SUBJECT"
                       + " ,MAIL_BOX.MESSAGE, MAIL_RECIPIENTS.MAIL_ID, ISNULL(MAIL_BOX.OBJECT_TYPE,0) AS OBJECT_TYPE"
                       +",ISNULL(MAIL_BOX.OBJECT_ID,0) AS OBJECT_ID,ISNULL(MAIL_BOX.FROM_WS,0) AS FROM_WS, MAIL_RECIPIENTS.MAIL_STATUS"
                       + " FROM MAIL_RECIPIENTS INNER JOIN MAIL_BOX ON " + " MAIL_RECIPIENTS.MAIL_ID = MAIL_BOX.MAIL_ID " + " WHERE MAIL_BOX.POP_STATUS=0" + " "
                       + " AND (MAIL_RECIPIENTS.MAIL_STATUS=0)" + " AND (MAIL_RECIPIENTS.MAIL_TO = '" + oTools.CompileSQL(oTools.LoginName) + "')";
                }

                // A missing ALERT_INTERVAL comes back as 30.
                sSql[1] = "*,SELECT ISNULL(ALERT_INTERVAL,30)AS ALERT_INTERVAL FROM USER_MSTR WHERE LOGIN_NAME='" + oTools.CompileSQL(oTools.LoginName) + "'";

                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsMailDetails, ref sErr);

             return iRetVal;

            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                sErr = ex.Message;
                return iRetVal;
            }
            finally
            {
                sSql = null;
            }
        }
        /// <summary>
        /// Fills the Windows user name without its domain prefix, the domain name and the MAC id
        /// from Tools, and returns 1, or -1 with the message in sErrs.
        /// </summary>
        public int getWindowsLoginUserAndDomain(ref string sCurrentWindowsLoginee, ref string sDomainName, ref string sMacId, ref string sErrs)
        {
            string sCurrentWindowsLogin = "Windows";
          
            sErrs = string.Empty;
            try
            {
                sCurrentWindowsLogin = WindowsIdentity.GetCurrent().Name.ToUpper();
                sCurrentWindowsLoginee = sCurrentWindowsLogin.Substring(sCurrentWindowsLogin.IndexOf("\\") + 1);
                sDomainName = Environment.UserDomainName;
                sMacId = oTools.GetMAC_ID();
                return 1;
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                sErrs = ex.Message;
                return -1;
            }
            finally
            {
                sCurrentWindowsLogin = string.Empty;
            }
        }
        /// <summary>
        /// This method used to find whether the user is WIND user or not
        /// </summary>
        public bool IsWindUser(ref int iInterval, ref Tools roTools,string  sWrnchLoginName, ref string sWindLoginName, ref string sErr)
        {
            DataSet oDs = null;
            int iRetVal = -1;
            sErr = string.Empty;
            string sCurrentWindowsLoginee = string.Empty,sDomainName=string.Empty,sMacID=string.Empty;
            iRetVal = getWindowsLoginUserAndDomain(ref sCurrentWindowsLoginee, ref sDomainName, ref sMacID, ref sErr);
            if (iRetVal == -1)
                throw new Exception(sErr);
            try
            {
                sSql = new string[1];
                oDs=new DataSet();
                // A non-empty WIND login name narrows the match to that login. Without one, any
                // login linked to this Windows user matches.
                if (sWrnchLoginName.Length > 0)
                {
                    // The UNION accepts a DOMAIN_MACID equal to either the domain name or the MAC
                    // id. ALERT_INTERVAL defaults to 1 here, while the other queries default it to
                    // 30.
                    sSql[0] = "*,SELECT UM.LOGIN_NAME,ISNULL(UM.ALERT_INTERVAL,1)AS ALERT_INTERVAL,ISNULL(UM.WIND_ENABLED,0)AS WIND_ENABLED,UM.USERDISABLED "
                     + "FROM USER_MSTR UM INNER JOIN USER_AUTHENTICATION_DETAILS UAM ON UM.LOGIN_NAME=UAM.LOGIN_NAME "
                      + "WHERE UAM.WINDOWS_USER_NAME='" + roTools.CompileSQL(sCurrentWindowsLoginee) + "' AND UAM.DOMAIN_MACID='" + roTools.CompileSQL(sDomainName) + "' AND UAM.LOGIN_NAME='"+roTools.CompileSQL(sWrnchLoginName)+"'"
                       + " UNION SELECT UM.LOGIN_NAME,ISNULL(UM.ALERT_INTERVAL,1)AS ALERT_INTERVAL,ISNULL(UM.WIND_ENABLED,0)AS WIND_ENABLED,UM.USERDISABLED "
                     + "FROM USER_MSTR UM INNER JOIN USER_AUTHENTICATION_DETAILS UAM ON UM.LOGIN_NAME=UAM.LOGIN_NAME "
                      + "WHERE UAM.WINDOWS_USER_NAME='" + roTools.CompileSQL(sCurrentWindowsLoginee) + "' AND UAM.DOMAIN_MACID='" + roTools.CompileSQL(sMacID) + "' AND UAM.LOGIN_NAME='"+roTools.CompileSQL(sWrnchLoginName)+"'"; 
                }
                else
                {
                    sSql[0] = "*,SELECT UM.LOGIN_NAME,ISNULL(UM.ALERT_INTERVAL,1)AS ALERT_INTERVAL,ISNULL(UM.WIND_ENABLED,0)AS WIND_ENABLED,UM.USERDISABLED "
                      + "FROM USER_MSTR UM INNER JOIN USER_AUTHENTICATION_DETAILS UAM ON UM.LOGIN_NAME=UAM.LOGIN_NAME "
                       + "WHERE UAM.WINDOWS_USER_NAME='" + roTools.CompileSQL(sCurrentWindowsLoginee) + "' AND UAM.DOMAIN_MACID='" + roTools.CompileSQL(sDomainName) + "'"
                     + " UNION SELECT UM.LOGIN_NAME,ISNULL(UM.ALERT_INTERVAL,1)AS ALERT_INTERVAL,ISNULL(UM.WIND_ENABLED,0)AS WIND_ENABLED,UM.USERDISABLED "
                      + "FROM USER_MSTR UM INNER JOIN USER_AUTHENTICATION_DETAILS UAM ON UM.LOGIN_NAME=UAM.LOGIN_NAME "
                       + "WHERE UAM.WINDOWS_USER_NAME='" + roTools.CompileSQL(sCurrentWindowsLoginee) + "' AND UAM.DOMAIN_MACID='" + roTools.CompileSQL(sMacID) + "'";
                }
                iRetVal = roTools.GetData(roTools.Native, sSql, ref oDs, ref sErr);
                if (iRetVal == 1)
                {
                    // Only the first row is read, even when several logins match.
                    if ((oDs != null) && (!(oDs.Tables.Count <= 0)) && (!(oDs.Tables[0].Rows.Count <= 0)))
                    {
                        // LoginName is set before the enabled checks, so it changes even when the
                        // user turns out to be disabled.
                        oTools.LoginName = oDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                        //wind user
                        if (Convert.ToInt16(oDs.Tables[0].Rows[0]["USERDISABLED"].ToString()) == 1)
                        {
                            sErr = "WrenchDISABLED";
                            return true;
                        }
                        else if (Convert.ToInt16(oDs.Tables[0].Rows[0]["WIND_ENABLED"].ToString()) == 0)
                        {
                            sErr = "DISABLED";
                            return true;
                        }
                        else
                        {


                            WrenchLoginName = oDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                            // The interval and WIND login name are set only on the success path.
                            // On every other outcome the ref values stay as the caller passed
                            // them.
                            iInterval = Int32.Parse(oDs.Tables[0].Rows[0]["ALERT_INTERVAL"].ToString());
                            sWindLoginName = oDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                            sErr = "SUCCESS";
                            
                            return true;
                        }
                    }
                    else
                    {
                        sErr = "NOT A WIND USER";
                        return true;
                    }
                }
                else
                {
                    return false;
                }
                
            }
            catch (Exception Ex)
            {
                sErr = Ex.Message;
                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                return false;
            }
            finally
            {
                sSql = null;
                oDs = null;
                iRetVal = -1;
                sCurrentWindowsLoginee = string.Empty;
                sDomainName = string.Empty;
            }
        }

        /// <summary>
        /// Sets POP_STATUS to 1 for one mail so the non-1 branch of getMailDetails no longer
        /// returns it. Returns true only when ExecuteSQL returns 1.
        /// </summary>
        public bool UpdatePOPupStatus(int MailID)
        {
            try
            {
                sSql = new string[1];
                sStatus = new string[1];
                sSql[0] = "UPDATE MAIL_BOX SET POP_STATUS=1 WHERE MAIL_ID=" + MailID + " ";
                if (oTools.ExecuteSQL(oTools.Native ,sSql, ref sStatus ,ref sErr) == 1)
                 return true;
                return false;
            }
            catch (Exception Ex)
            {
                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                return false;
            }
            finally
            {
                sSql = null;
                sStatus = null;
            }
        }
        /// <summary>
        /// Bulk form of UpdatePOPupStatus for a comma-separated list of ids.
        /// </summary>
        public bool UpdatePOPupStatusBulk(string sMailIds)
        {
            try
            {
                // Only digits, commas and spaces may pass, so "12, 15,20" goes through while "12a"
                // returns false before any SQL is built. A null list is checked as empty.
                foreach (char cId in (sMailIds ?? string.Empty))
                    if (!char.IsDigit(cId) && cId != ',' && cId != ' ')
                        return false;
                sSql = new string[1];
                sStatus = new string[1];
                sSql[0] = "UPDATE MAIL_BOX SET POP_STATUS=1 WHERE MAIL_ID in(" + sMailIds + " )";
                if (oTools.ExecuteSQL(oTools.Native, sSql, ref sStatus, ref sErr) == 1)
                    return true;
                return false;
            }
            catch (Exception Ex)
            {
                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                return false;
            }
            finally
            {
                sSql = null;
                sStatus = null;
            }
        }

        /// <summary>
        /// Marks a mail as read for the current oTools.LoginName only, so other recipients of the
        /// same mail keep their MAIL_STATUS.
        /// </summary>
        public bool UpdateMailREAD(int mailid, ref string sErr)
        {
            string sCurrentWindowsLoginee = string.Empty, sDomainName = string.Empty,sMacID=string.Empty;
            sErr = string.Empty;
            int iRetVal = -1;
            bool bUpdated = false;
            try
            {
                // If the Windows identity can't be read, false is returned before any update runs.
                iRetVal = getWindowsLoginUserAndDomain (ref sCurrentWindowsLoginee, ref sDomainName, ref sMacID , ref sErr);
                if (iRetVal == -1)
                    return bUpdated;
                sSql = new string[1];
                sStatus = new string[1];
                sSql[0] = "UPDATE MAIL_RECIPIENTS SET MAIL_STATUS=1 WHERE MAIL_ID=" + mailid + " AND MAIL_TO='" + oTools.CompileSQL(oTools.LoginName)  + "'";
                if (oTools.ExecuteSQL(oTools.Native , sSql, ref  sStatus ,ref sErr) == 1)
                    bUpdated = true;
                return bUpdated;
            }
            catch (Exception Ex)
            {
                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                return bUpdated;
            }
            finally
            {
                sSql = null;
            }
        }
        /// <summary>
        /// This method used to register or authenticate user
        /// </summary>
        /// <param name="winName">Wrench login id</param>
        /// <param name="pwd">Wrench password</param>
        /// <param name="iTimeInterval">Get original interval and return</param>
        public bool getUserID(string winName, string pwd, ref int iTimeInterval, ref string sErr)
        {
            DataSet oDS = null;
            bool bRetVal = false;
            string sOutString = string.Empty;
            try
            {
                // The password is compared in the form Encrypt_String produces. If that call
                // returns -1, pwd is compared as given.
                if (Cryptography.Encrypt_String(pwd, ref sOutString, ref sErr) != -1)
                    pwd = sOutString;
                sSql = new string[1];
                sSql[0] = "*,SELECT LOGIN_NAME,ISNULL(ALERT_INTERVAL,30)AS ALERT_INTERVAL,ISNULL(WIND_ENABLED,0)AS WIND_ENABLED,USERDISABLED FROM USER_MSTR"
                    + " WHERE LOGIN_NAME='" + oTools.CompileSQL(winName) + "' and isnull(PASSWORD,'')='" + oTools.CompileSQL(pwd) + "'";
                oDS = new DataSet();
                oTools.GetData(oTools.Native, sSql, ref  oDS, ref  sErr);
                if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                {
                    WrenchLoginName = oDS.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    oTools.LoginName = oDS.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    // iTimeInterval changes only when the column holds a non-empty value;
                    // otherwise the caller's value stays.
                    if (oDS.Tables[0].Rows[0]["ALERT_INTERVAL"] != DBNull.Value && oDS.Tables[0].Rows[0]["ALERT_INTERVAL"].ToString().Length > 0)
                        iTimeInterval = Convert.ToInt32(oDS.Tables[0].Rows[0]["ALERT_INTERVAL"].ToString());
                    
                   
                        if (Convert.ToInt16(oDS.Tables[0].Rows[0]["USERDISABLED"].ToString()) == 1)
                            sErr = "WrenchDISABLED";
                        else if (Convert.ToInt16(oDS.Tables[0].Rows[0]["WIND_ENABLED"].ToString()) == 0)
                            sErr = "DISABLED";
                        else
                            sErr = "ENABLED";
                    bRetVal = true;
                }

               
                return bRetVal;
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                return bRetVal;
            }
            finally
            {
                oDS = null;
                sSql = null;
            }
        }
        /// <returns>-1 for error,1 for integrate,0 for not integrate</returns>
        public int isWindIntegratedInENT(ref string sErr)
        {
            DataSet oDS = null;
            int iRetVal = -1;
            int iRet = -1;
            try
            {
                sSql = new string[2];
                sSql[0] = "*, SELECT INTEGRATE_WIND FROM CONFIG_INTEGRATION";
                sSql[1] = "*, SELECT ENABLE_ERR_LOG FROM SYS_CONFIG";
                oDS  = new DataSet();
                iRetVal = oTools.GetData(oTools.Native,sSql, ref oDS, ref sErr);
                // The not-installed message is preset whenever GetData left sErr empty, so sErr
                // can hold it even on a return of 1. Callers must go by the return value.
                if (sErr.Length <= 0)
                    sErr = "Wind is not installed in your server. Please integrate Wind with your server and try again.";
                if (iRetVal == 1)
                {
                    if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                    {

                        // IsLoggERROR changes only when the second table exists and has a
                        // non-blank value. "1" sets it to true; any other number sets it to false.
                        if ((oDS.Tables.Count == 2) && (oDS.Tables[1].Rows.Count > 0)
                            && (oDS.Tables[1].Rows[0]["ENABLE_ERR_LOG"] != DBNull.Value)
                            && (oDS.Tables[1].Rows[0]["ENABLE_ERR_LOG"].ToString().Trim().Length > 0))
                            oTools.IsLoggERROR = Convert.ToInt32(oDS.Tables[1].Rows[0]["ENABLE_ERR_LOG"].ToString().Trim()) == 1;

                        // Any INTEGRATE_WIND value other than 1 counts as not integrated (0). An
                        // empty first table gives -1, and a non-1 GetData code is returned
                        // unchanged.
                        if (Convert.ToInt16(oDS.Tables[0].Rows[0]["INTEGRATE_WIND"].ToString()) == 1)
                            iRet= 1;
                        else
                            iRet= 0;
                            
                    }
                    else
                        iRet= -1;
                    
                     
                }
                else
                    iRet= iRetVal;
                return iRet;

            }
            catch (Exception Ex)
            {
                sErr = Ex.ToString();
                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "CLSDB", "WIND");
                }
                catch { }
                // iRet is assigned only just before the return in the try, so an exception always
                // leaves it at -1 here.
                return iRet;
            }
            finally
            {
                oDS = null;
                iRetVal = -1;
             
                sSql = null;
            }
        }
        /// <summary>
        /// Turns WIND on for the login and sets ALERT_INTERVAL to 30, replacing any earlier
        /// interval. Returns 1 when ExecuteSQL returns 1, otherwise -1.
        /// </summary>
        public int EnableUserInWIND(string sLoginName, ref string sErr)
        {
            int iRetVal = -1;
            try
            {
                sSql = new string[1];
                sStatus = new string[1];
                sSql[0] = @"UPDATE USER_MSTR SET WIND_ENABLED=1,ALERT_INTERVAL=30 WHERE LOGIN_NAME='" + oTools.CompileSQL(sLoginName) + "'";
                if (oTools.ExecuteSQL(oTools.Native,sSql, ref sStatus, ref sErr) == 1)
                iRetVal = 1; 
                
                return iRetVal;
            }
            catch (Exception Ex)
            {
                sErr = Ex.ToString();
                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "CLSDB", "WIND");
                }
                catch { }
                return iRetVal;
            }
            finally
            {
               
                sStatus = null;
                sSql = null;
            }
        }

        /// <summary>
        /// Empty handler attached to roTools.CallLights in OpenConfig, so raising that event does
        /// nothing in this class.
        /// </summary>
        private void CallLights(object Sender, Tools.ToolsArgs e)
        {
        }
        /// <summary>
        /// Builds a new Tools, writes it into the caller's variable, and sets its application path,
        /// server URL, proxy settings and local server id from WrenchConfig.xml. When the file, the
        /// server entry or the decrypted server URL is missing, it shows a warning and asks the
        /// application to exit.
        /// </summary>
        public void OpenConfig(ref Tools roTools)
        {
            int iRet = -1;
            string sStatusText = "";
            string sConfigFile = "";
            string sOutValue = "";
            string sServer = "";
            string sProxy = "";
            string sProxyUserName = "";
            string sProxyPassword = "";
            string sProxyServer = "";
            string sProxyServerUserName = "";
            string sProxyServerPassword = "";


            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // The caller's variable now points to this new object; the oTools field of this
                // instance is not changed here.
                roTools = new Tools();
                roTools.ApplicationName = "WIND";

                //get app path
                string sServer1 = System.Windows.Forms.Application.StartupPath;
                sServer1.Remove(sServer1.Length - 6, 6);
                // The config file lookup below builds on ApplicationPath.
                roTools.ApplicationPath = sServer1;

                //get WrenchConfig.xml relative path
                sConfigFile = roTools.ApplicationPath;
                // A backslash is added only when the path lacks one, so "C:\App" and "C:\App\"
                // both give "C:\App\WrenchConfig.xml".
                if (!sConfigFile[sConfigFile.Length - 1].ToString().Equals(@"\"))
                    sConfigFile = sConfigFile + @"\";
                sConfigFile = sConfigFile + "WrenchConfig.xml";
                if (!File.Exists(sConfigFile))
                {
                    MessageBox.Show("Configuration file is missing", roTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    try
                    {
                        // Application.Exit only asks the message loops to close, so the return is
                        // what stops the rest of the setup.
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                        }
                        catch { }
                        System.Windows.Forms.Application.Exit();
                    }

                }
                roTools.CallLights += new Tools.DelegateCallLights(CallLights);
                //get target server name 
                iRet = Manager.ReadData("SERVER", "SERVER_URL", ref sServer, sConfigFile, ref sStatusText);
                if (iRet != 1)
                {
                    MessageBox.Show("Configuration URL is missing", roTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    try
                    {
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                        }
                        catch { }
                    }
                }
                // The return codes of the proxy reads are overwritten without being checked, so
                // missing proxy entries don't stop the setup.
                iRet = Manager.ReadData("SERVER", "PROXY_URL", ref sProxy, sConfigFile, ref sStatusText);
                iRet = Manager.ReadData("SERVER", "PROXY_USER_NAME", ref sProxyUserName, sConfigFile, ref sStatusText);
                iRet = Manager.ReadData("SERVER", "PROXY_PASSWORD", ref sProxyPassword, sConfigFile, ref sStatusText);

                iRet = Cryptography.Decrypt_String(sServer, ref sOutValue, ref sStatusText);
                iRet = Cryptography.Decrypt_String(sProxy, ref sProxyServer, ref sStatusText);
                iRet = Cryptography.Decrypt_String(sProxyUserName, ref sProxyServerUserName, ref sStatusText);
                iRet = Cryptography.Decrypt_String(sProxyPassword, ref sProxyServerPassword, ref sStatusText);

                // Decrypted values are stripped of NUL characters before being stored in Tools.
                sOutValue = sOutValue.Replace("\0", "");
                sProxyServer = sProxyServer.Replace("\0", "");
                sProxyServerUserName = sProxyServerUserName.Replace("\0", "");
                sProxyServerPassword = sProxyServerPassword.Replace("\0", "");

                roTools.ServerURL = sOutValue;
                // Initilise runs before the empty-URL check below, so it is called even with a
                // blank server.
                roTools.Initilise();
                if (sOutValue.Trim().Equals(""))
                {
                    MessageBox.Show("Invalid target server specified in configuration file.  Please contact your administor",
                       roTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    try
                    {
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                        }
                        catch { }
                      
                    }
                }
                // ServerURL is set again, together with the proxy values that Initilise ran
                // without.
                roTools.ServerURL = sOutValue;
                roTools.ProxyURL = sProxyServer;
                roTools.ProxyUserName = sProxyServerUserName;
                roTools.ProxyPassword = sProxyServerPassword;

                //read local server id 
                try
                {
                    int ivalueReturned = -1;
                    string sValueReturned = "-1";
                    // LOCAL_SERVER defaults to -1 when the entry can't be read. If its text isn't
                    // a number, the inner catch skips the assignment and LocalServerID keeps its
                    // earlier value.
                    if (Manager.ReadData("OPTIONS", "LOCAL_SERVER", ref sValueReturned, sConfigFile, ref sStatusText) == 1)
                        ivalueReturned = Convert.ToInt32(sValueReturned);
                    roTools.LocalServerID = ivalueReturned;
                    
                }
                catch
                {

                }
             
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "clsDB", "WIND");
                }
                catch { }
                // Any other failure during setup is logged and shown to the user; the method then
                // returns with Tools only partly set.
                MessageBox.Show(ex.Message );
            }
        }
      
    }
}
