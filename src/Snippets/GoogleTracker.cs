/*
 * Reports app usage to the Google Analytics collect endpoint, sending one asynchronous POST per
 * hit. The caller builds it with a tracking ID, app name, version and an exit check, then calls
 * setUserID; until a user ID other than -1 is set, trackStart, trackEvent and keepAlive send
 * nothing. Each hit writes its key=value body in the request-stream callback, then requests and
 * ignores the response, checking the exit callback between steps and catching exceptions.
 * lastComms is stamped when a hit is started, and requiresKeepAlive uses it to tell the caller
 * when another page hit is due.
 */
using System;
using System.Net;
using System.IO;

namespace Snippets
{

    public class GoogleTracker
    {
        /// <summary>
        /// Checked inside the request callbacks; returning true abandons the request at that step.
        /// </summary>
        public delegate bool CheckExitAppFunc();


        private int userID;
        private string userIDString;
        private string appName;
        private string appVersion;
        private string trackingID;
        private string webServiceAddress = "https://www.google-analytics.com/collect";
        /// <summary>
        /// Stays DateTime.MinValue until the first hit is started, so requiresKeepAlive returns
        /// true before any hit.
        /// </summary>
        private DateTime lastComms;
        private CheckExitAppFunc exitApp;

        public GoogleTracker(string _trackingID, string _appName, string _version, CheckExitAppFunc _exitApp)
        {
            trackingID = _trackingID;
            appName = _appName;
            appVersion = _version;
            // -1 means no user: every tracking method returns at once while it holds, and
            // lastComms is not updated either.
            userID = -1;
            userIDString = "_nouser_";
            exitApp = _exitApp;
        }

        /// <summary>
        /// The string form gets a prefix, e.g. 42 becomes "ruzero_42"; the posted cid uses the
        /// numeric userID field.
        /// </summary>
        public void setUserID(int _userID)
        {
            if (_userID == -1)
                userIDString = "_nouser_";
            else
                userIDString = "ruzero_" + _userID.ToString();
            userID = _userID;
        }

        public bool requiresKeepAlive()
        {
            TimeSpan ts = DateTime.Now.Subtract(lastComms);
            // More than 180 seconds is required: a hit 181 seconds ago gives true, and one exactly
            // 180 seconds ago gives false.
            if (ts.TotalSeconds > 3 * 60)
                return true;
            return false;
        }

        /// <summary>
        /// Sends an ordinary page hit; the caller decides when by asking requiresKeepAlive.
        /// </summary>
        public void keepAlive(string pageName)
        {
            trackPage(pageName);
        }

        private void trackPage(string pageName)
        {
            if (userID == -1)
                return;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(webServiceAddress);
            httpWebRequest.Method = "POST";
            // The body is written inside this callback, so trackPage returns before anything is
            // sent.
            httpWebRequest.BeginGetRequestStream(delegate(IAsyncResult ar)
            {
                try
                {
                    if (exitApp())
                        return;
                    Stream postData = httpWebRequest.EndGetRequestStream(ar);
                    // Disposing the writer closes the request stream, which completes the body
                    // before the response is requested.
                    using (StreamWriter str = new StreamWriter(postData))
                    {
                        string orderRequest;
                        orderRequest = string.Format("v=1");
                        orderRequest += string.Format("&tid={0}", trackingID);
                        orderRequest += string.Format("&cid={0}", userID);
                        // Free-text values are escaped, e.g. "Main Menu" becomes "Main%20Menu";
                        // trackingID and appVersion are inserted as given.
                        orderRequest += string.Format("&an={0}", Uri.EscapeDataString(appName));
                        orderRequest += string.Format("&t=appview");
                        orderRequest += string.Format("&cd={0}", Uri.EscapeDataString(pageName));
                        orderRequest += string.Format("&av={0}", appVersion);
                        str.Write(orderRequest);
                    }
                    if (exitApp())
                        return;
                    httpWebRequest.BeginGetResponse(delegate(IAsyncResult a)
                    {
                        if (exitApp())
                            return;
                        try
                        {
                            // The response body is not read; disposing the reader closes the
                            // response stream.
                            WebResponse webResponse = httpWebRequest.EndGetResponse(a);
                            Stream rstream = webResponse.GetResponseStream();
                            using (StreamReader reader = new StreamReader(rstream))
                            {
                            }
                        }
                        catch (Exception e3)
                        {
                            cpp.unused(e3);
                        }
                    }, null);
                }
                catch (Exception e)
                {
                    cpp.unused(e);
                }

            }, null);
            // Stamped when the request is started, whether or not it later succeeds.
            lastComms = DateTime.Now;
        }


        /// <summary>
        /// Sends an event hit carrying category and action; unlike the page hits, it sends no
        /// version.
        /// </summary>
        public void trackEvent(string category, string action)
        {
            if (userID == -1)
                return;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(webServiceAddress);
            httpWebRequest.Method = "POST";
            httpWebRequest.BeginGetRequestStream(delegate(IAsyncResult ar)
            {
                // Here the exit check runs before the try, so only the stream and response calls
                // are guarded.
                if (exitApp())
                    return;
                try
                {
                    Stream postData = httpWebRequest.EndGetRequestStream(ar);
                    using (StreamWriter str = new StreamWriter(postData))
                    {
                        string orderRequest;
                        orderRequest = string.Format("v=1");
                        orderRequest += string.Format("&tid={0}", trackingID);
                        orderRequest += string.Format("&cid={0}", userID);
                        orderRequest += string.Format("&an={0}", Uri.EscapeDataString(appName));
                        orderRequest += string.Format("&t=event");
                        orderRequest += string.Format("&ec={0}", Uri.EscapeDataString(category));
                        orderRequest += string.Format("&ea={0}", Uri.EscapeDataString(action));
                        str.Write(orderRequest);
                    }
                    if (exitApp())
                        return;
                    httpWebRequest.BeginGetResponse(delegate(IAsyncResult a)
                    {
                        if (exitApp())
                            return;
                        try
                        {
                            WebResponse webResponse = httpWebRequest.EndGetResponse(a);
                            Stream rstream = webResponse.GetResponseStream();
                            using (StreamReader reader = new StreamReader(rstream))
                            {
                            }
                        }
                        catch (Exception e3)
                        {
                            cpp.unused(e3);
                        }

                    }, null);
                }
                catch (Exception e2)
                {
                    cpp.unused(e2);
                }
            }, null);
            // Stamped at start, like trackPage, which lets events also reset the keep-alive timer.
            lastComms = DateTime.Now;
        }


        /// <summary>
        /// Sends an appview hit with the fixed screen name "start" and the app version.
        /// </summary>
        public void trackStart()
        {
            if (userID == -1)
                return;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(webServiceAddress);
            httpWebRequest.Method = "POST";
            httpWebRequest.BeginGetRequestStream(delegate(IAsyncResult ar)
            {
                if (exitApp())
                    return;
                try
                {
                    Stream postData = httpWebRequest.EndGetRequestStream(ar);
                    using (StreamWriter str = new StreamWriter(postData))
                    {
                        string orderRequest;
                        orderRequest = string.Format("v=1");
                        orderRequest += string.Format("&tid={0}", trackingID);
                        orderRequest += string.Format("&cid={0}", userID);
                        orderRequest += string.Format("&an={0}", Uri.EscapeDataString(appName));
                        orderRequest += string.Format("&t=appview");
                        orderRequest += string.Format("&av={0}", appVersion);
                        orderRequest += string.Format("&cd=start");
                        str.Write(orderRequest);
                    }
                    if (exitApp())
                        return;
                    httpWebRequest.BeginGetResponse(delegate(IAsyncResult a)
                    {
                        // In this callback the exit check sits inside the try, unlike in the other
                        // two methods.
                        try
                        {
                            if (exitApp())
                                return;
                            WebResponse webResponse = httpWebRequest.EndGetResponse(a);
                            Stream rstream = webResponse.GetResponseStream();
                            using (StreamReader reader = new StreamReader(rstream))
                            {
                            }
                        }
                        catch (Exception e3)
                        {
                            cpp.unused(e3);
                        }
                    }, null);
                }
                catch (Exception e)
                {
                    cpp.unused(e);
                }
            }, null);
            lastComms = DateTime.Now;
        }
    }
}
