/*
 * Talks to a remote web service over HTTP for one configured account. Base URL, credentials, query
 * encoding, a request counter and browser session cookies are mutable instance state that later
 * calls read. Searches and data-card imports first run a self-check: a probe search that may
 * rewrite the base URL or switch the query encoding to UTF-8 before the real request goes out.
 * File download and upload reuse the same credentials and proxy setup but skip that check. The two
 * GUI initializers derive GuiUrl from BaseUrl and walk a login sequence, leaving JSESSIONID, CSRF
 * and, in the IdP variant, shibsession cookies in the properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using Krystalware.UploadHelper;
using System.Collections.Specialized;
using System.Xml.Linq;
using System.Web;
using System.Xml;
using PribeRia.Pelvevel.Saml;
using System.Text.RegularExpressions;

namespace PribeRia.Pelvevel
{
    /// <summary>
    /// One instance carries a single account's connection state; the guard flags and the request
    /// counter below are plain fields shared by all methods, with no locking around them.
    /// </summary>
    public class PelvevelConnection
    {
        /// <summary>
        /// Root of the service endpoints. Paths such as "/search.ws" and "/fileDownload.ws" are
        /// appended after a slash, so a trailing slash here would produce a double slash.
        /// TryToCorrectConnectionParamaters may rewrite this field, and the GUI initializers derive
        /// GuiUrl from it.
        /// </summary>
        private string _BaseUrl;
        public virtual string BaseUrl
        {
            get
            {
                return _BaseUrl;
            }
            set
            {
                _BaseUrl = value;
            }
        }

        /// <summary>
        /// Overwritten by both GUI initializers from BaseUrl, with "/api/" collapsed to "/" and a
        /// trailing slash ensured, so setting it beforehand has no effect on those logins.
        /// </summary>
        private string _GuiUrl;
        public virtual string GuiUrl
        {
            get
            {
                return _GuiUrl;
            }
            set
            {
                _GuiUrl = value;
            }
        }

        /// <summary>
        /// Account name sent as the network credential on every web-service request and as userUID
        /// in the plain GUI login.
        /// </summary>
        private string _Uid;
        public virtual string Uid
        {
            get
            {
                return _Uid;
            }
            set
            {
                _Uid = value;
            }
        }

        /// <summary>
        /// Write-only: the password is readable only inside this class, where it goes into
        /// NetworkCredential objects and the GUI login form.
        /// </summary>
        private string _Pwd;
        public virtual string Pwd { set { _Pwd = value; } }

        /// <summary>
        /// Used only by InitializeGuiConnectionEIM, both as the IdP j_username and in its NTLM
        /// credential cache; the plain GUI login uses Uid instead.
        /// </summary>
        private string _GuiUid;
        public virtual string GuiUid
        {
            get
            {
                return _GuiUid;
            }
            set
            {
                _GuiUid = value;
            }
        }

        /// <summary>
        /// Write-only counterpart of GuiUid, posted as j_password to the IdP login.
        /// </summary>
        private string _GuiPwd;
        public virtual string GuiPwd
        {
            set
            {
                _GuiPwd = value;
            }
        }

        /// <summary>
        /// Post-incremented into the search, upload and import URLs, so the first such request
        /// carries 0 and each later one the next integer; downloads do not consume a number.
        /// </summary>
        int _requestNumber = 0;

        /// <summary>
        /// Holds the whole "JSESSIONID=value" pair rather than only the value, because it is placed
        /// directly into Cookie headers and joined to other cookies with "; ".
        /// </summary>
        private string _JSessionId;
        public virtual string JSessionId
        {
            get
            {
                return _JSessionId;
            }
            set
            {
                _JSessionId = value;
            }
        }

        /// <summary>
        /// Stored as "_shibsession_&lt;rest&gt;" where &lt;rest&gt; is everything the cookie regex
        /// captured, i.e. the name suffix plus "=value"; it is sent verbatim as a Cookie header
        /// part.
        /// </summary>
        private string _Shibsession;
        public virtual string Shibsession
        {
            get
            {
                return _Shibsession;
            }
            set
            {
                _Shibsession = value;
            }
        }

        /// <summary>
        /// CSRF token scraped from the GUI script page; both initializers treat an empty value
        /// after scraping as a failed login.
        /// </summary>
        private string _Csrf;
        public virtual string Csrf
        {
            get
            {
                return _Csrf;
            }
            set
            {
                _Csrf = value;
            }
        }


        /// <summary>
        /// When set, PelvevelSearch writes the query, URL, encoding, proxy and raw response into
        /// this HTTP response inside pre tags; the other methods do not write to it.
        /// </summary>
        public HttpResponse debugResponse = null;


        /// <summary>
        /// Encoding for the query string of searches. It starts as Encoding.Default and
        /// ConnectionIsValid switches it to UTF-8 when the probe search returns an error element
        /// with a code; nothing switches it back.
        /// </summary>
        Encoding _urlEncoding = System.Text.Encoding.Default;

        /// <summary>
        /// Set while ConnectionIsValid runs, so a nested call made from inside the probe does not
        /// start a second probe.
        /// </summary>
        bool testUnderway = false;
        /// <summary>
        /// Last result of ConnectionIsValid. TryToCorrectConnectionParamaters runs its correction
        /// only while this is false.
        /// </summary>
        bool connectionTested = false;

        /// <summary>
        /// True while TryToCorrectConnectionParamaters runs. It stops PelvevelSearch and
        /// PelvevelUpdate from starting another correction, and lets ConnectionIsValid probe again
        /// even if testUnderway is still set.
        /// </summary>
        bool correctionUnderway = false;

        public PelvevelConnection()
        {
        }

        /// <summary>
        /// Runs a probe search and returns whether the service answered in a recognised XML shape.
        /// It goes through PelvevelSearch, which itself may call TryToCorrectConnectionParamaters,
        /// so the flags decide which of these nested calls actually probe.
        /// </summary>
        public bool ConnectionIsValid()
        {
            // A probe runs unless another one is already underway outside a correction; a skipped
            // call just returns the previous connectionTested value.
            if (!testUnderway || correctionUnderway)
            {
                testUnderway = true;

                try
                {
                    // The probe contains a non-ASCII character, so its outcome also reveals
                    // whether the server accepts the current query encoding.
                    XDocument result = PelvevelSearch("select template.id from template where template.name = 'ä'");
                    // A result element means the query went through with the current encoding.
                    if (result.Element("result") != null)
                        connectionTested = true;
                    else if (result.Element("error") != null && result.Element("error").Element("code") != null)
                    {
                        // An error element with a code still proves the service and credentials
                        // answer, so the connection counts as valid. The error is taken as an
                        // encoding mismatch, and later queries switch to UTF-8.
                        connectionTested = true;
                        _urlEncoding = System.Text.Encoding.UTF8;
                    }
                    else
                        connectionTested = false;
                }
                catch (Exception ex)
                {
                    // Any exception, including one from a parse, counts as an invalid connection
                    // rather than propagating to the caller.
                    connectionTested = false;
                }
            }

            // Reset on every path, also when the probe was skipped, so the next call can probe
            // again.
            testUnderway = false;
            return connectionTested;
        }

        /// <summary>
        /// Tries the stored settings and, if they fail, normalises Uid, Pwd and BaseUrl and tries
        /// again, keeping the normalised values only when the second probe succeeds. It runs only
        /// when no successful test is recorded and no correction is already running.
        /// </summary>
        public void TryToCorrectConnectionParamaters()
        {
            if (!connectionTested && !correctionUnderway)
            {
                // Must be set before ConnectionIsValid is called, otherwise the probe search would
                // call back into this method.
                correctionUnderway = true;

                // Originals kept so a failed correction leaves the configuration exactly as the
                // caller set it.
                string origUid = _Uid, origPwd = _Pwd, origUrl = _BaseUrl;

                if (!ConnectionIsValid())
                {
                    // Maybe user added space by mistake => Trim all params
                    _Uid = _Uid.Trim();
                    _Pwd = _Pwd.Trim();
                    _BaseUrl = _BaseUrl.Trim();

                    if (_BaseUrl.EndsWith("/"))
                        _BaseUrl = _BaseUrl.Remove(_BaseUrl.Length - 1);
                    if (_BaseUrl.Contains("/Start.do"))
                        _BaseUrl = _BaseUrl.Remove(_BaseUrl.IndexOf("/Start.do"));
                    if (_BaseUrl.Contains("/eframe_"))
                        _BaseUrl = _BaseUrl.Remove(_BaseUrl.IndexOf("/eframe_"));

                    if (!_BaseUrl.EndsWith("/pelvevel"))
                        _BaseUrl += "/pelvevel";

                    if (!_BaseUrl.StartsWith("http"))
                        _BaseUrl = "http://" + BaseUrl;
                }

                // A second probe runs on both paths; when the first one had passed, this simply
                // re-confirms the unchanged settings.
                if (!ConnectionIsValid())
                {
                    _Uid = origUid;
                    _Pwd = origPwd;
                    _BaseUrl = origUrl;
                }
            }
            // Cleared even when the outer condition skipped the correction, so the flag never
            // stays set after this method returns.
            correctionUnderway = false;
            
        }

        /// <summary>
        /// Sends a query clause to search.ws and returns the parsed XML response. Failures come
        /// back as an "error" document with a "description" child rather than as exceptions. If the
        /// server returns an empty result and removing diacritics changes the clause, the stripped
        /// clause is searched instead.
        /// </summary>
        public XDocument PelvevelSearch(string EQLClause)
        {
            // The protocol setting is process-wide; it is reassigned here because PelvevelUpdate
            // may have narrowed it to a single TLS version.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            try
            {
                // Skipped while a correction is running, which is how the probe search issued by
                // ConnectionIsValid avoids recursing back into the correction.
                if(!correctionUnderway)
                    TryToCorrectConnectionParamaters();

                if (debugResponse != null)
                    debugResponse.Write("<pre>EQL: " + EQLClause + "</pre>");

                // PelvevelLoader appends "&attributeCodes=" to the clause: it stays a parameter of its own
                string URL = BaseUrl + "/search.ws?query=" + HttpUtility.UrlEncode(EQLClause, _urlEncoding).Replace("%26attributeCodes%3d", "&attributeCodes=") + "&SyratecRequestNumber=" + _requestNumber++;

                if(debugResponse != null)
                    debugResponse.Write("<pre>URL: " + URL + "</pre>");

                if (debugResponse != null)
                    debugResponse.Write("<pre>ENCODE: " + _urlEncoding + "</pre>");

                // The URL built above embeds _requestNumber with a post-increment, so the counter
                // advances even if the request then fails.
                WebRequest request = WebRequest.Create(URL);

                // The system default proxy, when there is one, is authenticated with the process's
                // own credentials, while the service itself gets the account's credentials below.
                var proxy = WebRequest.DefaultWebProxy;
                if (proxy != null)
                {
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    request.Proxy = proxy;

                    if (debugResponse != null)
                        debugResponse.Write("<pre>PROXY: " + proxy + "</pre>");
                }
                
                // The account credentials are given to the request, which presents them only when
                // the server issues an authentication challenge.
                NetworkCredential networkCredential = new NetworkCredential(_Uid,_Pwd);
                request.Credentials = networkCredential;
                // 30 × 60000 ms = 1,800,000 ms, i.e. a 30-minute timeout; the same value is used
                // by every request in this class that sets one.
                request.Timeout = 30 * 60000;
                WebResponse webResponse = request.GetResponse();
                
                
                Stream stream = webResponse.GetResponseStream();
                // Responses are always decoded as UTF-8, independent of the encoding chosen for
                // the query string.
                Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader reader = new StreamReader(stream, encoding);
                string webResult = reader.ReadToEnd();

                if (debugResponse != null)
                    debugResponse.Write("<pre>RESULT: " + webResult + "</pre>");

                reader.Close();

                stream.Close();
                webResponse.Close();

                reader.Dispose();
                stream.Dispose();

                // An empty result may come from a query with accented characters. In that case the
                // search is retried with EncodingTools.RemoveDiacritics applied. The retry happens
                // only when the stripped clause differs from the input, and that condition is what
                // ends the recursion.
                if(webResult.EndsWith("<result/>"))
                {
                    string newEQLClause = EncodingTools.RemoveDiacritics(EQLClause);
                    if(newEQLClause != EQLClause)
                    {
                        return PelvevelSearch(newEQLClause);
                    }
                }

                // A response that is not well-formed XML throws here and is turned into the error
                // document by the catch below.
                return XDocument.Parse(webResult);
            }
            catch (Exception ex)
            {
                // Same error shape as PelvevelUpdate, which is why ConnectionIsValid checks for an
                // "error" element and a "code" child: a locally built error never has a code.
                return new XDocument(new XElement("error", new XElement("description", ex.Message)));
            }



        }

        /// <summary>
        /// Copies a stream to a byte array in 16 KiB chunks until Read returns 0. An empty stream
        /// yields an empty array, and the input stream is not closed here.
        /// </summary>
        static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Opens a download and hands back the live response stream without reading it. No
        /// connection self-check runs, and no request number is added to the URL.
        /// </summary>
        public Stream GetDownloadFileStream(string AttributeId, string EntityId, string FileName)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            // Only the file name is URL-encoded; the entity and attribute ids go into the query
            // string as given.
            string URL = _BaseUrl + "/fileDownload.ws?fileName=" + HttpUtility.UrlEncode(FileName) 
                + "&entityId=" + EntityId + "&attributeId=" + AttributeId;

            WebRequest request = System.Net.WebRequest.Create(URL);

            var proxy = WebRequest.DefaultWebProxy;
            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
                request.Proxy = proxy;
            }

            NetworkCredential networkCredential = new NetworkCredential(_Uid, _Pwd);
            request.Credentials = networkCredential;
            request.Timeout = 30 * 60000;

            WebResponse webResponse = request.GetResponse();

            Stream stream = webResponse.GetResponseStream();

            // The caller owns this stream and must close it, since closing it is what releases the
            // underlying response.
            return stream;
        }

        /// <summary>
        /// Same request as GetDownloadFileStream, but it buffers the whole body through ReadFully
        /// and disposes the response before returning.
        /// </summary>
        public byte[] DownloadFileBytes(string AttributeId, string EntityId, string FileName)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            string URL = _BaseUrl + "/fileDownload.ws?fileName=" + HttpUtility.UrlEncode(FileName)
                + "&entityId=" + EntityId + "&attributeId=" + AttributeId;

            WebRequest request = System.Net.WebRequest.Create(URL);

            var proxy = WebRequest.DefaultWebProxy;
            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
                request.Proxy = proxy;
            }

            NetworkCredential networkCredential = new NetworkCredential(_Uid, _Pwd);
            request.Credentials = networkCredential;
            request.Timeout = 30 * 60000;

            // Both usings dispose the stream and response even when ReadFully throws, so
            // exceptions reach the caller without leaking the connection.
            using (WebResponse webResponse = request.GetResponse())
            using (Stream stream = webResponse.GetResponseStream())
            {
                return ReadFully(stream);
            }
        }

        /// <summary>
        /// Wraps each posted file's stream, name and content type for the upload helper and sends
        /// them all in one request through DoUpdate. An empty list sends a request with no files.
        /// </summary>
        public XDocument UploadFile(IList<HttpPostedFile> FilesToUpload, string AttributeId, string EntityId)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            Krystalware.UploadHelper.UploadFile[] filesToPelvevel = new Krystalware.UploadHelper.UploadFile[FilesToUpload.Count];
            for (int i = 0; i < FilesToUpload.Count; i++)
            {
                // The posted file's InputStream is passed through as is and read later by the
                // upload helper.
                filesToPelvevel[i] = new Krystalware.UploadHelper.UploadFile(FilesToUpload[i].InputStream, null, FilesToUpload[i].FileName, FilesToUpload[i].ContentType);
            }

            return DoUpdate(filesToPelvevel, AttributeId, EntityId);
        }

        /// <summary>
        /// Single-file overload for content already in memory; the byte array is wrapped in a
        /// MemoryStream, and DoUpdate sets the TLS protocols.
        /// </summary>
        public XDocument UploadFile(byte[] fileContent, string fileName, string fileContentType, string AttributeId, string EntityId)
        {
            Krystalware.UploadHelper.UploadFile[] filesToPelvevel = new Krystalware.UploadHelper.UploadFile[1];

            Stream fileStream = new MemoryStream(fileContent);
            filesToPelvevel[0] = new Krystalware.UploadHelper.UploadFile(fileStream, null, fileName, fileContentType);

            return DoUpdate(filesToPelvevel, AttributeId, EntityId);
        }

        /// <summary>
        /// Posts the files to fileUpload.ws as an "add" operation and parses the XML reply. Unlike
        /// search and import, it has no try/catch and no connection self-check, so network and
        /// parse errors reach the caller.
        /// </summary>
        private XDocument DoUpdate(Krystalware.UploadHelper.UploadFile[] fileToPelvevel, string AttributeId, string EntityId)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            // The request number is taken here, so every upload advances the shared counter.
            string URL = _BaseUrl + "/fileUpload.ws?operationType=add"
                + "&entityId=" + EntityId + "&attributeId=" + AttributeId + "&SyratecRequestNumber=" + _requestNumber++;

            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(URL);

            var proxy = WebRequest.DefaultWebProxy;
            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
                webRequest.Proxy = proxy;
            }

            NetworkCredential networkCredential = new NetworkCredential(_Uid, _Pwd);
            webRequest.Credentials = networkCredential;
            webRequest.Timeout = 30 * 60000;


            // entityId, attributeId and operationType are sent both in the query string and as
            // form fields of the multipart body.
            System.Collections.Specialized.NameValueCollection nameValueCollection = new System.Collections.Specialized.NameValueCollection();
            nameValueCollection["entityId"] = EntityId;
            nameValueCollection["attributeId"] = AttributeId;
            nameValueCollection["operationType"] = "add";

            // The helper receives the prepared request, the files, the form fields and the account
            // credentials, and returns the server's response.
            WebResponse webResponse = Krystalware.UploadHelper.HttpUploadHelper.Upload(webRequest, fileToPelvevel, nameValueCollection, _Uid, _Pwd);

            Stream stream = webResponse.GetResponseStream();

            Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
            StreamReader reader = new StreamReader(stream, encoding);
            string webResult = reader.ReadToEnd();

            reader.Close();
            stream.Close();
            webResponse.Close();

            reader.Dispose();
            stream.Dispose();

            // The reply is decoded as UTF-8 and must be XML, or XDocument.Parse throws to the
            // caller.
            return XDocument.Parse(webResult);
        }

        /// <summary>
        /// Posts an entity-set XML document to dataCardImport.ws, with import options as query
        /// parameters, and returns the server's XML reply. Failures come back as an "error"
        /// document with a "description" child, as in PelvevelSearch.
        /// </summary>
        public XDocument PelvevelUpdate(XDocument entitySetXML, string folderId, bool updateDataCards,
            bool createDataCards, bool ignoreUniqueChecks, bool createStaticAttributes,
            bool createEmptyReferences, bool removeEmptyValues, bool restrictUpdateToFolderId, string tlsVersion)
        {
            System.Net.ServicePointManager.SecurityProtocol = 
                System.Net.SecurityProtocolType.Tls
                | System.Net.SecurityProtocolType.Tls11
                | System.Net.SecurityProtocolType.Tls12;

            // A recognised tlsVersion narrows the process-wide protocol to that single version.
            // Because the setting is global, it also applies to other requests in the process
            // until another method resets it to all three versions.
            if (tlsVersion != null)
            {
                switch (tlsVersion)
                {
                    case "1.0":
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls;
                        break;
                    case "1.1":
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11;
                        break;
                    case "1.2":
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                        break;
                    // Any other string, such as "1.3" or "", keeps the three versions set above.
                    default:
                        break;
                }
            }

            try
            {                
                // Same self-check as PelvevelSearch; it may rewrite _BaseUrl, so the URL is built
                // only after it.
                if (!correctionUnderway)
                    TryToCorrectConnectionParamaters();
                
                string URL = _BaseUrl + "/dataCardImport.ws?version=1.1&SyratecRequestNumber=" + _requestNumber++;

                URL += "&folderId=" + folderId;
                // bool.ToString() yields "True" or "False", so parameters are sent capitalised,
                // e.g. "&updateDataCards=True".
                URL += "&updateDataCards=" + updateDataCards.ToString();
                URL += "&createDataCards=" + createDataCards.ToString();
                URL += "&ignoreUniqueChecks=" + ignoreUniqueChecks.ToString();
                URL += "&createStaticAttributes=" + createStaticAttributes.ToString();
                URL += "&createEmptyReferences=" + createEmptyReferences.ToString();
                URL += "&removeEmptyValues=" + removeEmptyValues.ToString();

                // The restriction reuses folderId as its value; when the flag is false, the
                // parameter is omitted entirely.
                if (restrictUpdateToFolderId)
                {
                    URL += "&restrictUpdateToFolderId=" + folderId;
                }

                WebRequest request = System.Net.WebRequest.Create(URL);

                var proxy = WebRequest.DefaultWebProxy;
                if (proxy != null)
                {
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    request.Proxy = proxy;
                }

                request.Method = "POST";
                request.Timeout = 30 * 60000;

                NetworkCredential networkCredential = new NetworkCredential(_Uid, _Pwd);
                request.Credentials = networkCredential;

                // XDocument.ToString() leaves out the XML declaration, so it is prepended
                // explicitly. A document without a declaration concatenates a null, which adds
                // nothing.
                string postData = entitySetXML.Declaration + entitySetXML.ToString();
                // The body is encoded with Encoding.Default while the response is read as UTF-8.
                // ContentLength is taken from the byte count, not the character count, so
                // characters outside ASCII are counted correctly.
                byte[] byteArray = Encoding.Default.GetBytes(postData);

                request.ContentLength = byteArray.Length;

                Stream dataStream = request.GetRequestStream();
                // The write gets the same 30-minute limit as the request, since large entity sets
                // may take long to upload.
                dataStream.WriteTimeout = 30 * 60000;
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse webResponse = request.GetResponse();

                Stream stream = webResponse.GetResponseStream();

                Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader reader = new StreamReader(stream, encoding);
                string webResult = reader.ReadToEnd();

                stream.Close();
                webResponse.Close();

                dataStream.Dispose();
                reader.Dispose();
                stream.Dispose();

                return XDocument.Parse(webResult);
            }
            catch (Exception ex)
            {
                return new XDocument(new XElement("error", new XElement("description", ex.Message)));
            }
        }

        /// <summary>
        /// Derives GuiUrl from BaseUrl and makes sure JSessionId and Csrf describe a logged-in GUI
        /// session. An existing session is reused if it still answers. Otherwise it gets a fresh
        /// session cookie and CSRF token, tries NTLM through Start.do, and falls back to a form
        /// login with Uid and Pwd. It returns false only when some step throws.
        /// </summary>
        public bool InitializeGuiConnection()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            try
            {
                bool sessionValid = false;

                _GuiUrl = _BaseUrl;
                if (_GuiUrl.Contains("/api/"))
                {
                    _GuiUrl = _GuiUrl.Replace("/api/", "/");
                }
                if (!_GuiUrl.EndsWith("/"))
                {
                    _GuiUrl += "/";
                }

                // Is this session still valid?                
                if (!string.IsNullOrEmpty(_JSessionId))
                {
                    // A probe of user-preferences with the stored cookie. A response with a known
                    // Content-Length, or a 404, is taken as proof that the session is still
                    // accepted.
                    Uri url = null;
                    string strUrl = _GuiUrl + "resources/user-preferences";
                    Uri.TryCreate(strUrl, UriKind.Absolute, out url);
                    HttpWebRequest testRequest = (HttpWebRequest)WebRequest.Create(url);
                    testRequest.PreAuthenticate = false;
                    testRequest.AllowAutoRedirect = true;
                    testRequest.Headers["Cookie"] = _JSessionId;
                    try
                    {
                        using (HttpWebResponse testResponse = (HttpWebResponse)testRequest.GetResponse())
                        {
                            if (testResponse.ContentLength != -1)
                                sessionValid = true;
                        }
                    }
                    catch (WebException webEx)
                    {
                        // A 404 means the server recognised the session but has no such resource,
                        // so the session still counts as valid; any other HTTP error leaves it
                        // invalid.
                        if (webEx.Response is HttpWebResponse && (webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                            sessionValid = true;
                    }
                }
                if (sessionValid)
                    return true;

                // Cookies are invalid. Lets make new one
                CredentialCache cache = new CredentialCache();
                // This NTLM credential cache is attached only to the Start.do request further
                // down; the other GUI requests carry just the cookie.
                cache.Add(new Uri(_GuiUrl), "NTLM", new NetworkCredential(_Uid, _Pwd)); 
                
                //First get trusted JSESSIONID
                Uri uri = null;
                Uri.TryCreate(_GuiUrl, UriKind.Absolute, out uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.PreAuthenticate = false;
                request.AllowAutoRedirect = true;

                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();

                // Only the first "name=value" segment of Set-Cookie is kept. For example,
                // "JSESSIONID=abc; Path=/; HttpOnly" becomes "JSESSIONID=abc". A response without
                // Set-Cookie throws here, and the method returns false.
                _JSessionId = webResponse.Headers["Set-Cookie"].Split(';')[0].Trim();
                webResponse.Close();

                // The script page for this session embeds the CSRF token that every later login
                // form post must include.
                string urlToCall = _GuiUrl + "js/bssMain.js.jsp";
                Uri.TryCreate(urlToCall, UriKind.Absolute, out uri);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.PreAuthenticate = false;
                webRequest.AllowAutoRedirect = true;
                webRequest.Headers["Cookie"] = _JSessionId;
                HttpWebResponse responseWeb = (HttpWebResponse)webRequest.GetResponse();

                Stream stream = responseWeb.GetResponseStream();
                StreamReader webReader = new StreamReader(stream);

                string newJsResult = webReader.ReadToEnd();
                responseWeb.Close();

                // A failed match yields an empty group value, not null, and that is what the
                // IsNullOrEmpty check below detects.
                Regex regex = new Regex("name=\"csrf\" value=\"([^\"]+)\"");
                Match match = regex.Match(newJsResult);

                _Csrf = match.Groups[1].ToString();


                if (string.IsNullOrEmpty(_Csrf))
                {
                    throw new Exception("Cannot create trusted session");
                }

                // Start.do is the one request sent with the NTLM credential cache. Its page is
                // scanned for a kickoutSessionId field, which the server includes when the user
                // already has another session.
                string urlCheck = _GuiUrl + "Start.do";
                Uri.TryCreate(urlCheck, UriKind.Absolute, out uri);
                HttpWebRequest webRequestCheck = (HttpWebRequest)WebRequest.Create(uri);
                webRequestCheck.Credentials = cache;
                webRequestCheck.PreAuthenticate = false;
                webRequestCheck.AllowAutoRedirect = true;
                webRequestCheck.Headers["Cookie"] = _JSessionId;
                WebResponse webResponseCheck = webRequestCheck.GetResponse();

                Stream streamCheck = webResponseCheck.GetResponseStream();
                webReader = new StreamReader(streamCheck);
                string result = webReader.ReadToEnd();
                webResponseCheck.Close();

                // This field's value is in single quotes, unlike the double-quoted csrf field, so
                // the two patterns differ.
                Regex regex2 = new Regex("name=\"kickoutSessionId\" value='([^']+)'");
                Match match2 = regex2.Match(result);

                string kid = match2.Groups[1].ToString();

               

                // When a kickoutSessionId is present, it is posted back to Login.do with the CSRF
                // token and the user id, to continue with this session.
                if (!string.IsNullOrEmpty(kid))
                {
                    string postData = "csrf=" + _Csrf + "&nextAction=&kickoutSessionId=" + kid + "&userUID=" + HttpUtility.UrlEncode(_Uid);

                    byte[] byteArray = Encoding.ASCII.GetBytes(postData);

                    string urlLogin = _GuiUrl + "Login.do";
                    Uri.TryCreate(urlLogin, UriKind.Absolute, out uri);
                    HttpWebRequest webRequestLogin = (HttpWebRequest)WebRequest.Create(uri);
                    webRequestLogin.Method = "POST";
                    webRequestLogin.ContentType = "application/x-www-form-urlencoded";
                    webRequestLogin.Headers["Cookie"] = _JSessionId;
                    webRequestLogin.ContentLength = byteArray.Length;

                    using (Stream dataStream = webRequestLogin.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }

                    webRequestLogin.GetResponse().Close();
                }

                // Re-probes the session after the NTLM attempt, with the same rules as above: any
                // success or a 404 counts as logged in.
                urlToCall = _GuiUrl + "resources/user-preferences";
                Uri.TryCreate(urlToCall, UriKind.Absolute, out uri);
                HttpWebRequest checkWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                checkWebRequest.PreAuthenticate = false;
                checkWebRequest.AllowAutoRedirect = true;
                checkWebRequest.Headers["Cookie"] = _JSessionId;

                try
                {
                    checkWebRequest.GetResponse().Close();
                    sessionValid = true;
                }
                catch (WebException webEx)
                {
                    if (webEx.Response is HttpWebResponse && (webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                        sessionValid = true;
                }

                // Fallback form login with Uid and Pwd. NoNTLMAuth=true is part of the posted
                // form, and the same kickoutSessionId handling follows.
                if (!sessionValid)
                {
                    // The user id and password are URL-encoded, since they may contain '&', '=' or
                    // '+'; the CSRF token and the empty fields are sent as they are.
                    string postData2 = "NoNTLMAuth=true&language=&nextAction=&userUID=" + HttpUtility.UrlEncode(_Uid) + "&userPassword=" + HttpUtility.UrlEncode(_Pwd) + "&csrf=" + _Csrf;

                    byte[] byteArray2 = Encoding.ASCII.GetBytes(postData2);

                    string urlLogin = _GuiUrl + "Login.do";
                    Uri.TryCreate(urlLogin, UriKind.Absolute, out uri);
                    HttpWebRequest webRequestLogin = (HttpWebRequest)WebRequest.Create(uri);
                    webRequestLogin.Method = "POST";
                    webRequestLogin.ContentType = "application/x-www-form-urlencoded";
                    webRequestLogin.Headers["Cookie"] = _JSessionId;
                    webRequestLogin.ContentLength = byteArray2.Length;

                    using (Stream dataStream = webRequestLogin.GetRequestStream())
                    {
                        dataStream.Write(byteArray2, 0, byteArray2.Length);
                    }

                    WebResponse responseLogin = webRequestLogin.GetResponse();

                    Stream stream3 = responseLogin.GetResponseStream();
                    webReader = new StreamReader(stream3);
                    string result3 = webReader.ReadToEnd();
                    responseLogin.Close();

                    // The login response is scanned for the same single-quoted kickoutSessionId
                    // field, in case the password login also reported another session.
                    Regex regex3 = new Regex("name=\"kickoutSessionId\" value='([^']+)'");
                    Match match3 = regex3.Match(result3);

                    string kid3 = match3.Groups[1].ToString();

                    if (!string.IsNullOrEmpty(kid3))
                    {
                        string postData91 = "csrf=" + _Csrf + "&nextAction=&kickoutSessionId=" + kid3 + "&userUID=" + HttpUtility.UrlEncode(_Uid);

                        byte[] byteArray91 = Encoding.ASCII.GetBytes(postData91);

                        string urlLogin91 = _GuiUrl + "Login.do";
                        Uri.TryCreate(urlLogin91, UriKind.Absolute, out uri);
                        HttpWebRequest webRequestLogin91 = (HttpWebRequest)WebRequest.Create(uri);
                        webRequestLogin91.Method = "POST";
                        webRequestLogin91.ContentType = "application/x-www-form-urlencoded";
                        webRequestLogin91.Headers["Cookie"] = _JSessionId;
                        webRequestLogin91.ContentLength = byteArray91.Length;

                        using (Stream dataStream = webRequestLogin91.GetRequestStream())
                        {
                            dataStream.Write(byteArray91, 0, byteArray91.Length);
                        }

                        webRequestLogin91.GetResponse().Close();
                    }
                }
                // Reaching this line means every request completed without an exception. The
                // session is not probed again after the password login.
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, from a missing cookie header to a missing CSRF token, is reported
                // only as false.
                return false;
            }
        }

        /// <summary>
        /// IdP-backed variant of InitializeGuiConnection that logs in with GuiUid and GuiPwd. It
        /// follows the service's redirect to the IdP, posts the password there, relays the returned
        /// SAML response to the service-provider endpoint to get a shibsession cookie, and then
        /// builds the GUI session and CSRF token on top of it. It returns whether the final
        /// user-preferences probe succeeds.
        /// </summary>
        public bool InitializeGuiConnectionEIM()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            try
            {
                bool sessionValid = false;

                _GuiUrl = _BaseUrl;
                if (_GuiUrl.Contains("/api/"))
                {
                    _GuiUrl = _GuiUrl.Replace("/api/", "/");
                }
                if (!_GuiUrl.EndsWith("/"))
                {
                    _GuiUrl += "/";
                }

                // Get IDM login URL
                string urlLogin = _GuiUrl.Replace("itsm", "idm");

                // Is this session still valid?
                if (!string.IsNullOrEmpty(_JSessionId) && !string.IsNullOrEmpty(_Shibsession))
                {
                    // Reuse is tried only when both cookies are present; the probe sends them
                    // together in one Cookie header.
                    Uri url = null;
                    string strUrl = _GuiUrl + "resources/user-preferences";
                    Uri.TryCreate(strUrl, UriKind.Absolute, out url);
                    HttpWebRequest testRequest = (HttpWebRequest)WebRequest.Create(url);
                    testRequest.PreAuthenticate = false;
                    // a redirect (to the sign-in) is not followed: it means the session is not valid
                    testRequest.AllowAutoRedirect = false;
                    testRequest.Headers["Cookie"] = _JSessionId + "; " + _Shibsession;
                    try
                    {
                        using (HttpWebResponse testResponse = (HttpWebResponse)testRequest.GetResponse())
                        {
                            // Any 2xx status counts as valid. A 3xx response does not throw with
                            // redirects disabled, and it fails this check.
                            if ((int)testResponse.StatusCode < 300)
                                sessionValid = true;
                        }
                    }
                    catch (WebException webEx)
                    {
                        if (webEx.Response is HttpWebResponse && (webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                            sessionValid = true;
                    }
                }
                if (sessionValid)
                    return true;

                // Cookies are invalid. Lets make new ones by authenticating via IDM. First get trusted JSESSIONID from ITSM
                CredentialCache cache = new CredentialCache();
                cache.Add(new Uri(_GuiUrl), "NTLM", new NetworkCredential(_GuiUid, _GuiPwd)); 
                Uri uri = null;
                Uri.TryCreate(_GuiUrl, UriKind.Absolute, out uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                // Redirects are disabled so the Location header of the service's redirect to the
                // IdP can be read, and it is expected to carry a SAMLRequest parameter.
                request.PreAuthenticate = true;
                request.AllowAutoRedirect = false;
                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                string URI2 = webResponse.GetResponseHeader("Location");
                webResponse.Close();
                // The text between "SAMLRequest=" and "&RelayState=" is taken from the redirect
                // URL. Without a SAMLRequest parameter, indexing [1] throws, and the method
                // returns false.
                string samlRequest = URI2.Split(new string[] { "SAMLRequest=" }, StringSplitOptions.None)[1];
                samlRequest = samlRequest.Split(new string[] { "&RelayState=" }, StringSplitOptions.None)[0];
                samlRequest = Uri.UnescapeDataString(samlRequest);

                // Decode request to see RelayState value
                AccountSettings accounts = new AccountSettings();
                Response response = new Response(accounts);
                // The URL-unescaped request is passed to the SAML helper's InflateXml for
                // decoding.
                XmlDocument decodedResponse = response.InflateXml(samlRequest);

                // Call IDM login and then get authentication cookie
                Uri.TryCreate(URI2, UriKind.Absolute, out uri);
                HttpWebRequest webRequest2 = (HttpWebRequest)WebRequest.Create(uri);
                webRequest2.PreAuthenticate = false;
                webRequest2.AllowAutoRedirect = false;
                // This first IdP request sets the cookies that the following IdP steps must send
                // back.
                HttpWebResponse webResponse2 = (HttpWebResponse)webRequest2.GetResponse();

                // The regex needs a ';' right after the value. A cookie that ends the header
                // without one yields an empty value, leaving just "JSESSIONID=".
                string cookie3 = webResponse2.Headers["Set-Cookie"];	
                webResponse2.Close();
                Regex regexIDM = new Regex("JSESSIONID=([^;]+);");
    	        Match matchIDM =  regexIDM.Match(cookie3);
                _JSessionId = "JSESSIONID=" + matchIDM.Groups[1].ToString();

                regexIDM = new Regex("_idp_authn_lc_key=([^;]+);");
                matchIDM =  regexIDM.Match(cookie3);
                string _IDMsession = "_idp_authn_lc_key=" + matchIDM.Groups[1].ToString();

                // Headers stay readable after Close. The next hop comes from this response's
                // Location header.
                URI2 = webResponse2.GetResponseHeader("Location");
                Uri.TryCreate(URI2, UriKind.Absolute, out uri);
                HttpWebRequest webRequest3 = (HttpWebRequest)WebRequest.Create(uri);
                webRequest3.PreAuthenticate = false;
                webRequest3.AllowAutoRedirect = false;
                webRequest3.Headers["Cookie"] = _IDMsession + "; " + _JSessionId; 
                // The response to this hop is discarded; the request only moves the IdP login flow
                // forward with both cookies.
                webRequest3.GetResponse().Close();

                // Now authenticate to idp
                string postData = "j_username=" + HttpUtility.UrlEncode(_GuiUid) + "&j_password=" + HttpUtility.UrlEncode(_GuiPwd);

                byte[] byteArray = Encoding.ASCII.GetBytes(postData);

                Uri.TryCreate(urlLogin + "login/password_check", UriKind.Absolute, out uri);
                HttpWebRequest webRequestLogin = (HttpWebRequest)WebRequest.Create(uri);
                webRequestLogin.PreAuthenticate = false;
                webRequestLogin.AllowAutoRedirect = false;
                webRequestLogin.KeepAlive = true;
                // With Expect100Continue turned off, the form body is sent with the headers
                // instead of waiting for a 100 Continue reply first.
                webRequestLogin.ServicePoint.Expect100Continue = false;
            
                webRequestLogin.Method = "POST";
                webRequestLogin.ContentType = "application/x-www-form-urlencoded";
                webRequestLogin.Headers["Cookie"] = _IDMsession + "; " + _JSessionId;
                webRequestLogin.ContentLength = byteArray.Length;

                using (Stream dataStream = webRequestLogin.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }

                HttpWebResponse responseLogin = (HttpWebResponse)webRequestLogin.GetResponse();

                // A successful password check returns a new JSESSIONID and an _idp_session cookie.
                // Both are parsed with the same trailing-';' rule as above.
                string cookie4 = responseLogin.Headers["Set-Cookie"];
                regexIDM = new Regex("JSESSIONID=([^;]+);");
    	        matchIDM =  regexIDM.Match(cookie4);
                _JSessionId = "JSESSIONID=" + matchIDM.Groups[1].ToString();

                regexIDM = new Regex("_idp_session=([^;]+);");
                matchIDM =  regexIDM.Match(cookie4);
                string _IDPsession = "_idp_session=" + matchIDM.Groups[1].ToString();

                // With no Location header, URI2 keeps its previous value, so the next request goes
                // to the earlier redirect target again.
                if (responseLogin.Headers["Location"] != null)
                    URI2 = responseLogin.GetResponseHeader("Location");
                responseLogin.Close();
                Uri.TryCreate(URI2, UriKind.Absolute, out uri);

                // Get URL from the other login page
                HttpWebRequest webRequestLogin2 = (HttpWebRequest)WebRequest.Create(uri);
                webRequestLogin2.PreAuthenticate = false;
                webRequestLogin2.AllowAutoRedirect = false;
                // All three IdP cookies are sent, so the IdP returns the page carrying the SAML
                // response form.
                webRequestLogin2.Headers["Cookie"] = _IDMsession + "; " + _JSessionId + "; " + _IDPsession;

                HttpWebResponse responseLogin2 = (HttpWebResponse)webRequestLogin2.GetResponse();

                Stream stream3 = responseLogin2.GetResponseStream();
                StreamReader webReader = new StreamReader(stream3, Encoding.UTF8);
                string result3 = webReader.ReadToEnd();
                responseLogin2.Close();

                // Hidden field values may arrive HTML-escaped, so they are decoded before the
                // regexes extract them.
                result3 = HttpUtility.HtmlDecode(result3);

                Regex regex2 = new Regex("name=\"SAMLResponse\" value=\"([^\"]+)\"");
                Match match2 = regex2.Match(result3);
                string SAMLResponse = match2.Groups[1].ToString();
                // SAMLResponse and RelayState are URL-encoded for the form body, because values
                // such as base64 contain '+', '/' and '='.
                SAMLResponse = HttpUtility.UrlEncode(SAMLResponse);

                regex2 = new Regex("name=\"RelayState\" value=\"([^\"]+)\"");
                match2 = regex2.Match(result3);
                string RelayState = match2.Groups[1].ToString();
                RelayState = HttpUtility.UrlEncode(RelayState);

                string postData2 = "RelayState=" + RelayState + "&SAMLResponse=" + SAMLResponse;

                byte[] byteArray2 = Encoding.ASCII.GetBytes(postData2);

                string returnUrl = _GuiUrl.Replace("itsm/", "") + "Shibboleth.sso/SAML2/POST";
                Uri.TryCreate(returnUrl, UriKind.Absolute, out uri);

                HttpWebRequest webRequestReturn = (HttpWebRequest)WebRequest.Create(uri);
                webRequestReturn.PreAuthenticate = false;
                webRequestReturn.AllowAutoRedirect = false;
                webRequestReturn.KeepAlive = true;
                webRequestReturn.ServicePoint.Expect100Continue = false;
                webRequestReturn.Method = "POST";
                webRequestReturn.ContentType = "application/x-www-form-urlencoded";
                webRequestReturn.ContentLength = byteArray2.Length;

                using (Stream dataStream = webRequestReturn.GetRequestStream())
                {
                    dataStream.Write(byteArray2, 0, byteArray2.Length);
                }

                HttpWebResponse responseReturn = (HttpWebResponse)webRequestReturn.GetResponse();
                string cookie5 = responseReturn.Headers["Set-Cookie"];
                // The capture keeps the cookie name's suffix together with its value, e.g.
                // "_shibsession_xyz=abc", and "_shibsession_" is put back in front of it.
                regexIDM = new Regex("_shibsession_([^;]+);");
    	        matchIDM =  regexIDM.Match(cookie5);
                _Shibsession = "_shibsession_" + matchIDM.Groups[1].ToString();
                responseReturn.Close();

                // Get trusted ITSM session
                Uri.TryCreate(_GuiUrl, UriKind.Absolute, out uri);
                HttpWebRequest request2 = (HttpWebRequest)WebRequest.Create(uri);
                request2.PreAuthenticate = true;
                request2.AllowAutoRedirect = true;
                request2.Headers["Cookie"] = _Shibsession;
                HttpWebResponse webResponse4 = (HttpWebResponse)request2.GetResponse();
                // With the shibsession cookie the GUI issues its own session; as in
                // InitializeGuiConnection, only the first Set-Cookie segment is kept.
                _JSessionId = webResponse4.Headers["Set-Cookie"].Split(';')[0].Trim();
                webResponse4.Close();

                string urlToCall = _GuiUrl + "js/bssMain.js.jsp";
                Uri.TryCreate(urlToCall, UriKind.Absolute, out uri);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.PreAuthenticate = true;
                webRequest.AllowAutoRedirect = true;
                webRequest.Headers["Cookie"] = _JSessionId + "; " + _Shibsession;
                HttpWebResponse responseWeb = (HttpWebResponse)webRequest.GetResponse();

                Stream stream = responseWeb.GetResponseStream();
                webReader = new StreamReader(stream);
                string newJsResult = webReader.ReadToEnd();
                responseWeb.Close();

                Regex regex = new Regex("name=\"csrf\" value=\"([^\"]+)\"");
                Match match = regex.Match(newJsResult);
                // The same CSRF scrape as the plain GUI login; an empty match throws and makes the
                // method return false.
                _Csrf = match.Groups[1].ToString();

                if (string.IsNullOrEmpty(_Csrf))
                {
                    throw new Exception("Cannot create trusted session");
                }
               
                // Check if logged in on this server already
                urlLogin = _GuiUrl + "Login.do";
                // Login.do is fetched with both cookies. A new Set-Cookie on the response replaces
                // JSessionId, and the page is checked for a pending kickoutSessionId.
                Uri.TryCreate(urlLogin, UriKind.Absolute, out uri);
                webRequestLogin = (HttpWebRequest)WebRequest.Create(uri);
                webRequestLogin.PreAuthenticate = true;
                webRequestLogin.AllowAutoRedirect = true;
                webRequestLogin.Headers["Cookie"] = _JSessionId + "; " + _Shibsession;
                responseLogin = (HttpWebResponse)webRequestLogin.GetResponse();
                if (responseLogin.Headers["Set-Cookie"] != null)
                {
                    _JSessionId = responseLogin.Headers["Set-Cookie"].Split(';')[0].Trim();
                }
                stream3 = responseLogin.GetResponseStream();
                StreamReader webReader2 = new StreamReader(stream3);
                result3 = webReader2.ReadToEnd();
                responseLogin.Close();

                regex2 = new Regex("name=\"kickoutSessionId\" value='([^']+)'");
                match2 = regex2.Match(result3);
                string kid = match2.Groups[1].ToString();

                if (!string.IsNullOrEmpty(kid))
                {
                    // The user id for the kickout post is taken from the page's userUID field
                    // rather than from GuiUid, which may differ from the identity the IdP
                    // asserted.
                    Regex regex20 = new Regex("name=\"userUID\" value='([^']+)'");
                    Match match20 = regex20.Match(result3);
                    string uid2 = match20.Groups[1].ToString();
                    string postData90 = "csrf=" + _Csrf + "&nextAction=&kickoutSessionId=" + kid + "&userUID=" + HttpUtility.UrlEncode(uid2);
                    byte[] byteArray90 = Encoding.ASCII.GetBytes(postData90);
                    string urlLogin91 = _GuiUrl + "Login.do";
                    Uri.TryCreate(urlLogin91, UriKind.Absolute, out uri);
                    HttpWebRequest webRequestLogin91 = (HttpWebRequest)WebRequest.Create(uri);
                    webRequestLogin91.Method = "POST";
                    webRequestLogin91.ContentType = "application/x-www-form-urlencoded";
                    webRequestLogin91.Headers["Cookie"] = _JSessionId + "; " + _Shibsession;
                    webRequestLogin91.ContentLength = byteArray90.Length;
                    using (Stream dataStream = webRequestLogin91.GetRequestStream())
                    {
                        dataStream.Write(byteArray90, 0, byteArray90.Length);
                    }
                    WebResponse responseLogin91 = webRequestLogin91.GetResponse();
                    if (responseLogin91.Headers["Set-Cookie"] != null)
                    {
                        _JSessionId = responseLogin91.Headers["Set-Cookie"].Split(';')[0].Trim();
                    }
                    responseLogin91.Close();

                    // urlToCall still points to the script page. After the kickout post the
                    // session may have changed, so the CSRF token is scraped again for it.
                    Uri.TryCreate(urlToCall, UriKind.Absolute, out uri);
                    HttpWebRequest webRequest20 = (HttpWebRequest)WebRequest.Create(uri);
                    webRequest20.PreAuthenticate = true;
                    webRequest20.AllowAutoRedirect = true;
                    webRequest20.Headers["Cookie"] = _JSessionId + "; " + _Shibsession;
                    HttpWebResponse responseWeb20 = (HttpWebResponse)webRequest20.GetResponse();

                    stream = responseWeb20.GetResponseStream();
                    webReader = new StreamReader(stream);
                    newJsResult = webReader.ReadToEnd();
                    responseWeb20.Close();

                    regex = new Regex("name=\"csrf\" value=\"([^\"]+)\"");
                    match = regex.Match(newJsResult);

                    _Csrf = match.Groups[1].ToString();
                    
                    if (string.IsNullOrEmpty(_Csrf))
                    {
                        throw new Exception("Cannot create trusted session");
                    }
                }

                string urlToCall2 = _GuiUrl + "resources/user-preferences";
                Uri.TryCreate(urlToCall2, UriKind.Absolute, out uri);
                HttpWebRequest checkWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                checkWebRequest.PreAuthenticate = false;
                // Redirects stay off here so that being sent to a sign-in page shows up as a 3xx
                // status instead of a followed redirect.
                checkWebRequest.AllowAutoRedirect = false;
                checkWebRequest.Headers["Cookie"] = _JSessionId + "; " + _Shibsession;

                try
                {
                    using (HttpWebResponse check = (HttpWebResponse)checkWebRequest.GetResponse())
                    {
                        // a redirect (to the sign-in) raises no exception, and it is no valid session
                        sessionValid = (int)check.StatusCode < 300;
                    }
                }
                catch (WebException webEx)
                {
                    if (webEx.Response is HttpWebResponse && (webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                        sessionValid = true;
                }
                
                // Unlike InitializeGuiConnection, this variant returns the final probe result, so
                // a completed flow can still report false.
                return sessionValid;
            }
            catch (Exception ex)
            {
                // Any exception along the IdP chain, such as a missing header, cookie or form
                // field, is reported only as false.
                return false;
            }
        }
    }
}
