using System;
using System.Collections.Generic;
using System.Configuration;

namespace oAuthLib
{
    /// <summary>
    /// Points the service's URLs at other servers. Each appSettings entry whose key is a URL prefix
    /// (for example "https://api.twitter.com/") gives the prefix that replaces it; a URL that no
    /// entry names is used as it is. App.config reads the entries from ServiceUrls.config beside
    /// the program when that file is there.
    /// </summary>
    public static class ServiceUrl
    {
        public static readonly Dictionary<string, string> Map = new Dictionary<string, string>();

        static ServiceUrl()
        {
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.Contains("://"))
                {
                    Map[key] = ConfigurationManager.AppSettings[key];
                }
            }
        }

        public static string Replace(string url)
        {
            lock (Map)
            {
                foreach (KeyValuePair<string, string> entry in Map)
                {
                    if (url.StartsWith(entry.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.Value + url.Substring(entry.Key.Length);
                    }
                }
            }
            return url;
        }
    }
}
