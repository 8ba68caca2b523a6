// Replacement of Krystalware.UploadHelper, which no registry serves: only the members that
// PribeRia calls. It posts form fields and files as multipart/form-data.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace Krystalware.UploadHelper
{
    public class UploadFile
    {
        public UploadFile(Stream data, string fieldName, string fileName, string contentType)
        {
            Data = data;
            FieldName = fieldName;
            FileName = fileName;
            ContentType = contentType;
        }

        public Stream Data { get; set; }
        public string FieldName { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
    }

    public static class HttpUploadHelper
    {
        public static WebResponse Upload(HttpWebRequest req, UploadFile[] files, NameValueCollection form, string uid, string pwd)
        {
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            req.Credentials = new NetworkCredential(uid, pwd);
            req.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(uid + ":" + pwd));

            MemoryStream body = new MemoryStream();
            foreach (string name in form.AllKeys)
            {
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + form[name] + "\r\n");
            }
            foreach (UploadFile file in files)
            {
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + (file.FieldName ?? "file") + "\"; filename=\"" + file.FileName + "\"\r\n"
                    + "Content-Type: " + (file.ContentType ?? "application/octet-stream") + "\r\n\r\n");
                file.Data.CopyTo(body);
                Write(body, "\r\n");
            }
            Write(body, "--" + boundary + "--\r\n");

            req.ContentLength = body.Length;
            using (Stream requestStream = req.GetRequestStream())
            {
                body.WriteTo(requestStream);
            }
            return req.GetResponse();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
