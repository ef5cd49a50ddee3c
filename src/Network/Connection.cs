using System;
using System.Net;

namespace Launcher.Src.Network
{
    public static class Connection
    {
        // True when the server answers the url with success; any failure gives false.
        public static bool checkHttpConn(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
