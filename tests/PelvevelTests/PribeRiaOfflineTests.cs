/*
 * Tests library helpers that need no server and no Excel host: licence serials and keys, text
 * encodings, Paytrail fieldsets and auth codes, and the web helpers' edit, view, HTML, update-XML
 * and input checks. It also covers mobile connections taken from session, request or cookies, date
 * parsing, certificate loading and SAML inflation. NewSession and Deflate build inputs that
 * ASP.NET or a SAML sender would otherwise supply.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Xml.Linq;
using PribeRia;
using PribeRia.PayTrail;
using PribeRia.Pelvevel;
using PribeRia.Pelvevel.Saml;
using PribeRia.Pelvevel.Web;
using Xunit;

namespace PelvevelTests
{
    public class PribeRiaOfflineTests
    {
        [Fact]
        public void LicenceKeyRules()
        {
            // The leading letter sets the serial's width: A keeps 5 characters of the key, B 8 and
            // C 10, and an unknown letter such as X gives an empty serial.
            Assert.Equal("A1234", RegistrationTools.ExtractSerial("A1234abcdef"));
            Assert.Equal("B1234567", RegistrationTools.ExtractSerial("B1234567abcdef"));
            Assert.Equal("C123456789", RegistrationTools.ExtractSerial("C123456789abcdef"));
            Assert.Equal("", RegistrationTools.ExtractSerial("X123"));
            // CreateSerial left-pads the number with zeros to that width, so "42" becomes B0000042
            // with B and C000000042 with C.
            Assert.Equal("B0000042", RegistrationTools.CreateSerial("42", "B"));
            Assert.Equal("C000000042", RegistrationTools.CreateSerial("42", "C"));
            Assert.False(RegistrationTools.IsLicenseKeyValid(RegistrationTools.PELVEVEL_TOOLS_FOR_EXCEL, "Org", "a@b.example", "A", "B", "C000000042" + new string('0', 32)));
            // a key made for other details is refused, and so is a key too short to hold a serial
            string otherKey = RegistrationTools.GenerateLicenseKey("C000000042", "TestProduct", "Org", "a@b.example", "A", "B");
            Assert.False(RegistrationTools.IsLicenseKeyValid("TestProduct", "Other Org", "a@b.example", "A", "B", otherKey));
            Assert.False(RegistrationTools.IsLicenseKeyValid(RegistrationTools.PELVEVEL_TOOLS_FOR_EXCEL, "Org", "a@b.example", "A", "B", "C1"));
        }

        [Fact]
        public void Encodings()
        {
            Assert.Equal("aoa Creme", EncodingTools.RemoveDiacritics("äöå Crème"));
            // A leading apostrophe makes Excel show the text as typed instead of evaluating it as
            // a formula.
            Assert.Equal("'=1+1", EncodingTools.EscapeForExcel("=1+1"));
            Assert.True(EncodingTools.IsUtf8(Encoding.UTF8.GetBytes("ä"), 2));
            Assert.True(EncodingTools.IsUtf8("ä"));
            // 0xE4 opens a three-byte UTF-8 sequence, but 0x41 is not a continuation byte, so
            // these bytes are not UTF-8.
            Assert.False(EncodingTools.IsUtf8(new byte[] { 0xE4, 0x41 }, 2));
            // With false, the CR LF pair is removed: "a\r\nb" gives "ab".
            Assert.Equal("ab", EncodingTools.CheckISOtoUTF8("a\r\nb", false));
            Assert.Equal("\u00e4", EncodingTools.UTFtoISO("\u00e4"));
        }

        [Fact]
        public void PaytrailFieldsetAndAuthCodes()
        {
            // The ampersand in the order number shows that the fieldset HTML-encodes values
            // (&amp;), while the AUTHCODE hash is taken over the raw "1 & 2".
            Payment payment = new Payment { PaytrailMerchantKey = "KEY", MERCHANT_ID = "13466", ORDER_NUMBER = "1 & 2" };
            payment.ItemList.Add(new PaymentItem { ITEM_TITLE = "Licence", ITEM_AMOUNT = "1" });
            string fieldset = payment.getPaymentRequestFieldset();
            Assert.Contains("name=\"ORDER_NUMBER\" value=\"1 &amp; 2\"", fieldset);
            Assert.Contains("name=\"ITEMS\" value=\"1\"", fieldset);
            Assert.Contains("name=\"ITEM_TITLE[0]\" value=\"Licence\"", fieldset);
            // The hashed string joins the merchant key and the fields with '|' in a fixed order,
            // and empty fields keep their slot. That is why 24 separators follow the order number
            // before the item count 1 and the item's own fields.
            string expected = RegistrationTools.CalculateHash("KEY|13466|1 & 2" + string.Concat(Enumerable.Repeat("|", 24)) + "|1|Licence||1||||");
            Assert.Contains("name=\"AUTHCODE\" value=\"" + expected + "\"", fieldset);

            // The return code hashes the four returned values in call order with the key last.
            // Changing the third value from 99 to 98 makes validation fail.
            string returnCode = RegistrationTools.CalculateHash("7|1500000000|99|1|KEY");
            Assert.True(Payment.ValidateReturnAuthCode("7", "1500000000", "99", "1", returnCode, "KEY"));
            Assert.False(Payment.ValidateReturnAuthCode("7", "1500000000", "98", "1", returnCode, "KEY"));
            // A cancel code covers only the first two values and the key, so a return code is
            // refused as a cancel code.
            Assert.True(Payment.ValidateCancelAuthCode("7", "1500000000", RegistrationTools.CalculateHash("7|1500000000|KEY"), "KEY"));
            Assert.False(Payment.ValidateCancelAuthCode("7", "1500000000", returnCode, "KEY"));
        }

        private static PelvevelAttribute Attribute(string multivalue, string handler, string inputHidden, string outputHidden)
        {
            return new PelvevelAttribute("1", "A") { IsMultivalue = multivalue, AttributeHandler = handler, IsInputHidden = inputHidden, IsOutputHidden = outputHidden };
        }

        [Fact]
        public void EditAndViewRules()
        {
            // A single-value attribute with neither hidden flag set can be edited, while a
            // multivalue or input-hidden one cannot.
            Assert.True(PelvevelWebHelpers.CanEdit(Attribute("false", null, "false", "false")));
            Assert.False(PelvevelWebHelpers.CanEdit(Attribute("true", null, "false", "false")));
            Assert.False(PelvevelWebHelpers.CanEdit(Attribute(null, null, "true", "false")));
            // A MailToHandler makes the attribute editable even with both hidden flags set. An
            // IDGeneratorHandler makes it view-only, and a WorklogHandler stops viewing.
            Assert.True(PelvevelWebHelpers.CanEdit(Attribute(null, "x.MailToHandler", "true", "true")));
            Assert.False(PelvevelWebHelpers.CanEdit(Attribute(null, "x.IDGeneratorHandler", "false", "false")));
            Assert.True(PelvevelWebHelpers.CanView(Attribute(null, "x.IDGeneratorHandler", "false", "false")));
            Assert.False(PelvevelWebHelpers.CanView(Attribute(null, "x.WorklogHandler", "false", "false")));
            Assert.True(PelvevelWebHelpers.CanView(Attribute("true", null, "false", "false")));
            Assert.False(PelvevelWebHelpers.CanView(Attribute("true", null, "false", "true")));
        }

        [Fact]
        public void TextToHtml()
        {
            // "<" and ">" are HTML-escaped, the double space becomes one, spaces around line
            // breaks are dropped, and the four line breaks collapse to two <br/>.
            Assert.Equal("a &lt;b&gt;<br/>c<br/><br/>d", PelvevelWebHelpers.FormatTextToHtml("a  <b> \n c\n\n\n\nd"));
            Assert.Equal("a\nb", PelvevelWebHelpers.FormatTextToHtml("a\nb", false));
            Assert.Equal("", PelvevelWebHelpers.FormatTextToHtml(null));
        }

        [Fact]
        public void UpdateXmlKeepsIdAttributesAndFormatsValues()
        {
            PelvevelTemplate template = new PelvevelTemplate("Server", "5", "server", "");
            // Created with "true" where the other attributes get "false", and used as the entity's
            // IdAttributes with loaded value srv1, which the update XML places before the updated
            // attribute.
            PelvevelAttribute unique = new PelvevelAttribute("10", "Name", "string", "name", "true");
            unique.LoadedValues = new System.Collections.Generic.List<PelvevelAttributeValue> { new PelvevelAttributeValue("srv1") };
            PelvevelEntity entity = new PelvevelEntity(template) { Id = "100", IdAttributes = new System.Collections.Generic.List<PelvevelAttribute> { unique } };

            XDocument number = PelvevelWebHelpers.GetUpdateXML(template, entity, new PelvevelAttribute("11", "Cpu", "float", "cpu", "false"), "2,5");
            XElement entityElement = number.Root.Element("entity");
            Assert.Equal("5", entityElement.Element("template").Attribute("id").Value);
            Assert.Equal(new[] { "name", "cpu" }, entityElement.Elements("attribute").Select(a => a.Attribute("code").Value));
            // A float given with a decimal comma, "2,5", is written with a point, "2.5".
            Assert.Equal(new[] { "srv1", "2.5" }, entityElement.Elements("attribute").Select(a => a.Element("value").Value));

            XDocument date = PelvevelWebHelpers.GetUpdateXML(template, entity, new PelvevelAttribute("12", "Due", "date", "due", "false"), "2014-01-02 03:04:05");
            Assert.Equal("2014-01-02 03:04:05Z", date.Root.Element("entity").Elements("attribute").Last().Element("value").Value);

            // the unique attribute itself being updated is not repeated
            XDocument own = PelvevelWebHelpers.GetUpdateXML(template, entity, unique, "srv2");
            Assert.Equal(new[] { "srv2" }, own.Root.Element("entity").Elements("attribute").Select(a => a.Element("value").Value));
        }

        [Fact]
        public void EqlParameterChecks()
        {
            // A single quote becomes the HTML entity &#39;, and text without quotes passes
            // unchanged.
            Assert.Equal("a&#39; or 1=1", PelvevelWebHelpers.CheckUserEQL("a' or 1=1"));
            Assert.Equal("plain", PelvevelWebHelpers.CheckUserEQL("plain"));
            // Digits and the empty string pass without exception, and text with spaces and
            // operators throws FormatException.
            PelvevelWebHelpers.CheckIDparameter("123");
            PelvevelWebHelpers.CheckIDparameter("");
            Assert.Throws<FormatException>(() => PelvevelWebHelpers.CheckIDparameter("1 or 1=1"));
        }

        internal static HttpSessionState NewSession()
        {
            // In-process container with id "s", an empty item collection, a 20-minute timeout,
            // marked as a new session, using cookies and not read-only.
            HttpSessionStateContainer container = new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // HttpSessionState has no public constructor, so its non-public one taking an
            // IHttpSessionState is invoked by reflection around the container.
            return (HttpSessionState)typeof(HttpSessionState).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IHttpSessionState) }, null).Invoke(new object[] { container });
        }

        [Fact]
        public void MobileConnectionFromSessionPostOrCookies()
        {
            HttpSessionState session = NewSession();
            // The third HttpRequest argument is the query string, so the user, password and URL
            // fields, named as the page's controls, arrive as query parameters.
            HttpRequest posted = new HttpRequest("", "http://127.0.0.1/m", "ctl00$MainContent$PelvevelPassword=pw&ctl00$MainContent$PelvevelUserName=uid&ctl00$MainContent$PelvevelURL=http://127.0.0.1:1/api");
            PelvevelConnection fromPost = PelvevelWebHelpers.GetMobileConnection(session, posted);
            Assert.Equal("uid", fromPost.Uid);
            Assert.Equal("http://127.0.0.1:1/api", fromPost.BaseUrl);
            // the session's connection is used from then on
            Assert.Same(fromPost, PelvevelWebHelpers.GetMobileConnection(session, new HttpRequest("", "http://127.0.0.1/m", "")));

            HttpRequest withCookies = new HttpRequest("", "http://127.0.0.1/m", "");
            HttpCookie connection = new HttpCookie("PELVEVEL_CONNECTION");
            connection.Values["PELVEVEL_UID"] = "cookieuser";
            connection.Values["PELVEVEL_URL"] = "http://127.0.0.1:2/api";
            withCookies.Cookies.Add(connection);
            // The password cookie holds MachineKey-protected bytes in URL-token encoding, which
            // GetMobileConnection has to reverse before it can build a connection.
            byte[] secret = MachineKey.Protect(Encoding.UTF8.GetBytes("PELVEVEL_PWD=s3cret"));
            withCookies.Cookies.Add(new HttpCookie("PELVEVEL_PWD", HttpServerUtility.UrlTokenEncode(secret)));
            PelvevelConnection fromCookies = PelvevelWebHelpers.GetMobileConnection(NewSession(), withCookies);
            Assert.Equal("cookieuser", fromCookies.Uid);
            Assert.Equal("http://127.0.0.1:2/api", fromCookies.BaseUrl);

            // a password cookie that is not protected gives no connection
            HttpRequest tampered = new HttpRequest("", "http://127.0.0.1/m", "");
            // The same connection cookie as before, so only the password cookie differs from the
            // accepted case.
            tampered.Cookies.Add(connection);
            tampered.Cookies.Add(new HttpCookie("PELVEVEL_PWD", "PELVEVEL_PWD=plain"));
            HttpSessionState third = NewSession();
            Assert.Null(PelvevelWebHelpers.GetMobileConnection(third, tampered));
            Assert.Null(third["connection"]);
        }

        [Fact]
        public void DateWithZoneName()
        {
            // The zone name is accepted, and the result keeps the written clock time, midnight on
            // 1 January 2014.
            Assert.Equal(new DateTime(2014, 1, 1, 0, 0, 0), new PelvevelAttributeValue("2014-01-01 00:00:00 EET").GetValueAsDate());
            // An unparsable value gives DateTime's default rather than an exception.
            Assert.Equal(new DateTime(), new PelvevelAttributeValue("not a date").GetValueAsDate());
            // the exact day-first format holds whatever order the thread's culture gives
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // en-US reads numeric dates month first, so a culture-driven parse of 01.02.2014 would
            // give 2 January. The finally block restores the culture for later tests on this
            // thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                Assert.Equal(new DateTime(2014, 2, 1), new PelvevelAttributeValue("01.02.2014").GetValueAsDate());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal("2014-01-01 00:00:00", ParseDateTime.TimeZoneToOffset("2014-01-01 00:00:00"));
        }

        [Fact]
        public void LoadsCertificate()
        {
            using (RSA rsa = RSA.Create())
            {
                // A self-signed version 3 certificate, issuer equal to subject, valid from
                // yesterday to tomorrow and signed with the same RSA key.
                Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3);
                builder.SerialNumber = new byte[] { 1, 2, 3 };
                builder.IssuerName = builder.SubjectName = "CN=Pelvevel Test";
                builder.NotBefore = DateTime.Now.AddDays(-1);
                builder.NotAfter = DateTime.Now.AddDays(1);
                builder.SubjectPublicKey = rsa;
                byte[] der = builder.Sign(rsa);
                Certificate fromBytes = new Certificate();
                fromBytes.LoadCertificate(der);
                Assert.Equal("CN=Pelvevel Test", fromBytes.cert.Subject);
                Certificate fromString = new Certificate();
                // The string overload gets one character per byte, each char code equal to the
                // byte value, and must load the same certificate, as the equal thumbprints show.
                fromString.LoadCertificate(new string(der.Select(b => (char)b).ToArray()));
                Assert.Equal(fromBytes.cert.Thumbprint, fromString.cert.Thumbprint);
            }
        }

        internal static string Deflate(string xml)
        {
            // DeflateStream writes raw DEFLATE with no zlib header, and its Base64 is the form
            // SAML's HTTP-Redirect binding uses before URL encoding.
            MemoryStream output = new MemoryStream();
            using (DeflateStream deflater = new DeflateStream(output, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                deflater.Write(bytes, 0, bytes.Length);
            }
            // Read only after the using block, since disposing the deflater writes its final
            // block; ToArray still works on the closed MemoryStream.
            return Convert.ToBase64String(output.ToArray());
        }

        [Fact]
        public void InflatesSamlMessage()
        {
            string message = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" ID=\"_42\"/>";
            Response response = new Response(new AccountSettings());
            Assert.Equal("_42", response.InflateXml(Deflate(message)).DocumentElement.GetAttribute("ID"));
            // Input that is not Base64 throws, and ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => response.InflateXml("not base64!"));
        }
    }
}
