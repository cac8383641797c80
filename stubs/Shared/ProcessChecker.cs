// Stand-in for the outside client library Shared.dll: one running copy a name. The copy that
// first locks a file named after it in the temp folder holds that lock for its life.
using System.IO;

namespace Shared
{
    public static class ProcessChecker
    {
        private static FileStream oLock;

        public static bool IsOnlyProcess(string sName)
        {
            FileStream oStream = new FileStream(Path.Combine(Path.GetTempPath(), sName + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                oStream.Lock(0, 1);
            }
            catch (IOException)
            {
                oStream.Close();
                return false;
            }
            oLock = oStream;
            return true;
        }
    }
}
