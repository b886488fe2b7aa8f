/*
 * Static helpers shared by the view models: date parsing and formatting, a connectivity check
 * through CrossConnectivity, an MD5 hex digest for passwords, an email pattern test, URL prefixing
 * and the app version string. FormatDate, CurrentDate and ValidateUrl fall back to a default
 * result instead of throwing on bad or empty input.
 */
using Plugin.Connectivity;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Belvara.configuration;

namespace Belvara.utils
{
    public static class Functions
    {
        /// <summary>
        /// Replacing T with a space lets ISO-style strings parse. Any failure, including a null
        /// fecha, is written to the console and returns an empty string.
        /// </summary>
        public static string FormatDate(string fecha, string format)
        {
            try
            {

                DateTime f = Convert.ToDateTime(fecha.Replace("T", " "));
                return f.ToString(format);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                return "";
            }
        }

        public static string CurrentDate()
        {
            return CurrentDate(null);
        }
        /// <summary>
        /// A null or empty format falls back to the pattern below, so CurrentDate() and
        /// CurrentDate("yyyy-MM-dd HH:mm:ss") give the same text.
        /// </summary>
        public static string CurrentDate(string format)
        {
            if (String.IsNullOrEmpty(format))
            {
                format = "yyyy-MM-dd HH:mm:ss";
            }

            return DateTime.Now.ToString(format);
        }

        public static bool IsConnectingToInternet
        {
            get
            {
                return CrossConnectivity.Current.IsConnected;
            }
        }
        /// <summary>
        /// Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two lowercase hex
        /// digits, giving a 32-character string.
        /// </summary>
        public static string ToMd5(string value)
        {
            using (var md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (var hashItem in md5.ComputeHash(Encoding.UTF8.GetBytes(value)))
                {
                    sb.Append(hashItem.ToString("x2").ToLower());
                }
                return sb.ToString();
            }
        }

        public static bool ValidateEmail(string email)
        {
            Regex rx = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            if (String.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            return rx.IsMatch(email);
        }

        public static string ValidateUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return "";
            }
            if (!(url.Contains("http") || url.Contains("https")))
            {
                url = "http://" + url;
            }
            return url;
        }
        public static string AppVersion()
        {
            return "1.0.20";
        }
    }
}
