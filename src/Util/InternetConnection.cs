/*
 * Reports internet reachability by opening a fixed address and treating any exception as offline.
 */
using System.Net;
using System.Windows;

namespace QuaroLix.Util
{
    public static class InternetConnection
    {

        public static bool CheckForInternetConnection()
        {
            App.Log.Info("CheckForInternetConnection method called");
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://google.com/generate_204"))
                {
                    App.Log.Info("CheckForInternetConnection returns TRUE");
                    return true;
                }
            }
            catch
            {
                App.Log.Info("CheckForInternetConnection returns FALSE");
                return false;
            }
        }
    }
}
