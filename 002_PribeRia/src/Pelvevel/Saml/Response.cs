/*
 * Inflates a SAML message: the text is base64-decoded, decompressed as raw deflate and loaded into
 * an XmlDocument with its whitespace kept.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace PribeRia.Pelvevel.Saml
{
    public class Response
    {
        private AccountSettings accountSettings;

        public Response(AccountSettings accountSettings)
        {
            this.accountSettings = accountSettings;
        }

        /// <summary>
        /// Reads a base64 encoded, raw deflated SAML message (the HTTP redirect binding) into an XmlDocument.
        /// </summary>
        public XmlDocument InflateXml(string samlMessage)
        {
            // Text that is not valid base64 throws FormatException here; bad deflate data or bad
            // XML throws while loading.
            byte[] deflated = Convert.FromBase64String(samlMessage);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true;
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(deflated), CompressionMode.Decompress))
            {
                xmlDoc.Load(inflater);
            }
            return xmlDoc;
        }
    }
}
