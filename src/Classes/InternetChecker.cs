using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ExInspectionSurveyApp.Classes
{
    internal static class InternetChecker
    {
        /// <summary>
        /// Sends a single ping to the PingHost setting's host with the default timeout. Any non-Success status or exception
        /// returns false, so false can also mean the host or network does not answer pings.
        /// </summary>
        public static bool CheckForInternetConnection()
        {

            try
            {
                using Ping myPing = new Ping();
                if (myPing.Send(Properties.Settings.Default.PingHost).Status.ToString() == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }
    }
}
