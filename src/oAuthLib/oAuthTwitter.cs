/*
 * Signs requests with OAuth 1.0 through the OAuthBase helpers and sends them synchronously, and
 * also runs one long-lived streaming GET on a background thread. AuthorizationLinkGet fetches a
 * request token and secret into Token and TokenSecret and returns the authorize link.
 * AccessTokenGet or AccessTokenGetWithPIN then exchanges them, or xAuthAccessTokenGet uses a user
 * name and password, for the access token and secret that every later signature uses.
 * oAuthWebRequest and its variants turn form fields into signed query or body text for WebRequest,
 * which can also build multipart bodies. startOAuthWebStream starts WebResponseStream through a
 * delegate, and streamGet, stopRequested, RKey and UniqKey decide which reader keeps running and
 * which one reports its end through OnDataOff.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Web;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Threading;

namespace oAuthLib
{
    // --------------------------------------------------------
    /// <summary>
    /// oAuth Class that opens oAuth communication 
    /// for a desktop application against Twitter.
    /// </summary>
    /// 
    
    public class oAuthTwitter : OAuthBase
    {
        #region Public variables
        /// <summary>
        /// Endpoints for the three-step flow (request token, user authorization, access token); the
        /// xAuth exchange has its own access-token endpoint.
        /// </summary>
        public const string REQUEST_TOKEN = "https://twitter.com/oauth/request_token";
        public const string AUTHORIZE = "https://twitter.com/oauth/authorize";
        public const string ACCESS_TOKEN = "https://twitter.com/oauth/access_token";
        public const string XAUTH_ACCESS_TOKEN = "https://api.twitter.com/oauth/access_token";
        #endregion

        #region Private variables
        private string _consumerKey = "";
        private string _consumerSecret = "";
        private string _token = "";
        private string _tokenSecret = "";
        /// <summary>
        /// Also read by startOAuthWebStream: a non-empty value adds oauth_verifier to every stream
        /// URL.
        /// </summary>
        public string _pin = "";
        private string _username = "";
        private string _password = "";
        public string filename = string.Empty;
        public byte[] file;
        /// <summary>
        /// Set by callers. A stream reader keeps the value it started with, stops when UniqKey
        /// changes, and reports that starting value to OnDataOff.
        /// </summary>
        public Guid UniqKey = Guid.Empty;
        /// <summary>
        /// Overwritten by every reader with its own new key, so only the reader started last keeps
        /// running.
        /// </summary>
        public Guid RKey = Guid.Empty;
        /// <summary>
        /// Filled by AuthorizationLinkGet and AccessTokenGetWithPIN when the reply carries a
        /// screen_name pair.
        /// </summary>
        public string screen_name = string.Empty;
        /// <summary>
        /// Reset to 0 by a stop and after each line the stream reader receives.
        /// </summary>
        public int errCnt = 0;

        /// <summary>
        /// True while a stream reader loop may run; cleared by a stop or when the latest reader
        /// ends.
        /// </summary>
        bool streamGet = false;
        /// <summary>
        /// Set by a stop and cleared by a start, so that a reader whose response opens after a stop
        /// does not run.
        /// </summary>
        bool stopRequested = false;
        #endregion

        #region Event
        /// <summary>
        /// Raised with each non-empty stream line, on the reader's background thread.
        /// </summary>
        public event updateDataDelegate OnRecieve;
        /// <summary>
        /// Raised once, when the reader started last ends, with its start key, end code and
        /// exception.
        /// </summary>
        public event stopDelegate OnDataOff;
        #endregion

        #region Public Property
        public bool Connecting
        {
            get { return streamGet; }
        }
        
        public string ConsumerKey
        {
            get
            {
                if (_consumerKey.Length == 0)
                {
                    _consumerKey = "";
                }
                return _consumerKey;
            }
            set
            {
                _consumerKey = value;
            }
        }

        public string ConsumerSecret
        {
            get
            {
                if (_consumerSecret.Length == 0)
                {
                    _consumerSecret = "";
                }
                return _consumerSecret;
            }
            set
            {
                _consumerSecret = value;
            }
        }


        /// <summary>
        /// Oauth AccessToken property.
        /// Use this value to persist the AccessToken
        /// value after you retrieved it from Twitter.
        /// </summary>
        public string OAuthToken
        {
            // Holds the request token found by AuthorizationLinkGet; the signing methods read
            // Token, not this property.
            get;
            set;
        }

        /// <summary>
        /// Token secret when using the AccessToken in OAuth 
        /// </summary>
        public string Token
        {
            // Sent as the token in every signature; holds the request token first and the access
            // token after an exchange.
            get { return _token; }
            set { _token = value; }
        }

        /// <summary>
        /// Token secret when using the AccessToken in oauth
        /// </summary>
        public string TokenSecret
        {
            get
            {
                return _tokenSecret;
            }
            set
            {
                _tokenSecret = value;
            }
        }

        public string PIN
        {
            get { return _pin; }
            set { _pin = value; }
        }
        #region xAuthのみ
        public string UserName
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }
        #endregion

        #endregion

        #region Public methods
        /// <summary>
        /// Gets the Twitter Authorization link for 
        /// the current Request Token, Token Secret
        /// </summary>
        /// <returns>URL to forward to</returns>
        public string AuthorizationLinkGet()
        {
            #region emptyReturn
            // Stays null when the reply is empty or has no token, so callers get null instead of a
            // link.
            string res = null;
            #endregion
            #region HttpMethodをGETに書き換え
            // Signed with whatever Token and TokenSecret hold at this moment.
            string reply = oAuthWebRequest(Method.GET, REQUEST_TOKEN, string.Empty);
            #endregion
            #region 戻り値解析
            if (reply.Length > 0)
            {
                NameValueCollection qs = HttpUtility.ParseQueryString(reply);
                // The link is AUTHORIZE with the token appended as oauth_token, and the same token
                // is kept in OAuthToken.
                if (qs[OAuthTokenKey] != null)
                {
                    OAuthToken = qs[OAuthTokenKey];
                    #region 書きかえ
                    res = AUTHORIZE + "?oauth_token=" + qs[OAuthTokenKey];
                    #endregion
                }
                // A second, raw pass over the pairs sets _token, _tokenSecret and screen_name,
                // taking the text between the first and second '=' without URL-decoding. The
                // secret key is tested first, so a pair whose name starts with both keys counts as
                // the secret.
                string[] pairs = reply.Split('&');
                foreach (string s in pairs)
                {
                    if (s.IndexOf(OAuthTokenSecretKey) == 0)
                    {
                        _tokenSecret = s.Split('=')[1];
                    }
                    else if (s.IndexOf(OAuthTokenKey) == 0)
                    {
                        _token = s.Split('=')[1];
                    }
                    else if (s.IndexOf("screen_name") == 0)
                    {
                        screen_name = s.Split('=')[1];
                    }
                }
            }
            #endregion
            return res;
        }

        /// <summary>
        /// Call to retrieve an Access token. Call this method
        /// in the OAuth callback page.
        /// </summary>
        /// <param name="authToken">The OAuthToken to exchange for an access token</param>
        public void AccessTokenGet(string authToken)
        {
            // TokenSecret must still hold the request secret set by AuthorizationLinkGet, since
            // both it and this token sign the POST.
            this.Token = authToken;

            // With empty postData the POST branch skips re-encoding, and the signed OAuth
            // parameters go out as the form body.
            string res = oAuthWebRequest(Method.POST, ACCESS_TOKEN, string.Empty);

            if (res.Length > 0) // res = oauth_token=***&oauth_token_secret=***&user_id=***&screen_name=***
            {
                //Store the Token and Token Secret
                NameValueCollection qs = HttpUtility.ParseQueryString(res);
                // Only keys present in the reply replace stored values; an empty reply leaves the
                // request token in place.
                if (qs[OAuthTokenKey] != null)
                {
                    this.Token = qs[OAuthTokenKey];
                }
                if (qs[OAuthTokenSecretKey] != null)
                {
                    this.TokenSecret = qs[OAuthTokenSecretKey];
                }
            }
        }

        // Pinつき認証
        public void AccessTokenGetWithPIN(string pin, string requestToken)
        {
            // The PIN reaches the signature through the PIN overload of GenerateSignature; the
            // exchange is a GET, so the parameters travel in the query string.
            this._pin = pin;
            this.Token = requestToken;
            string res = oAuthWebRequestWithPin(Method.GET, ACCESS_TOKEN, string.Empty);
            if (res.Length > 0) // res = oauth_token=***&oauth_token_secret=***&user_id=***&screen_name=***
            {
                //Store the Token and Token Secret
                NameValueCollection qs = HttpUtility.ParseQueryString(res);
                if (qs[OAuthTokenKey] != null)
                {
                    this.Token = qs[OAuthTokenKey];
                }
                if (qs[OAuthTokenSecretKey] != null)
                {
                    this.TokenSecret = qs[OAuthTokenSecretKey];
                }
                if (qs["screen_name"] != null)
                {
                    this.screen_name = qs["screen_name"];
                }
            }
        }
        // xAuth
        public void xAuthAccessTokenGet(string username, string password)
        {
            // Kept on the instance and handed to the xAuth overload of GenerateSignature.
            this.UserName = username;
            this.Password = password;
            string res = oAuthWebRequestXAuth(Method.GET, XAUTH_ACCESS_TOKEN, string.Empty);
            if (res.Length > 0) // res = oauth_token=***&oauth_token_secret=***&user_id=***&screen_name=***
            {
                //Store the Token and Token Secret
                NameValueCollection qs = HttpUtility.ParseQueryString(res);
                if (qs[OAuthTokenKey] != null)
                {
                    this.Token = qs[OAuthTokenKey];
                }
                if (qs[OAuthTokenSecretKey] != null)
                {
                    this.TokenSecret = qs[OAuthTokenSecretKey];
                }
            }
        }

        /// <summary>
        /// POST_MEDIA is turned into POST with a multipart body by oAuthWebRequest; WebRequest uses
        /// the enum name as the HTTP method.
        /// </summary>
        public enum Method { GET, POST, POST_MEDIA };

        /// <summary> 
        /// Main Web Request method. Full base URL with parameters to 'new' Uri object 
        /// and pass it to this method.
        /// </summary> 
        /// <param name="method">GET or POST</param> 
        /// <param name="url">Full base URL (no querystring)</param> 
        /// <param name="postData">null</param>         
        /// <returns>string</returns>
        public string oAuthWebRequest(Method method, string url, string postData)
        {
            return oAuthWebRequest(method, url, postData, null, "application/x-www-form-urlencoded");
        }
        public string oAuthWebRequest(Method method, string url, string postData, string media)
        {
            return oAuthWebRequest(method, url, postData, media, "application/x-www-form-urlencoded");
        }
        /// <summary>
        /// Signs and sends one request. For POST the signed parameter string becomes the body and
        /// the URL is normalizedUrl alone; for GET the parameters go into the query string.
        /// </summary>
        public string oAuthWebRequest(Method method, string url, string postData, string media, string ContentType)
        {
            string normalizedUrl = "";
            string normalizedParams = "";

            // Parseもとめるはずがないので２つは退避
            if (method == Method.POST_MEDIA)
            {
                // From here on the method is GET or POST, with the multipart content type chosen
                // for former POST_MEDIA calls.
                method = Method.POST;
                ContentType = "multipart/form-data";
            }
            // Form fields are moved into the URL query so that GenerateSignature, which receives
            // only the Uri, sees them.
            if (method == Method.POST && postData != null && postData != "")
            {
                #region postからurlに成形 -> oAuthWebRequestに規定挙動を実装
                NameValueCollection pairs = HttpUtility.ParseQueryString(postData);
                postData = "";
                foreach (string key in pairs.AllKeys)
                {
                    if (postData.Length > 0)
                    {
                        postData += "&";
                    }
                    // Values are decoded again, then re-encoded with the base UrlEncode in UTF-8
                    // before being joined.
                    pairs[key] = HttpUtility.UrlDecode(pairs[key]);
                    pairs[key] = UrlEncode(pairs[key], Encoding.UTF8);
                    postData += key + "=" + pairs[key];
                }
                if (url.IndexOf("?") > 0)
                {
                    url += "&";
                }
                else
                {
                    url += "?";
                }
                url += postData;
                #endregion
            }

            // The Uri constructor throws UriFormatException when url is not an absolute address.
            Uri uri = new Uri(url);

            string nonce = GenerateNonce();
            string timeStamp = GenerateTimeStamp();

            //Generate Signature
            string sig = GenerateSignature(uri,
                ConsumerKey, ConsumerSecret,
                Token, TokenSecret,
                method.ToString(), timeStamp, nonce, out normalizedUrl, out normalizedParams);

            // Media fields are added after the signature is computed, so they are not covered by
            // it; each begins with '&' as built in oAuthWebRequestParams.
            if (media != null)
            {
                normalizedParams += media;
            }
            // The signature joins the parameter string last, URL-encoded by HttpUtility.
            normalizedParams += "&oauth_signature=" + HttpUtility.UrlEncode(sig);
            #region GETで複数パターンあるので、oAuthWebRequestで成形
            // For POST every parameter, OAuth ones included, becomes the body and the URL stays
            // bare; for GET they stay as the query string.
            if (method == Method.POST || method == Method.POST_MEDIA)
            {
                postData = normalizedParams;   // postDataの使用先を見るだけでデータ成型が出来る
                normalizedParams = "";
            }
            #endregion

            if (normalizedParams.Length > 0)
            {
                normalizedUrl += "?";
            }

            // A GET goes to normalizedUrl?parameters, while a POST sends normalizedUrl with the
            // parameters as its body.
            return WebRequest(method, normalizedUrl + normalizedParams, postData, ContentType);
        }
        /// <summary>
        /// Same signing flow as oAuthWebRequest without media or multipart, adding the PIN to the
        /// signature. For POST, postData must not be null since its Length is read; for GET, a
        /// non-empty postData is appended to the URL as it is.
        /// </summary>
        public string oAuthWebRequestWithPin(Method method, string url, string postData)
        {
            string normalizedUrl = "";
            string normalizedParams = "";
            if (method == Method.POST)
            {
                if (postData.Length > 0)
                {
                    NameValueCollection pairs = HttpUtility.ParseQueryString(postData);
                    postData = "";
                    foreach (string key in pairs.AllKeys)
                    {
                        if (postData.Length > 0)
                        {
                            postData += "&";
                        }
                        pairs[key] = HttpUtility.UrlDecode(pairs[key]);
                        pairs[key] = UrlEncode(pairs[key], Encoding.UTF8);
                        postData += key + "=" + pairs[key];
                    }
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
            else if (method == Method.GET)
            {
                if (!string.IsNullOrEmpty(postData))
                {
                    url = url + "?" + postData;
                }
            }

            Uri uri = new Uri(url);

            string nonce = GenerateNonce();
            string timeStamp = GenerateTimeStamp();

            //Generate Signature
            string sig = GenerateSignature(uri,
                ConsumerKey, ConsumerSecret,
                Token, TokenSecret,
                method.ToString(), timeStamp, nonce, this.PIN, out normalizedUrl, out normalizedParams);

            normalizedParams += "&oauth_signature=" + HttpUtility.UrlEncode(sig);
            if (method == Method.POST)
            {
                postData = normalizedParams;
                normalizedParams = "";
            }

            if (normalizedParams.Length > 0)
            {
                normalizedUrl += "?";
            }

            return WebRequest(method, normalizedUrl + normalizedParams, postData);
        }
        /// <summary>
        /// Like oAuthWebRequestWithPin, but the user name and password go to the signature in place
        /// of the PIN.
        /// </summary>
        public string oAuthWebRequestXAuth(Method method, string url, string postData)
        {
            string normalizedUrl = "";
            string normalizedParams = "";
            if (method == Method.POST)
            {
                if (postData.Length > 0)
                {
                    NameValueCollection pairs = HttpUtility.ParseQueryString(postData);
                    postData = "";
                    foreach (string key in pairs.AllKeys)
                    {
                        if (postData.Length > 0)
                        {
                            postData += "&";
                        }
                        pairs[key] = HttpUtility.UrlDecode(pairs[key]);
                        pairs[key] = UrlEncode(pairs[key], Encoding.UTF8);
                        postData += key + "=" + pairs[key];
                    }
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
            else if (method == Method.GET)
            {
                if (!string.IsNullOrEmpty(postData))
                {
                    url = url + "?" + postData;
                }
            }

            Uri uri = new Uri(url);

            string nonce = GenerateNonce();
            string timeStamp = GenerateTimeStamp();

            //Generate Signature
            string sig = GenerateSignature(uri,
                ConsumerKey, ConsumerSecret,
                Token, TokenSecret,
                this.UserName, this.Password,
                method.ToString(), timeStamp, nonce, out normalizedUrl, out normalizedParams);

            normalizedParams += "&oauth_signature=" + HttpUtility.UrlEncode(sig);
            if (method == Method.POST)
            {
                postData = normalizedParams;
                normalizedParams = "";
            }

            if (normalizedParams.Length > 0)
            {
                normalizedUrl += "?";
            }

            return WebRequest(method, normalizedUrl + normalizedParams, postData);
        }
        #region 指定可能なリクエスト
        public string oAuthWebRequestParams(Method method, string url, Dictionary<string, string> parameters)
        {
            return oAuthWebRequestParams(method, url, parameters, null);
        }
        public string oAuthWebRequestParams(Method method, string url, Dictionary<string, string> parameters, Dictionary<string, byte[]> byte_parameters)
        {
            return oAuthWebRequestParams(method, url, parameters, byte_parameters, "application/x-www-form-urlencoded");
        }
        public string oAuthWebRequestParams(Method method, string url, Dictionary<string, string> parameters, Dictionary<string, byte[]> byte_parameters, string ContentType)
        {
            // Fields go into the URL in dictionary order, each value passed through UrlEncode; url
            // must not already have a query, since this text always starts with '?'.
            if (parameters != null)
            {
                bool isFirst = true;
                String param_url = "?";
                foreach (KeyValuePair<string, string> x in parameters)
                {
                    if (isFirst)
                        isFirst = !isFirst;
                    else
                        param_url += "&";

                    param_url += x.Key;
                    param_url += "=";
                    string encoded_value = UrlEncode(x.Value, Encoding.UTF8);
                    param_url += encoded_value;
                }
                url += param_url;
            }

            // Stays null when there are no byte parameters, so oAuthWebRequest adds no media text.
            string mediaFields = null;
            if (byte_parameters != null)
            {
                mediaFields = "";
                foreach (KeyValuePair<string, byte[]> x in byte_parameters)
                {
                    // Each entry starts with '&' because it is appended directly onto the signed
                    // parameter string.
                    mediaFields += "&";
                    mediaFields += x.Key;
                    mediaFields += "=";
                    // oAuthWebRequestに渡る前に処理する必要あり
                    string encoded_value = UrlEncode(x.Value, Encoding.UTF8);
                    mediaFields += encoded_value;
                }
            }

            // postData is empty, so the form re-encoding in oAuthWebRequest is skipped; with
            // POST_MEDIA the whole parameter string, media included, is later split into multipart
            // parts by WebRequest.
            return oAuthWebRequest
                            (
                                        method, url, 
                                        string.Empty,
                                        mediaFields,
                                        ContentType
                            );
        }
        #endregion

        /// <summary>
        /// Helper function to perform the actual web request.
        /// Used by both POST and GET operations
        /// </summary>
        /// <param name="method"></param>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public string WebRequest(Method method, string url, string postData)
        {
            return WebRequest(method, url, postData, "application/x-www-form-urlencoded");
        }
        /// <summary>
        /// Sends the request synchronously and returns the body text; failures from GetResponse
        /// propagate to the caller.
        /// </summary>
        public string WebRequest(Method method, string url, string postData, string ContentType)
        {
            HttpWebRequest webRequest = null;
            StreamWriter requestWriter = null;

            string responseData = "";

            webRequest = System.Net.WebRequest.Create(ServiceUrl.Replace(url)) as HttpWebRequest;
            webRequest.Method = method.ToString();
            // Disables the Expect: 100-continue handshake, so a POST body goes out without waiting
            // for an interim reply.
            webRequest.ServicePoint.Expect100Continue = false;

            if (method == Method.POST || method == Method.POST_MEDIA)
            {
                webRequest.ContentType = ContentType;

                // Exact match, so only the bare multipart type set by oAuthWebRequest takes this
                // path.
                if (ContentType == "multipart/form-data")
                {
                    // Each urlencoded field becomes a part of its own, a picture as its bytes.
                    string boundary = Guid.NewGuid().ToString("N");
                    webRequest.ContentType += "; boundary=" + boundary;
                    // The body is built in memory first, then copied to the request stream in one
                    // step.
                    MemoryStream body = new MemoryStream();
                    foreach (string field in postData.Split('&'))
                    {
                        // Splits at the first '=' only; a field without '=' gets an empty value.
                        // The name is decoded to text and the value to raw bytes, so a=b%3Dc gives
                        // part a with bytes b=c and image bytes arrive unchanged.
                        string[] pair = field.Split(new char[] { '=' }, 2);
                        byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + HttpUtility.UrlDecode(pair[0]) + "\"\r\n\r\n");
                        byte[] value = HttpUtility.UrlDecodeToBytes(pair.Length > 1 ? pair[1] : "");
                        body.Write(head, 0, head.Length);
                        body.Write(value, 0, value.Length);
                        body.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
                    }
                    byte[] last = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                    body.Write(last, 0, last.Length);
                    // Disposing closes the request stream, which completes the body before the
                    // response is read.
                    using (Stream requestStream = webRequest.GetRequestStream())
                    {
                        body.WriteTo(requestStream);
                    }
                }
                else
                {
                    //POST the data.
                    requestWriter = new StreamWriter(webRequest.GetRequestStream());
                    // Closing the writer in finally also closes the request stream, which has to
                    // happen before WebResponseGet reads the reply.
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
            }

            responseData = WebResponseGet(webRequest);
            webRequest = null;
            return responseData;
        }

        /// <summary>
        /// Processes the web response from a web request 
        /// </summary>
        /// <param name="webRequest"></param>
        /// <returns></returns>
        public string WebResponseGet(HttpWebRequest webRequest)
        {
            StreamReader responseReader = null;
            string responseData = "";

            try
            {
                // GetResponse throws a WebException for error statuses, which reaches the caller
                // after the finally block runs.
                responseReader = new StreamReader(webRequest.GetResponse().GetResponseStream());
                responseData = responseReader.ReadToEnd();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Cleanup errors are swallowed; when GetResponse failed, responseReader is still
                // null and these calls throw, so the caller sees the first exception.
                try
                {
                    webRequest.GetResponse().GetResponseStream().Close();
                    responseReader.Close();
                }
                catch
                {
                    // Ignore
                }
                responseReader = null;
            }

            return responseData;
        }

        /// <summary>
        /// ストリーム受信停止
        /// </summary>
        public void stopOAuthWebStream()
        {
            // A running reader ends once its current ReadLine returns; stopRequested also stops a
            // reader still waiting for its response.
            streamGet = false;
            stopRequested = true;
            errCnt = 0;
        }


        /// <summary> 
        /// Main Web Request method. Full base URL with parameters to 'new' Uri object 
        /// and pass it to this method.
        /// </summary> 
        /// <param name="url">Full base URL (no querystring)</param> 
        /// <param name="postData">null</param>  
        /// <returns>string</returns>
        public string startOAuthWebStream(string url, string postData)
        {
            string normalizedUrl = "";
            string normalizedParams = "";

            // Always signs a GET over url, whose own query is part of the Uri given to
            // GenerateSignature.
            Uri uri = new Uri(url);
            string nonce = GenerateNonce();
            string timeStamp = GenerateTimeStamp();

            //Generate Signature
            string sig = GenerateSignature(uri,
                ConsumerKey, ConsumerSecret,
                Token, TokenSecret,
                "GET", timeStamp, nonce, out normalizedUrl, out normalizedParams);

            normalizedParams += "&oauth_signature=" + HttpUtility.UrlEncode(sig);

            // UserStream 専用対応
            if (_pin.Length > 0)
            {
                // Appended after the signature is computed, so oauth_verifier is sent but not
                // signed.
                normalizedParams += "&oauth_verifier=" + _pin;
            }

            if (normalizedParams.Length > 0)
            {
                normalizedUrl += "?";
            }

            // Returns at once with an empty string; the stream's lines arrive through OnRecieve.
            return WebRequestStream(normalizedUrl + normalizedParams, postData);
        }

        /// <summary>
        /// Helper function to perform the actual web request.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public string WebRequestStream(string url, string postData)
        {
            HttpWebRequest webRequest = null;
            string responseData = "";

            webRequest = System.Net.WebRequest.Create(ServiceUrl.Replace(url)) as HttpWebRequest;

            webRequest.Method = "GET";
            webRequest.ServicePoint.Expect100Continue = false;
            // The 30-second Timeout bounds the wait in GetResponse on the reader thread.
            webRequest.Timeout = 30000;

            // Cleared before the reader starts, so a stop made before this call does not block the
            // new stream.
            stopRequested = false;
            webRequestDelegate d = this.WebResponseStream;
            // BeginInvoke runs WebResponseStream on a thread-pool thread, so this method does not
            // wait for the connection.
            d.BeginInvoke(webRequest, null, null);

            webRequest = null;
            return responseData;
        }
        /// <summary>
        /// Signature used to start WebResponseStream through BeginInvoke.
        /// </summary>
        public delegate void webRequestDelegate(HttpWebRequest req);
        /// <summary>
        /// Processes the web response from a web request 
        /// </summary>
        /// <param name="webRequest"></param>
        /// <returns></returns>
        public void WebResponseStream(HttpWebRequest webRequest)
        {
            StreamReader responseReader = null;
            WebResponse response = null;

            // Code becomes 0 when the loop exits without error and 1 when an exception was caught;
            // it is passed to OnDataOff.
            Exception ex = null;
            int Code = -1;
            // Each reader takes a fresh key and claims RKey, so an older reader sees RKey changed
            // and leaves its loop at the next check.
            Guid localKey = Guid.NewGuid();
            this.RKey = localKey;
            // Snapshot of UniqKey; if a caller changes UniqKey, this reader ends and its end is
            // still reported under this old value.
            Guid uniqKey = this.UniqKey;
            try
            {
                response = webRequest.GetResponse();
                Stream st = response.GetResponseStream();
                responseReader = new StreamReader(st);

                // A stop made while the response was awaited holds.
                streamGet = !stopRequested;
                // Runs only while no stop was made, UniqKey still has its start value, and this
                // reader is still the latest.
                while (streamGet && uniqKey == this.UniqKey && RKey == localKey)
                {
                    // ReadLine blocks until a line arrives or the stream ends; null means the
                    // server closed it.
                    string line = responseReader.ReadLine();
                    errCnt = 0;
                    // A newer reader may have started while this one waited for the line; it passes
                    // the same line on, so this one stops without it.
                    if (line == null || RKey != localKey)
                    {
                        break;
                    }
                    // Empty lines carry no data and are skipped without raising OnRecieve.
                    if (line.Equals(""))
                    {
                        continue;
                    }
                    if (OnRecieve != null)
                    {
                        // Handlers run on this background thread; an exception thrown by a handler
                        // ends the loop through the catch, with Code 1.
                        OnRecieve(line);
                    }
                }
                Code = 0;
            }
            catch (Exception e)
            {
                ex = e;
                Code = 1;
                // A refused request still holds a connection through its error response.
                if (response == null && e is WebException)
                {
                    response = ((WebException)e).Response;
                }
            }
            finally
            {
                try
                {
                    // Only the reader started last reports its end, and a superseded reader exits
                    // silently. The reported key is the UniqKey this reader started with. Every
                    // reader closes the response it got, so its connection is freed.
                    if (RKey == localKey)
                    {
                        streamGet = false;
                        // コアコネクションと切り離したコネクションは終了通知しない
                        if (OnDataOff != null)
                        {
                            OnDataOff(uniqKey, Code, ex);
                        }
                    }
                    response.Close();
                    responseReader.Close();
                    responseReader = null;
                }
                catch
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// code is the end code: 0 for a normal end, 1 for an end caused by an exception.
        /// </summary>
        public delegate void stopDelegate(Guid curToken, int code, Exception ex);
        /// <summary>
        /// Receives one non-empty line of the stream.
        /// </summary>
        public delegate void updateDataDelegate(string text);
        #endregion
    }
}
