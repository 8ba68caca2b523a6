using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace PribeRia.Pelvevel.Saml
{
    /// <summary>
    /// Holds one loaded certificate in a public field. Each LoadCertificate call replaces it.
    /// </summary>
    public class Certificate
    {
        public X509Certificate2 cert;


        /// <summary>
        /// Loads a certificate from parameters. Each character is taken as one byte. 
        /// </summary>
        /// <param name="certificate"></param>
        public void LoadCertificate(string certificate)
        {
            cert = new X509Certificate2(StringToByteArray(certificate));

        }

        /// <summary>
        /// Loads a certificate from byte array. 
        /// </summary>
        /// <param name="certificate"></param>
        public void LoadCertificate(byte[] certificate)
        {
            cert = new X509Certificate2(certificate);

        }

        /// <summary>
        /// The cast keeps only the low 8 bits of each character. Input should therefore hold
        /// characters 0–255, one per byte.
        /// </summary>
        private byte[] StringToByteArray(string st)
        {
            byte[] bytes = new byte[st.Length];
            for (int i = 0; i < st.Length; i++)
            {
                bytes[i] = (byte)st[i];
            }
            return bytes;
        }

    }
}
