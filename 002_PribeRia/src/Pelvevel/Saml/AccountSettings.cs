namespace PribeRia.Pelvevel.Saml
{
    /// <summary>
    /// Settings of the SAML account that a Response is read with.
    /// </summary>
    public class AccountSettings
    {
    }
}
