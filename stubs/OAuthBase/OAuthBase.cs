// Stand-in for the outside class oAuthLib.OAuthBase, which oAuthTwitter derives from and which is
// not served by any package registry. Written from its callers (oAuthTwitter, oAuthTStream) and
// from the OAuth 1.0a rules: HMAC-SHA1 signatures over the normalized URL and the sorted,
// RFC 3986 encoded parameters.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace oAuthLib
{
    /// <summary>
    /// Builds OAuth 1.0a HMAC-SHA1 request signatures, with helpers for the nonce (a random number
    /// from 123400 up to 9999998), the Unix-epoch timestamp in seconds, and RFC 3986
    /// percent-encoding of UTF-8 bytes. The three GenerateSignature overloads differ only in the
    /// extra parameters they sign: none, oauth_verifier when the PIN is non-empty, or the x_auth_*
    /// set with client_auth mode. Each passes them to Sign. Sign merges them with the decoded query
    /// parameters, leaving out any oauth_signature, and with the oauth_* values. It then encodes
    /// and sorts them by key and then by value, and builds METHOD&amp;url&amp;params. It signs this
    /// with a key of the encoded consumer secret and token secret joined by &amp;.
    /// </summary>
    public class OAuthBase
    {
        protected const string OAuthTokenKey = "oauth_token";
        protected const string OAuthTokenSecretKey = "oauth_token_secret";

        /// <summary>
        /// RFC 3986 unreserved characters: everything else is percent-encoded with upper-case hex.
        /// </summary>
        const string Unreserved = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~";

        static readonly Random random = new Random();

        public string GenerateNonce()
        {
            lock (random)
            {
                return random.Next(123400, 9999999).ToString();
            }
        }

        public string GenerateTimeStamp()
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }

        public string UrlEncode(string value, Encoding enc)
        {
            return UrlEncode(enc.GetBytes(value ?? string.Empty), enc);
        }

        public string UrlEncode(byte[] value, Encoding enc)
        {
            StringBuilder result = new StringBuilder();
            foreach (byte b in value)
            {
                if (b < 0x80 && Unreserved.IndexOf((char)b) != -1)
                {
                    result.Append((char)b);
                }
                else
                {
                    result.Append('%').Append(b.ToString("X2"));
                }
            }
            return result.ToString();
        }

        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, out string normalizedUrl, out string normalizedRequestParameters)
        {
            return Sign(url, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce,
                new List<KeyValuePair<string, string>>(), out normalizedUrl, out normalizedRequestParameters);
        }

        /// <summary>
        /// PIN form: the PIN is signed as oauth_verifier.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, string pin, out string normalizedUrl, out string normalizedRequestParameters)
        {
            List<KeyValuePair<string, string>> extra = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(pin))
            {
                extra.Add(new KeyValuePair<string, string>("oauth_verifier", pin));
            }
            return Sign(url, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce,
                extra, out normalizedUrl, out normalizedRequestParameters);
        }

        /// <summary>
        /// xAuth form: user name and password are signed as x_auth_* parameters.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string userName, string password, string httpMethod, string timeStamp, string nonce,
            out string normalizedUrl, out string normalizedRequestParameters)
        {
            List<KeyValuePair<string, string>> extra = new List<KeyValuePair<string, string>>();
            extra.Add(new KeyValuePair<string, string>("x_auth_username", userName ?? string.Empty));
            extra.Add(new KeyValuePair<string, string>("x_auth_password", password ?? string.Empty));
            extra.Add(new KeyValuePair<string, string>("x_auth_mode", "client_auth"));
            return Sign(url, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce,
                extra, out normalizedUrl, out normalizedRequestParameters);
        }

        /// <summary>
        /// normalizedUrl is the request's base URL; normalizedRequestParameters holds the sorted query
        /// and oauth_* parameters without the signature, ready to be sent as query or form body.
        /// </summary>
        string Sign(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, List<KeyValuePair<string, string>> parameters,
            out string normalizedUrl, out string normalizedRequestParameters)
        {
            foreach (string pair in url.Query.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string name = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1));
                if (name != "oauth_signature")
                {
                    parameters.Add(new KeyValuePair<string, string>(name, value));
                }
            }
            parameters.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            parameters.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));
            parameters.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            parameters.Add(new KeyValuePair<string, string>("oauth_timestamp", timeStamp));
            parameters.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            if (!string.IsNullOrEmpty(token))
            {
                parameters.Add(new KeyValuePair<string, string>(OAuthTokenKey, token));
            }

            List<KeyValuePair<string, string>> encoded = parameters.ConvertAll(p =>
                new KeyValuePair<string, string>(UrlEncode(p.Key, Encoding.UTF8), UrlEncode(p.Value, Encoding.UTF8)));
            encoded.Sort((a, b) => a.Key == b.Key ? string.CompareOrdinal(a.Value, b.Value) : string.CompareOrdinal(a.Key, b.Key));
            normalizedRequestParameters = string.Join("&", encoded.ConvertAll(p => p.Key + "=" + p.Value).ToArray());

            normalizedUrl = url.Scheme + "://" + url.Host;
            if (!url.IsDefaultPort)
            {
                normalizedUrl += ":" + url.Port;
            }
            normalizedUrl += url.AbsolutePath;

            string baseString = httpMethod.ToUpperInvariant() + "&" + UrlEncode(normalizedUrl, Encoding.UTF8)
                + "&" + UrlEncode(normalizedRequestParameters, Encoding.UTF8);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(
                UrlEncode(consumerSecret, Encoding.UTF8) + "&" + UrlEncode(tokenSecret, Encoding.UTF8))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
        }

        static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }
}
