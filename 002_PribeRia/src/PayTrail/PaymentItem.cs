/*
 * One line item of a payment; Payment renders and signs its seven string fields in declaration
 * order.
 */
namespace PribeRia.PayTrail
{
    public class PaymentItem
    {
        public string ITEM_TITLE { get; set; }
        public string ITEM_NO { get; set; }
        public string ITEM_AMOUNT { get; set; }
        public string ITEM_PRICE { get; set; }
        public string ITEM_TAX { get; set; }
        public string ITEM_DISCOUNT { get; set; }
        public string ITEM_TYPE { get; set; }
    }
}
