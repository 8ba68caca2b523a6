// Replacement of Rsft.HttpCookieSecure, which no registry serves: only the member that PribeRia
// calls. A secure cookie's value is MachineKey-protected bytes in URL token form.
using System.Text;
using System.Web;
using System.Web.Security;

namespace Rsft.HttpCookieSecure
{
    public static class CookieSecure
    {
        public static HttpCookie Decode(HttpCookie cookie)
        {
            byte[] plain = MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(cookie.Value));
            HttpCookie decoded = new HttpCookie(cookie.Name);
            decoded.Value = Encoding.UTF8.GetString(plain);
            return decoded;
        }
    }
}
