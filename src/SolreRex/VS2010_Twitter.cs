/*
 * Posts a status text with one image file as a signed multipart POST, running every step
 * asynchronously. Tweet builds an OAuth 1.0 HMAC-SHA1 Authorization header from the sorted oauth_
 * parameters and starts getting the request stream. WriteCallBack then writes the body, a status
 * part followed by the file streamed from disk, and starts the response, which ReadCallBack reads.
 * Either the reply text or an exception message is raised through TwitterImageUploadResult, posted
 * to the SynchronizationContext that Tweet saved in sc, so handlers run on the thread that called
 * Tweet.
 */
using System;
using System.Net;
using System.Text;
using System.Security.Cryptography;

namespace SolreRex
{
    class VS2010_Twitter
    {
        /// <summary>
        /// The four credentials; the two secrets only form the HMAC key in Signature and are never
        /// placed in the header or the body.
        /// </summary>
        private string _consumer_key;
        private string _consumer_secret;
        private string _token;
        private string _tokenSecret;

        /// <summary>
        /// The base string is signed over this text, not over whatever ServiceUrl.Replace returns
        /// for the actual request address.
        /// </summary>
        private string _tweet_api = "https://api.twitter.com/1.1/statuses/update_with_media.json";
        /// <summary>
        /// Shared by both callbacks, which post their result here; Tweet therefore has to run where
        /// SynchronizationContext.Current is set, such as a UI thread.
        /// </summary>
        private System.Threading.SynchronizationContext sc;

        public VS2010_Twitter(string consumer_key, string consumer_secret, string token, string tokenSecret)
        {
            _consumer_key = consumer_key;
            _consumer_secret = consumer_secret;
            _token = token;
            _tokenSecret = tokenSecret;
        }


        public void Tweet(string text, string path)
        {
            // Saved before any asynchronous work starts; a later Tweet call overwrites it for
            // uploads that are still in flight.
            sc = System.Threading.SynchronizationContext.Current;
            // SortedList keeps the keys in sorted order, which gives the ordered parameter list
            // the base string needs.
            System.Collections.Generic.SortedList<string, string> paras =
                new System.Collections.Generic.SortedList<string, string>();

            paras.Add("oauth_consumer_key", _consumer_key);
            // Nonce and timestamp are fresh on each call, so every request gets its own signature.
            paras.Add("oauth_nonce", Nonce());
            paras.Add("oauth_signature_method", "HMAC-SHA1");
            paras.Add("oauth_timestamp", TimeStamp());
            paras.Add("oauth_token", _token);
            paras.Add("oauth_version", "1.0");


            // Joins the pairs as key=value separated by '&', e.g.
            // oauth_consumer_key=K&oauth_nonce=N and so on in sorted order.
            string param = string.Empty;
            foreach (System.Collections.Generic.KeyValuePair<string, string> p in paras)
            {
                if (param != "") param += "&";
                param += p.Key + "=" + p.Value;
            }

            //Post用
            string base_string = "";
            // The base string is METHOD, the escaped URL and the escaped parameter string joined
            // by '&', so inside the joined parameters '=' becomes %3D and '&' becomes %26.
            base_string += "POST&";
            base_string += System.Uri.EscapeDataString(_tweet_api) + "&";
            base_string += System.Uri.EscapeDataString(param);

            // HMAC-SHA1 over the base string, keyed with both secrets; see Signature.
            string sig = Signature(base_string);


            // Rebuilds the same pairs as the Authorization list, each written as key="value" and
            // separated by ', '.
            param = "";
            foreach (System.Collections.Generic.KeyValuePair<string, string> p in paras)
            {
                if (param != "" && p.Key.Substring(0, 6) == "oauth_") param += ", ";
                if (p.Key.Substring(0, 6) == "oauth_") param += p.Key + "=" + Quote(p.Value);
            }
            // The Base64 signature can contain '+', '/' and '=', so it is escaped before quoting
            // and added last, outside the sorted list.
            param += ", oauth_signature=" + Quote(System.Uri.EscapeDataString(sig));


            // Hex text of the current tick count. ContentType prefixes it with three dashes, and
            // each body delimiter adds the two dashes multipart requires, so the '-----' written
            // in WriteCallBack matches: boundary ---8d1a gives delimiter -----8d1a.
            string strBoundary = DateTime.Now.Ticks.ToString("x");
            HttpWebRequest wr =
                (HttpWebRequest)WebRequest.Create(oAuthLib.ServiceUrl.Replace(_tweet_api));
            wr.Method = "POST";
            wr.ContentType = "multipart/form-data; boundary=---" + strBoundary;
            wr.Headers["Authorization"] = "OAuth " + param;

            // Async call
            AsyncCallback ac_wr = new AsyncCallback(WriteCallBack);

            var p2 = new MyParam
            {
                wr = wr,
                image_path = path,
                strBoundary = strBoundary,
                text = text
            };
            // Tweet returns here at once; WriteCallBack receives p2 as AsyncState once the request
            // stream is ready.
            wr.BeginGetRequestStream(ac_wr, p2);
        }
        /// <summary>
        /// Runs on an I/O thread once the request stream is available: writes both parts, closes
        /// the stream, then starts reading the response.
        /// </summary>
        public void WriteCallBack(IAsyncResult ar)
        {
            // Get Values out of State Object
            HttpWebRequest wr = (HttpWebRequest)(ar.AsyncState as MyParam).wr;
            string path = (ar.AsyncState as MyParam).image_path;
            string strBoundary = (ar.AsyncState as MyParam).strBoundary;
            string text = (ar.AsyncState as MyParam).text;

            // Declared outside the try so the catch can release a file opened before a failure.
            System.IO.FileStream fileStream = null;
            try
            {
                // End the Asynchronous call to Write
                System.IO.Stream newStream = wr.EndGetRequestStream(ar);


                //Write the parameters
                System.Text.Encoding encoding = System.Text.Encoding.ASCII;
                // Opening delimiter of the status part.
                byte[] boundary_bytes =
                    encoding.GetBytes("-----" + strBoundary + "\r\n");
                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);

                string cont_dis = "Content-Disposition: form-data; name=\"status\"\r\n\r\n";
                boundary_bytes = encoding.GetBytes(cont_dis);
                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);

                // The status text goes out as UTF-8 while the header lines use ASCII, so non-ASCII
                // text reaches the body intact.
                boundary_bytes = System.Text.Encoding.GetEncoding("UTF-8").
                    GetBytes(text + "\r\n");
                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);


                // Second delimiter, which opens the file part.
                boundary_bytes = encoding.GetBytes("-----" + strBoundary + "\r\n");


                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);
                string cont_type = "Content-Type: application/octet-stream\r\n";
                boundary_bytes = encoding.GetBytes(cont_type);
                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);
                // The part is always named media[] with filename media.jpg, whatever file the path
                // points to.
                cont_dis ="Content-Disposition: form-data; name=\"media[]\"; filename=\"media.jpg\"\r\n\r\n";
                boundary_bytes = encoding.GetBytes(cont_dis);
                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);

                // File upload
                fileStream =
                    new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                //400KB
                int readUnit = 1024 * 400;
                long totalRead = 0;
                int readSize = 0;
                byte[] buffer = new byte[readUnit];
                // Copies the file in 400 KB chunks and stops at the first read shorter than a full
                // buffer or at zero, e.g. a 900 KB file is read as 400, 400 and 100 KB.
                while ((readSize = fileStream.Read(buffer, 0, readUnit)) > 0)
                {
                    totalRead += readSize;
                    newStream.Write(buffer, 0, readSize);
                    if (readSize < readUnit)
                        break;
                }

                fileStream.Close();
                fileStream.Dispose();

                // CRLF ends the file bytes, then the boundary with a trailing '--' closes the
                // body.
                boundary_bytes = encoding.GetBytes("\r\n-----" + strBoundary + "--" + "\r\n");
                newStream.Write(boundary_bytes, 0, boundary_bytes.Length);

                //Close the Stream object to free up resources
                newStream.Close();
                newStream.Dispose();


                // Async call
                AsyncCallback ac_rd = new AsyncCallback(ReadCallBack);
                // The request itself travels as state, and ReadCallBack casts it back.
                wr.BeginGetResponse(ac_rd, wr);
            }
            catch (System.Exception ex)
            {
                // A request stream that could not be had or a picture that could not be read is
                // reported like a failed response; the file is closed and the request, with its
                // stream, aborted.
                if (fileStream != null) fileStream.Dispose();
                wr.Abort();
                // The error message reaches handlers through the same event as a server reply, on
                // the context saved by Tweet.
                sc.Post(new System.Threading.SendOrPostCallback(state =>
                {
                    OnTwitterImageUploadResult(new TwitterImageUploadArgs(ex.Message));
                }), null);
            }
        }

        /// <summary>
        /// Completes the response. The event message is the reply body, or the exception text when
        /// the server returned an error status or the connection failed, so handlers cannot tell
        /// the two apart by type.
        /// </summary>
        public void ReadCallBack(IAsyncResult ar)
        {
            string result = "";

            HttpWebRequest wr = (HttpWebRequest)ar.AsyncState;
            HttpWebResponse response = null;

            try
            {
                response = (HttpWebResponse)wr.EndGetResponse(ar);
                System.Text.Encoding enc =
                    System.Text.Encoding.GetEncoding("UTF-8");
                System.IO.StreamReader sr =
                    new System.IO.StreamReader(response.GetResponseStream(), enc);
                result = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
            }

            sc.Post(new System.Threading.SendOrPostCallback(state =>
            {
                OnTwitterImageUploadResult(new TwitterImageUploadArgs(result));
            }), null);
        }
        /// <summary>
        /// Carries the request and the upload data from Tweet to WriteCallBack through AsyncState.
        /// </summary>
        private class MyParam
        {
            public WebRequest wr;
            public string image_path;
            public string strBoundary;
            public string text;
        }
        /// <summary>
        /// Event data holding one string, either the reply text or an error message.
        /// </summary>
        public class TwitterImageUploadArgs : EventArgs
        {
            private string message;
            public TwitterImageUploadArgs(string s)
            {
                message = s;
            }
            public string Message
            {
                get { return message; }
            }
        }

        public event EventHandler<TwitterImageUploadArgs> TwitterImageUploadResult;

        protected virtual void OnTwitterImageUploadResult(TwitterImageUploadArgs e)
        {
            // Copied to a local so an unsubscribe between the null test and the call cannot leave
            // a null delegate to invoke.
            EventHandler<TwitterImageUploadArgs> handler = TwitterImageUploadResult;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Wraps a header value in double quotes without escaping its content.
        /// </summary>
        private string Quote(string value)
        {
            return "\"" + value + "\"";
        }
        /// <summary>
        /// Four random bytes read as an unsigned integer and reduced below 1,000,000,000, so the
        /// nonce is a decimal string of at most nine digits, e.g. 4,294,967,295 gives 294967295.
        /// </summary>
        private string Nonce()
        {
            byte[] bytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return (BitConverter.ToUInt32(bytes, 0) % 1000000000).ToString();
        }
        /// <summary>
        /// Seconds since the Unix epoch in UTC; Convert.ToInt64 rounds the fractional seconds to
        /// the nearest whole second.
        /// </summary>
        private string TimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow -
            new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();

        }
        /// <summary>
        /// The signing key is consumer secret, '&amp;', token secret, both unescaped; the HMAC-SHA1
        /// digest is returned Base64-encoded.
        /// </summary>
        private string Signature(string target)
        {
            string key = _consumer_secret + "&" + _tokenSecret;

            byte[] data = System.Text.Encoding.UTF8.GetBytes(target);
            HMACSHA1 hmac = new HMACSHA1();
            hmac.Key = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] hashBytes = hmac.ComputeHash(data);

            return Convert.ToBase64String(hashBytes);
        }
    }
}
