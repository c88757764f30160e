/*
 * Sends log messages to a logging web service as GET requests whose responses are only briefly
 * read. track prefixes the message with the user ID and a timestamp, Base64-encodes its UTF-8
 * bytes and places the result, escaped, in the query string along with the platform, game and
 * version. The binary overload appends Base64 data to the message first.
 */
using System;
using System.Net;
using System.IO;

namespace Snippets
{

    public class MIVENORTracker
    {
        public delegate bool CheckExitAppFunc();


        private int userID;
        private int platform;
        private int gameID;
        private string version;
        private string osVersion = "0";
        private string webServiceAddress = "http://logs.tracker.example/logs/log.php";
        private CheckExitAppFunc exitApp;

        public MIVENORTracker(int _userID, int _platform, int _gameID, string _version, CheckExitAppFunc _exitApp)
        {
            userID = _userID;
            platform = _platform;
            gameID = _gameID;
            version = _version;
            exitApp = _exitApp;
        }

        /// <summary>
        /// Completes the GET by reading one byte of the response and disposing it; it does nothing
        /// once exitApp returns true, and errors are caught.
        /// </summary>
        private void dummyResponse(IAsyncResult res)
        {
            if (exitApp())
                return;
            HttpWebRequest request = res.AsyncState as HttpWebRequest;

            if (request == null)
            {
            }
            else
            {
                try
                {
                    using (WebResponse response = request.EndGetResponse(res))
                    {
                        Stream ans = response.GetResponseStream();
                        ans.ReadByte();
                    }
                }
                catch (Exception e)
                {
                    cpp.unused(e);
                }
            }
        }

        public void track(string msg)
        {
            msg = string.Format("userID {0}\ntimestamp{1}\n{2}", userID, ServerTime.getServerTimeAsSQLString(), msg);
            string data = Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(msg));

            // Escaping is needed because Base64 output can contain +, / and =, which have meaning
            // in a query string.
            string uri = string.Format("{0}?p={1}&g={2}&v={3}&os={4}&b=0&data={5}", webServiceAddress, platform, gameID, version,
                osVersion, Uri.EscapeDataString(data));

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "GET";
            httpWebRequest.BeginGetResponse(this.dummyResponse, httpWebRequest);
        }

        public void track(string msg, byte[] data, int nBytes = -1)
        {
            // -1 means the whole array; for example, 5 bytes encode to 8 Base64 characters.
            if (nBytes == -1)
                nBytes = data.Length;
            string dataStr = Convert.ToBase64String(data, 0, nBytes);
            track(msg + "\nbindata:" + dataStr);
        }
    }
}
