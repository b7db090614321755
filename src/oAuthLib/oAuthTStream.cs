/*
 * Opens a long-lived OAuth-signed HTTP request and reads its response line by line on a background
 * thread. startOAuthWebStream signs the URL and passes it to WebRequestStream. That method sends
 * any body and hands the request to WebResponseStream through BeginInvoke, so the caller returns
 * at once. Each non-empty line is raised through OnRecieve and the end of reading through
 * OnDataOff, both carrying the UniqKey captured when reading began. stopOAuthWebStream, or setting
 * a new UniqKey, ends the loop before the next line is handled.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Web;
using System.Runtime.InteropServices;
namespace oAuthLib
{
    public class oAuthTStream
    {

        // 非同期処理の為のイベント定義
        public delegate void updateDataDelegate(Guid curToken, String text);
        event updateDataDelegate _updateData;
        /// <summary>
        /// Synchronized add and remove lock the instance, so subscribers on different threads do
        /// not lose each other's handlers.
        /// </summary>
        public event updateDataDelegate OnRecieve
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _updateData += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _updateData -= value; }
        }

        /// <summary>
        /// code is 0 when the read ended normally and 1 when it ended in an exception, which is
        /// passed as ex.
        /// </summary>
        public delegate void stopDelegate(Guid curToken, Int32 code, Exception ex);
        event stopDelegate _stopData;
        public event stopDelegate OnDataOff
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _stopData += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _stopData -= value; }
        }


        private oAuthTwitter twitter;
        public int type;

        private Boolean streamGet;
        // Set by a stop and cleared by a start, so that a reader whose response opens after a stop
        // does not run.
        private Boolean stopRequested;
        public Guid uniqueId = Guid.Empty;
        public NorsaTec.SearchTab targetTab;
        public string searchTerm = string.Empty;
        public int errCnt;

        public Guid UniqKey = Guid.Empty;

        /// <summary>
        /// True from the moment a response opens until stopOAuthWebStream is called; it is not
        /// cleared when the stream ends on its own.
        /// </summary>
        public Boolean Connectiong
        {
            get { return streamGet; }
        }

        public oAuthTStream(oAuthTwitter oat)
        {
            twitter = oat;
        }

        /// <summary>
        /// Only sets flags. The reader checks them after its current ReadLine returns, so it can
        /// stay blocked until the next line arrives.
        /// </summary>
        public void stopOAuthWebStream()
        {
            streamGet = false;
            stopRequested = true;
        }

        public string startOAuthWebStream(
            oAuthTwitter.Method method,
            string url,
            string postData
            )
        {

            string normUrl = "";
            string normParams = "";

            // For POST, the body is first appended as a query so that the signature covers it:
            // filter.json with track=abc becomes filter.json?track=abc.
            if (method == oAuthTwitter.Method.POST)
            {
                if (postData.Length > 0)
                {
                    if (url.IndexOf("?") > 0)
                    {
                        url += "&";
                    }
                    else
                    {
                        url += "?";
                    }
                    url += postData;
                }
            }
            var uri = new Uri(url);

            string nonce = twitter.GenerateNonce();
            string timeStamp = twitter.GenerateTimeStamp();

            string sig = twitter.GenerateSignature(uri,
                twitter.ConsumerKey,
                twitter.ConsumerSecret,
                twitter.Token,
                twitter.TokenSecret,
                method.ToString(),
                timeStamp,
                nonce,
                out normUrl, out normParams
                );

            normParams += "&oauth_signature=" + HttpUtility.UrlEncode(sig);

            // For POST, the signed parameters, now including the signature, become the body, and
            // the URL keeps only its normalized form.
            if (method == oAuthTwitter.Method.POST)
            {
                postData = normParams;
                normParams = "";
            }

            if (normParams.Length > 0)
            {
                normUrl = normUrl + "?";
            }

            return WebRequestStream(method, normUrl + normParams, postData);
        }

        public delegate void webRequestDelegate(HttpWebRequest req);


        /// <summary>
        /// Sends the body if there is one, then reads the response asynchronously. The returned
        /// string is always empty, because WebResponseStream consumes the response.
        /// </summary>
        public string WebRequestStream(oAuthTwitter.Method method, string url, string postData)
        {

            HttpWebRequest webRequest = null;
            StreamWriter requestWriter = null;

            string responseData = "";

            webRequest = System.Net.WebRequest.Create(ServiceUrl.Replace(url)) as HttpWebRequest;
            webRequest.Method = method.ToString();
            webRequest.ServicePoint.Expect100Continue = false;
            // The 30-second timeout covers getting the request stream and the response, not
            // reading lines from it.
            webRequest.Timeout = 30000;

            if (method == oAuthTwitter.Method.POST)
            {
                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    requestWriter = new StreamWriter(webRequest.GetRequestStream());
                    try
                    {
                        requestWriter.Write(postData);
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        requestWriter.Close();
                        requestWriter = null;
                    }

            }

            // The stop flag is cleared after the body is written and before the reader starts, so
            // a stop made before this start does not carry over.
            stopRequested = false;
            webRequestDelegate web = new webRequestDelegate(WebResponseStream);
            web.BeginInvoke(webRequest, null, null);

            webRequest = null;

            return responseData;
        }

        public void WebResponseStream(HttpWebRequest webRequest)
        {
            StreamReader responseReader = null;
            WebResponse response = null;

            Exception exError = null;

            int code = -1;

            // The key is captured once, and the loop compares it with UniqKey on each pass. Every
            // event this reader raises carries the captured key, so handlers can tell its lines
            // from a newer search's.
            var token = this.UniqKey;
            
            try
            {

                response = webRequest.GetResponse();
                System.IO.Stream s = response.GetResponseStream();
                responseReader = new StreamReader(s);

                // A stop made while the response was awaited holds.
                streamGet = !stopRequested;

                while (streamGet && token == this.UniqKey)
                {
                    string line = responseReader.ReadLine();
                    this.errCnt = 0;
                    // A null line means the server closed the stream.
                    if (line == null) break;
                    if (line != "")
                    {
                        // A copy, so that a handler removed on another thread meanwhile is not called as null.
                        updateDataDelegate update = _updateData;
                        if (update != null)
                        {
                            update(token, line);
                        }
                    }
                }
                code = 0;
            }
            catch (Exception ex)
            {
                exError = ex;
                code = 1;
                // A refused request still holds a connection through its error response.
                if (response == null && ex is WebException)
                {
                    response = ((WebException)ex).Response;
                }
            }
            finally
            {
                // OnDataOff is raised before anything is closed. response is closed before the
                // reader, so after a WebException from GetResponse the error response still closes
                // even though the null reader then throws; that error is swallowed.
                try
                {
                    stopDelegate stop = _stopData;
                    if (stop != null)
                    {
                        stop(token, code, exError);
                    }
                    response.Close();
                    responseReader.Close();
                    responseReader = null;
                }
                catch{}
            }
        }
    }
}
