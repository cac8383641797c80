// Stand-in for the outside client library Shared.dll: reads a setting from an XML settings file
// laid out as <root><SECTION><KEY>value</KEY></SECTION></root>.
using System;
using System.IO;
using System.Xml;

namespace Shared
{
    public static class Manager
    {
        public static int ReadData(string sSection, string sKey, ref string sValue, string sFile, ref string sStatus)
        {
            try
            {
                XmlDocument oDoc = new XmlDocument();
                using (FileStream oStream = File.OpenRead(sFile))
                    oDoc.Load(oStream);
                XmlNode oNode = oDoc.DocumentElement.SelectSingleNode(sSection + "/" + sKey);
                if (oNode == null)
                {
                    sStatus = sKey + " is not set in section " + sSection + ".";
                    return -1;
                }
                sValue = oNode.InnerText;
                return 1;
            }
            catch (Exception ex)
            {
                sStatus = ex.Message;
                return -1;
            }
        }
    }
}
