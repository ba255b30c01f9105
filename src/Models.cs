/*
 * Holds the JSON shapes that MilaZaApi exchanges with the service. Message is the envelope every
 * request and reply uses; the other classes are what request data is built from, or what
 * Newtonsoft maps reply data onto. Property names are the field names on the wire, so renaming one
 * changes the JSON. Amounts sent in requests are strings formatted with a point, while report
 * counters are read as decimals.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.AlmeRex
{

    /// <summary>
    /// OrderRequest wraps this for save_order, and CombineItems merges its items before sending.
    /// </summary>
    public class Order
    {
        public int number { get; set; }
        public Header header { get; set; }
        public List<Item> items { get; set; }
        public string cheque_discount { get; set; }
        public string cheque_markup { get; set; }
        public int table { get; set; }
        public int place { get; set; }
    }
    public class OrderRequest
    {
        public string order_id { get; set; }
        public Order order { get; set; }
    }



    /// <summary>
    /// type is compared with the MessageType constants, and data holds the raw JSON payload that
    /// each caller maps to its own model. headers carry the action, the token and the printer
    /// routing.
    /// </summary>
    public class Message
    {
        public string type { get; set; }
        public string address { get; set; }
        public string reply_address { get; set; }
        public JToken data { get; set; }
        public Dictionary<string, string> headers { get; set; }
    }
    public class ErrorData
    {
        public string description { get; set; }
        public string name { get; set; }
    }
    /// <summary>
    /// Plain string constants, so they can be assigned to Message.type and matched by string
    /// comparison in CheckError.
    /// </summary>
    public class MessageType
    {
        public const string Send = "send";
        public const string Ping = "ping";
        public const string Pong = "pong";
        public const string Error = "error";
    }

    public class Counter
    {
        public int cancels_count { get; set; }
        public decimal cancels_sum { get; set; }
        public int corrections_count { get; set; }
        public decimal corrections_sum { get; set; }
        public string currency { get; set; }
        public int deposits_count { get; set; }
        public decimal deposits_sum { get; set; }
        public decimal income { get; set; }
        public int money_backs_count { get; set; }
        public decimal money_backs_sum { get; set; }
        public int rollbacks_count { get; set; }
        public decimal rollbacks_sum { get; set; }
        public decimal sales_cash_sum { get; set; }
        public decimal sales_cashless_sum { get; set; }
        public int sales_count { get; set; }
        public decimal sales_sum { get; set; }
        public int withdraws_count { get; set; }
        public decimal withdraws_sum { get; set; }
    }
    /// <summary>
    /// The dates are nullable, so a reply with a null open or close date still deserializes.
    /// </summary>
    public class Report
    {
        public object cashier { get; set; }
        public DateTime? close_date { get; set; }
        public string company_name { get; set; }
        public CurrencyCounters currency_counters { get; set; }
        public List<Counter> counters { get; set; }
        public int device_id { get; set; }
        public int first_sale_number { get; set; }
        public int last_sale_number { get; set; }
        public int number { get; set; }
        public DateTime? open_date { get; set; }
        public int sales_count { get; set; }
        public int tax_number { get; set; }
        public string uid { get; set; }
    }
    public class CurrencyCounters
    {
        /// <summary>
        /// Only a key named BYN is bound here; counters under any other currency key are dropped.
        /// </summary>
        public BYN BYN { get; set; }
    }

    public class BYN
    {
        public ClientWithdraws client_withdraws { get; set; }
    }
    public class ClientWithdraws
    {
        public int count { get; set; }
        public decimal sum { get; set; }
    }


    /// <summary>
    /// The reply shape of get_token_state, as read by GetStateSKO.
    /// </summary>
    public class StateSKO
    {
        public string last_uid { get; set; }
        public ShiftState shift_state { get; set; }
    }
    public class ShiftState
    {
        public int next_cheque_number { get; set; }
        public int shift_number { get; set; }
        public DateTime shift_open_date { get; set; }
    }

    public class Header
    {
        public string cashier { get; set; }
        public string company_name { get; set; }
        public string currency { get; set; }
        public DateTime date_time { get; set; }
        public int device_id { get; set; }
        /// <summary>
        /// Defaults to tradeName as it is when the Header is created. A reply that omits this field
        /// keeps the default, which CheckTradePointName then accepts as a match.
        /// </summary>
        public string trade_point_name { get; set; } = MilaZaApi.tradeName;
        public int number { get; set; }
        public string serial_number { get; set; }
        public int shift_number { get; set; }
        public int tax_number { get; set; }
        public string type_id { get; set; }
        public string uid { get; set; }
    }
    /// <summary>
    /// The reply shape for sales, deposits, withdraws, rollbacks and refunds; change and sum are
    /// kept as strings.
    /// </summary>
    public class Deposit
    {
        public string change { get; set; }
        public Header header { get; set; }
        public string sum { get; set; }
        public string extra { get; set; }
    }
    public class SaleHeader
    {
        public string cashier { get; set; }
        public string currency { get; set; }
        public string company_name { get; set; }
        public DateTime date_time { get; set; }
        public int device_id { get; set; }
        public int number { get; set; }
        public string serial_number { get; set; }
        public int tax_number { get; set; }
        public string trade_point_name { get; set; }
        public string type_id { get; set; }
        public string uid { get; set; }
        public int shift_number { get; set; }
    }
    public class CashCounter
    {
        public decimal cash { get; set; }
        public string currency { get; set; }
    }
    /// <summary>
    /// price, quantity, discount and markup are strings. CombineItems parses quantity and discount
    /// with the invariant culture and groups lines on name, price and the first value in code.
    /// </summary>
    public class Item
    {
        public Item item { get; set; }
        public string price { get; set; }
        public string quantity { get; set; }
        public Dictionary<string, object> code { get; set; }
        public string name { get; set; }
        public string discount { get; set; }
        public string tax_rate { get; set; }
        public string markup { get; set; }
    }
    public class Payment
    {
        /// <summary>
        /// The serializer ignores this; only the string value is sent.
        /// </summary>
        [JsonIgnore]
        public decimal _value { get; set; }
        public string payment_type { get; set; }
        public string value { get; set; }
        public string name { get; internal set; }
    }
    public class Sale
    {
        public SaleHeader header { get; set; }
        public List<Item> items { get; set; }
        public Item item { get; set; }
        public List<Payment> payments { get; set; }
        public string cheque_discount { get; set; }
        public string cheque_markup { get; set; }
        public Totals totals { get; set; }
        public string target_num { get; set; }
        public string sum { get; set; }
    }

    public class Totals
    {
        public string cash { get; set; }
        public string cashless { get; set; }
        public string sum { get; set; }
        public string other { get; set; }
    }

    public class SaleData
    {
        public Sale sale { get; set; }
        /// <summary>
        /// Set on construction, so a SaleData serializes with a comments block unless it is set to
        /// null.
        /// </summary>
        public SaleComments comments { get; set; } = Extensions.GetComments("");
    }
    public class SaleComments
    {
        public HeaderComments header { get; set; }
    }
    public class HeaderComments
    {
        public BlockComments top { get; set; }
        public BlockComments doc { get; set; }
        public BlockComments info { get; set; }
    }
    public class BlockComments
    {
        public string before { get; set; }
        public string after { get; set; }
    }
    public class RefundData
    {
        /// <summary>
        /// Refund sends this under the money_back key, reusing Sale's shape.
        /// </summary>
        public Sale money_back { get; set; }
    }

    /// <summary>
    /// The reply shape of get_receipt and print_prev_receipt; content reuses Sale.
    /// </summary>
    public class Receipt
    {
        public string type { get; set; }
        public Sale content { get; set; }
    }
}
