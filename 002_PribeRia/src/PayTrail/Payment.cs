/*
 * Holds the fields of a Paytrail payment request, renders them as hidden HTML form inputs with a
 * signature, and checks the codes returned on the return and cancel callbacks. Callers set the
 * properties and add PaymentItem rows to ItemList, then call getPaymentRequestFieldset. That
 * method emits each field HTML-encoded and ends with an AUTHCODE input that CalculateAuthCode
 * computes from the raw values plus PaytrailMerchantKey. The merchant key is only hashed and is
 * not written into the form. Signing and both validators use RegistrationTools.CalculateHash, so
 * each code is 32 uppercase hex characters.
 */
using System.Net;
using System.Security.Cryptography;

namespace PribeRia.PayTrail
{
    public class Payment
    {
        /// <summary>
        /// Secret placed first in the signed string; it is not emitted as a form field.
        /// </summary>
        public string PaytrailMerchantKey { get; set; }
        public string MERCHANT_ID { get; set; }
        public string ORDER_NUMBER { get; set; }
        public string REFERENCE_NUMBER { get; set; }
        public string ORDER_DESCRIPTION { get; set; }
        public string CURRENCY { get; set; }
        public string RETURN_ADDRESS { get; set; }
        public string CANCEL_ADDRESS { get; set; }
        public string PENDING_ADDRESS { get; set; }
        public string NOTIFY_ADDRESS { get; set; }
        public string TYPE { get; set; }
        public string CULTURE { get; set; }
        public string PRESELECTED_METHOD { get; set; }
        public string MODE { get; set; }
        public string VISIBLE_METHODS { get; set; }
        public string GROUP { get; set; }
        public string CONTACT_TELNO { get; set; }
        public string CONTACT_CELLNO { get; set; }
        public string CONTACT_EMAIL { get; set; }
        public string CONTACT_FIRSTNAME { get; set; }
        public string CONTACT_LASTNAME { get; set; }
        public string CONTACT_COMPANY { get; set; }
        public string CONTACT_ADDR_STREET { get; set; }
        public string CONTACT_ADDR_ZIP { get; set; }
        public string CONTACT_ADDR_CITY { get; set; }
        public string CONTACT_ADDR_COUNTRY { get; set; }
        public string INCLUDE_VAT { get; set; }
        /// <summary>
        /// Derived from ItemList rather than stored, so it always equals the number of item rows
        /// rendered and signed; with two items it is "2".
        /// </summary>
        public string ITEMS {
            get { return ItemList.Count.ToString(); }
        }
        /// <summary>
        /// Has a public setter, so replacing the list with null makes ITEMS, rendering and signing
        /// throw.
        /// </summary>
        public System.Collections.Generic.List<PaymentItem> ItemList { get; set; }

        /// <summary>
        /// Starts with an empty item list, so a payment with no items renders ITEMS as "0" and no
        /// item fields.
        /// </summary>
        public Payment()
        {
            ItemList = new System.Collections.Generic.List<PaymentItem>();
        }
        /// <summary>
        /// Builds the hidden fields of a Paytrail payment request
        /// </summary>
        public string getPaymentRequestFieldset()
        {

            string CONTENT = "<fieldset>";

            // Each field here is also part of the string CalculateAuthCode signs, in the same
            // order. Adding, dropping or moving a field here without the same change there means
            // the AUTHCODE no longer covers the form as sent.
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"MERCHANT_ID\" name=\"MERCHANT_ID\" value=\"" + Encode(MERCHANT_ID) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ORDER_NUMBER\" name=\"ORDER_NUMBER\" value=\"" + Encode(ORDER_NUMBER) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"REFERENCE_NUMBER\" name=\"REFERENCE_NUMBER\" value=\"" + Encode(REFERENCE_NUMBER) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ORDER_DESCRIPTION\" name=\"ORDER_DESCRIPTION\" value=\"" + Encode(ORDER_DESCRIPTION) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CURRENCY\" name=\"CURRENCY\" value=\"" + Encode(CURRENCY) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"RETURN_ADDRESS\" name=\"RETURN_ADDRESS\" value=\"" + Encode(RETURN_ADDRESS) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CANCEL_ADDRESS\" name=\"CANCEL_ADDRESS\" value=\"" + Encode(CANCEL_ADDRESS) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"PENDING_ADDRESS\" name=\"PENDING_ADDRESS\" value=\"" + Encode(PENDING_ADDRESS) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"NOTIFY_ADDRESS\" name=\"NOTIFY_ADDRESS\" value=\"" + Encode(NOTIFY_ADDRESS) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"TYPE\" name=\"TYPE\" value=\"" + Encode(TYPE) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CULTURE\" name=\"CULTURE\" value=\"" + Encode(CULTURE) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"PRESELECTED_METHOD\" name=\"PRESELECTED_METHOD\" value=\"" + Encode(PRESELECTED_METHOD) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"MODE\" name=\"MODE\" value=\"" + Encode(MODE) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"VISIBLE_METHODS\" name=\"VISIBLE_METHODS\" value=\"" + Encode(VISIBLE_METHODS) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"GROUP\" name=\"GROUP\" value=\"" + Encode(GROUP) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_TELNO\" name=\"CONTACT_TELNO\" value=\"" + Encode(CONTACT_TELNO) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_CELLNO\" name=\"CONTACT_CELLNO\" value=\"" + Encode(CONTACT_CELLNO) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_EMAIL\" name=\"CONTACT_EMAIL\" value=\"" + Encode(CONTACT_EMAIL) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_FIRSTNAME\" name=\"CONTACT_FIRSTNAME\" value=\"" + Encode(CONTACT_FIRSTNAME) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_LASTNAME\" name=\"CONTACT_LASTNAME\" value=\"" + Encode(CONTACT_LASTNAME) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_COMPANY\" name=\"CONTACT_COMPANY\" value=\"" + Encode(CONTACT_COMPANY) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_ADDR_STREET\" name=\"CONTACT_ADDR_STREET\" value=\"" + Encode(CONTACT_ADDR_STREET) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_ADDR_ZIP\" name=\"CONTACT_ADDR_ZIP\" value=\"" + Encode(CONTACT_ADDR_ZIP) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_ADDR_CITY\" name=\"CONTACT_ADDR_CITY\" value=\"" + Encode(CONTACT_ADDR_CITY) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"CONTACT_ADDR_COUNTRY\" name=\"CONTACT_ADDR_COUNTRY\" value=\"" + Encode(CONTACT_ADDR_COUNTRY) + "\"/>";
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"INCLUDE_VAT\" name=\"INCLUDE_VAT\" value=\"" + Encode(INCLUDE_VAT) + "\"/>";
            // ITEMS is a count produced by the code itself, so it is not passed through Encode.
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEMS\" name=\"ITEMS\" value=\"" + ITEMS + "\"/>";

            // Items are numbered from zero in the field names, for example ITEM_TITLE[0] and
            // ITEM_TITLE[1] for two items. Each item emits its seven fields in the same order in
            // which they are signed.
            for (int i = 0; i < ItemList.Count; i++)
            {
                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_TITLE[" + i + "]\" name=\"ITEM_TITLE[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_TITLE) + "\"/>";
                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_NO[" + i + "]\" name=\"ITEM_NO[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_NO) + "\"/>";
                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_AMOUNT[" + i + "]\" name=\"ITEM_AMOUNT[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_AMOUNT) + "\"/>";
                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_PRICE[" + i + "]\" name=\"ITEM_PRICE[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_PRICE) + "\"/>";
                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_TAX[" + i + "]\" name=\"ITEM_TAX[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_TAX) + "\"/>";

                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_DISCOUNT[" + i + "]\" name=\"ITEM_DISCOUNT[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_DISCOUNT) + "\"/>";
                CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"ITEM_TYPE[" + i + "]\" name=\"ITEM_TYPE[" + i + "]\" value=\"" + Encode(ItemList[i].ITEM_TYPE) + "\"/>";
            }

            // AUTHCODE comes last and is computed from the current property values, so every
            // property must be set before this call. Changing one afterwards leaves a stale code
            // in the returned markup.
            CONTENT = CONTENT + "\n" + "<input type=\"hidden\" id=\"AUTHCODE\" name=\"AUTHCODE\" value=\"" + CalculateAuthCode() + "\"/>";

            CONTENT = CONTENT + "\n" + "</fieldset>";

            return CONTENT;
        }
        /// <summary>
        /// HTML-escapes characters such as quotes and angle brackets so that a value cannot break
        /// out of its value attribute. Only the markup is escaped; the hash is computed over the
        /// raw text.
        /// </summary>
        private static string Encode(string value)
        {
            return WebUtility.HtmlEncode(value);
        }
        /// <summary>
        /// Validates Paytrail response data
        /// </summary>
        public static bool ValidateReturnAuthCode(string orderNumber, string timeStamp, string paid, string method, string returnAuthCode, string paytrailKey)
        {
            // Fields are joined with "|" and the key is appended last. For example, order "1",
            // time "2", paid "3", method "4" and key "k" give "1|2|3|4|k" before hashing.
            string calculatedAuthCode = (orderNumber + "|" + timeStamp + "|" + paid + "|" + method + "|" + paytrailKey);

            string checkedAuthCode = RegistrationTools.CalculateHash(calculatedAuthCode);

            // The comparison is ordinal and case-sensitive, and CalculateHash returns uppercase
            // hex, so a returned code in lowercase does not match.
            if (returnAuthCode == checkedAuthCode)
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Uses the same scheme as ValidateReturnAuthCode but without the paid and method values,
        /// for example "1|2|k".
        /// </summary>
        public static bool ValidateCancelAuthCode(string orderNumber, string timeStamp, string returnAuthCode, string paytrailKey)
        {
            string calculatedAuthCode = (orderNumber + "|" + timeStamp + "|" + paytrailKey);

            string checkedAuthCode = RegistrationTools.CalculateHash(calculatedAuthCode);

            if (returnAuthCode == checkedAuthCode)
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Builds the string to sign: the merchant key, then each request field in form order, then
        /// ITEMS and each item's seven fields, all separated by "|".
        /// </summary>
        private string CalculateAuthCode()
        {
            // String concatenation turns null properties into empty text, which leaves adjacent
            // separators such as "||" instead of dropping the slot, so field positions stay fixed.
            string authString = PaytrailMerchantKey;
            authString = authString + "|" + MERCHANT_ID;
            authString = authString + "|" + ORDER_NUMBER;
            authString = authString + "|" + REFERENCE_NUMBER;
            authString = authString + "|" + ORDER_DESCRIPTION;
            authString = authString + "|" + CURRENCY;
            authString = authString + "|" + RETURN_ADDRESS;
            authString = authString + "|" + CANCEL_ADDRESS;
            authString = authString + "|" + PENDING_ADDRESS;
            authString = authString + "|" + NOTIFY_ADDRESS;
            authString = authString + "|" + TYPE;
            authString = authString + "|" + CULTURE;
            authString = authString + "|" + PRESELECTED_METHOD;
            authString = authString + "|" + MODE;
            authString = authString + "|" + VISIBLE_METHODS;
            authString = authString + "|" + GROUP;
            authString = authString + "|" + CONTACT_TELNO;
            authString = authString + "|" + CONTACT_CELLNO;
            authString = authString + "|" + CONTACT_EMAIL;
            authString = authString + "|" + CONTACT_FIRSTNAME;
            authString = authString + "|" + CONTACT_LASTNAME;
            authString = authString + "|" + CONTACT_COMPANY;
            authString = authString + "|" + CONTACT_ADDR_STREET;
            authString = authString + "|" + CONTACT_ADDR_ZIP;
            authString = authString + "|" + CONTACT_ADDR_CITY;
            authString = authString + "|" + CONTACT_ADDR_COUNTRY;
            authString = authString + "|" + INCLUDE_VAT;
            // The item count is signed before the item rows, in the same place where it appears in
            // the form.
            authString = authString + "|" + ITEMS;

            // With one item titled "T" and its other six fields null, the string ends
            // "|1|T||||||": the count, the title, then six empty slots.
            for (int i = 0; i < ItemList.Count; i++)
            {
                authString = authString + "|" + ItemList[i].ITEM_TITLE;
                authString = authString + "|" + ItemList[i].ITEM_NO;
                authString = authString + "|" + ItemList[i].ITEM_AMOUNT;
                authString = authString + "|" + ItemList[i].ITEM_PRICE;
                authString = authString + "|" + ItemList[i].ITEM_TAX;
                authString = authString + "|" + ItemList[i].ITEM_DISCOUNT;
                authString = authString + "|" + ItemList[i].ITEM_TYPE;
            }

            // Hashes the UTF-8 bytes of the whole string and returns 32 uppercase hex characters.
            string AUTHCODE = RegistrationTools.CalculateHash(authString);

            return AUTHCODE;
        }
    }
}
