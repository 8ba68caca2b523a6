/*
 * Builds and checks license keys and serials, and reports an installation to a registration
 * server. A license key is the serial followed by a hash of the serial and user details, reduced
 * to lowercase ASCII letters and digits. IsLicenseKeyValid recovers the serial from the key's
 * first letter and recomputes that value.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PribeRia
{
    public static class RegistrationTools
    {
        public const string PELVEVEL_TOOLS_FOR_EXCEL = "PelvevelToolsforExcel";
        /// <summary>
        /// Computes MD5 over the UTF-8 bytes and writes each of the 16 hash bytes as two uppercase
        /// hex digits, giving 32 characters.
        /// </summary>
        public static string CalculateHash(string source)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(source);
            byte[] hash = md5.ComputeHash(bytes);
            StringBuilder stb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                stb.Append(hash[i].ToString("X2"));
            }
            string result = stb.ToString();
            return result;
        }
        public static string GenerateLicenseKey(string serial, string product, string organization, string email, string userFirstName, string userLastName)
        {
            string productLine = serial + product + organization + email + userFirstName + userLastName;
            Regex rgx = new Regex("[^a-zA-Z0-9]");
            // Every character outside a-z, A-Z and 0-9 is removed, including spaces, "@" and
            // accented letters, so "Café" contributes "caf". The serial prefix on the next line
            // keeps its original form.
            productLine = rgx.Replace(productLine, "").ToLower();
            string licenseKey = serial + CalculateHash(productLine);

            return licenseKey;
        }
        /// <summary>
        /// Lisenssinumeroiden erityyppeihin ehkä tarvitaan eri syntyksessä serialit
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        public static string ExtractSerial(string licenseKey)
        {
            // The serial's length depends on the key's first letter: A takes 5 characters, B takes
            // 8 and C takes 10. Any other start yields an empty serial, and a key shorter than its
            // length throws.
            if (licenseKey.StartsWith("A"))
            {
                return licenseKey.Substring(0, 5);
            }
            else if (licenseKey.StartsWith("B"))
            {
                return licenseKey.Substring(0, 8);
            }
            else if (licenseKey.StartsWith("C"))
            {
                return licenseKey.Substring(0, 10);
            }

            return "";
        }
        public static string CreateSerial(string idstring, string licenseType)
        {
            // Pads the id with zeros on the left. For example, B with "42" gives "B0000042" (8
            // characters) and C with "123" gives "C000000123" (10), matching ExtractSerial. An id
            // longer than the padding is kept whole.
            int paddcount = 9;
            if(licenseType.Equals("B"))
            {
                paddcount = 7;
            }
            return licenseType + idstring.PadLeft(paddcount ,'0');
        }
        public static bool IsLicenseKeyValid(string product, string organization, string email, string userFirstName, string userLastName, string licenseKey)
        {
            try
            {

                string orderserial = ExtractSerial(licenseKey);
              
                string productLine = orderserial + product + organization + email + userFirstName + userLastName;

                //remove accents etc
                Regex rgx = new Regex("[^a-zA-Z0-9]");
                productLine = rgx.Replace(productLine, "").ToLower();
                string vendorKey = orderserial + CalculateHash(productLine);
                // Requires an exact, case-sensitive match of the whole key, so the hash part must
                // be uppercase. Any exception, such as a key too short for its prefix, yields
                // false.
                if (vendorKey == licenseKey) return true;

            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }
        /// <summary>
        /// Lähettää rekisteröitymis- ja asennussarjanumerot palvelimelle talteenottoa ja statistiikkoja varten
        /// Palauttaa XML-objektin serveriltä, kun verkko on käytettävissä ja lähetys onnistunut
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="registerURL"></param>
        /// <returns></returns>
        public static XElement SendRegistrationInfo(string serial, string registerURL)
        {
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostName = Dns.GetHostName();

            // Host name and domain name are appended to the query along with c, a hash of serial,
            // host name and domain name in that order.
            registerURL = registerURL + "?s=" + serial + "&h=" + hostName + "&d=" + domainName
                                                            + "&c=" + CalculateHash(serial + hostName + domainName);
            
            
            try
            {
                WebClient wc = new WebClient();
                Uri registerPage = new Uri(registerURL);

                var defaultWebProxy = WebRequest.DefaultWebProxy;

                if (defaultWebProxy != null)
                {
                    defaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                    wc.Proxy = defaultWebProxy;
                }

                string result = wc.DownloadString(registerPage);

                XDocument resultObj = XDocument.Parse(result);

                // The reply must be XML whose root has a success element that parses as a boolean,
                // plus a checksum element. A missing element or an unparsable value throws and
                // ends as null below.
                if (bool.Parse(resultObj.Root.Element("success").Value))
                {
                    //check checksum
                    var checksum = resultObj.Root.Element("checksum").Value;
                    // The expected checksum is the hash of "true" followed by serial, host name
                    // and domain name, so only a success reply for this serial and machine is
                    // returned.
                    var checksumcalculated = CalculateHash("true" + serial + hostName + domainName );
                    if (checksum == checksumcalculated)
                    {
                        return resultObj.Root;
                    }

                }
                return null;
            }
            catch (Exception)
            {
                //not connected or blocked
                return null;
            }
        }
    }
}
