/*
 * Reports whether the machine has an internet connection by calling the WinINet
 * InternetGetConnectedState function and returning its boolean result.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteRio
{
    [ComVisible(false)]
    class Internet
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);

        internal static bool Connected()
        {
            bool connected = false;
            try
            {
                int desc;
                // The connection flags written to desc are discarded.
                connected = InternetGetConnectedState(out desc, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return connected;
        }
    }
}
