// Stand-in for the fiscal token service (СКО) that MilaZaApi posts to. It listens on loopback
// only, keeps the token's state (authorization, shifts, numbered documents, the cash held, saved
// orders, kept Z reports) and computes every answer from what it was sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tsrv
{
    public class TokenService
    {
        // The token's own registration, as a real token carries it.
        const string Currency = "BYN";
        const string CompanyName = "Stand-in company";
        const int DeviceId = 1;
        const int TaxNumber = 100000001;

        static readonly Dictionary<string, string> Descriptions = new Dictionary<string, string>
        {
            { "TSRV_TOKEN_NOT_FOUND", "token was not found" },
            { "TSRV_ACTION_NOT_FOUND", "'action' was not found" },
            { "TSRV_DESERIALIZE_ERROR", "failed to deserialize value" },
            { "TSRV_INVALID_SUM_DEC_PART", "invalid sum decimal part. should always have 2 digits after dot" },
            { "TSRV_INVALID_QUANTITY_DEC_PART", "invalid quantity decimal part. should always have 3 digits after dot" },
            { "AVQFR_SESSION_NOT_AUTHORIZED", "session is not authorized" },
            { "AVQFR_SESSION_ALREADY_AUTHORIZED", "session is already authorized" },
            { "AVQFR_BAD_KEY_AUTH_DATA", "bad authorization data" },
            { "AVQFR_SHIFT_IS_OPENED", "shift is opened" },
            { "AVQFR_SHIFT_IS_CLOSED", "shift is closed" },
            { "AVQFR_NO_DATA", "no data" },
            { "TIN_NO_ITEMS", "invalid items array: no items" },
            { "TIN_NOT_ENOUGH_MONEY", "not enough payed" },
            { "TIN_CASHLESS_OVERFLOW", "too much cashless payment" },
            { "TIN_NOT_ENOUGH_CASH_IN", "not enough money in cash box" },
            { "TORD_NOT_FOUND", "order was not found" }
        };

        readonly string url;
        readonly string serial;
        readonly string pin;
        readonly TextWriter output;
        HttpListener listener;

        /// <summary>
        /// All token state lives in these fields, so a new instance starts unauthorized, with shift
        /// 0 and no documents. A real token keeps its documents across restarts.
        /// </summary>
        bool authorized;
        string tradePointName;
        int shiftNumber;
        bool shiftOpen;
        DateTime shiftOpenDate;
        readonly List<Document> documents = new List<Document>();
        readonly Dictionary<int, JObject> zReports = new Dictionary<int, JObject>();
        readonly Dictionary<string, JObject> orders = new Dictionary<string, JObject>();

        /// <summary>Every line its printer printed.</summary>
        public List<string> Printed { get; } = new List<string>();

        public TokenService(string url, string serial, string pin, TextWriter output = null)
        {
            if (!new Uri(url).IsLoopback)
                throw new ArgumentException("The stand-in listens on loopback only: " + url);
            this.url = url;
            this.serial = serial;
            this.pin = pin;
            this.output = output;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string reply;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    reply = Handle(reader.ReadToEnd());
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        class ServiceError : Exception
        {
            public ServiceError(string name) : base(name) { }
        }

        class Document
        {
            public int Shift;
            public int Number;
            public string Type;
            public string Uid;
            public string Cashier;
            public DateTime Date;
            public JArray Items;
            public JArray Payments;
            public decimal Sum;
            public decimal Cash;
            public decimal Cashless;
            public decimal Other;
            public decimal Change;
            // What the document adds to the cash held and to the income.
            public decimal Kept;
            public decimal Income;
            public int? Target;
            public bool Annulled;
        }

        internal string Handle(string json)
        {
            Message reply;
            try
            {
                var request = JObject.Parse(json);
                var headers = request["headers"] as JObject ?? new JObject();
                var action = (string)headers["action"];
                output?.WriteLine("-> " + request["address"] + " " + action);
                var data = Dispatch((string)request["address"], action, headers, request["data"] as JObject ?? new JObject());
                if (data is JObject result)
                    result["trade_point_name"] = tradePointName;
                reply = new Message { type = "send", data = data };
            }
            catch (Exception ex)
            {
                // A request that breaks a rule gets its error; one that can't be read, this one.
                var name = ex is ServiceError ? ex.Message : "TSRV_DESERIALIZE_ERROR";
                output?.WriteLine("<- error " + name + (ex is ServiceError ? "" : ": " + ex.Message));
                reply = new Message { type = "error", data = JObject.FromObject(new { name, description = Descriptions[name] }) };
            }
            return JsonConvert.SerializeObject(reply);
        }

        class Message
        {
            public string type { get; set; }
            public JToken data { get; set; }
        }

        JToken Dispatch(string address, string action, JObject headers, JObject data)
        {
            if ((string)headers["token"] != serial)
                throw new ServiceError("TSRV_TOKEN_NOT_FOUND");
            if (action == null)
                throw new ServiceError("TSRV_ACTION_NOT_FOUND");
            if (action != "authorize" && !authorized)
                throw new ServiceError("AVQFR_SESSION_NOT_AUTHORIZED");

            switch (address + " " + action)
            {
                case "ik.service.token.authority authorize":
                    if ((string)data["pin"] != pin)
                        throw new ServiceError("AVQFR_BAD_KEY_AUTH_DATA");
                    if (authorized)
                        throw new ServiceError("AVQFR_SESSION_ALREADY_AUTHORIZED");
                    authorized = true;
                    return new JObject();
                case "ik.service.token.authority clear_session":
                    authorized = false;
                    return new JObject();
                case "ik.service.token set_header":
                    tradePointName = (string)data["trade_point_name"];
                    return new JObject();
                case "ik.service.token.shift openShift":
                    if (shiftOpen)
                        throw new ServiceError("AVQFR_SHIFT_IS_OPENED");
                    shiftOpen = true;
                    shiftNumber++;
                    shiftOpenDate = DateTime.Now;
                    Print("SHIFT " + shiftNumber + " OPENED " + shiftOpenDate.ToString("dd.MM.yyyy HH:mm:ss"));
                    return ShiftState();
                case "ik.service.token.shift get_x_report":
                    return Report(OpenShift(), null);
                case "ik.service.token.shift print_x_report":
                    return PrintReport("X REPORT", Report(OpenShift(), null));
                case "ik.service.token.shift close_shift":
                    var z = Report(OpenShift(), DateTime.Now);
                    shiftOpen = false;
                    zReports[shiftNumber] = z;
                    return PrintReport("Z REPORT", z);
                case "ik.service.token.shift get_z_report_copy":
                    if (!zReports.TryGetValue((int?)data["number"] ?? 0, out var kept))
                        throw new ServiceError("AVQFR_NO_DATA");
                    return PrintReport("Z REPORT COPY", kept);
                case "ik.service.token.sales.retail create_sale":
                    return Answer(Sale(data["sale"] as JObject, headers));
                case "ik.service.token.moneyback create_money_back":
                    return Answer(MoneyBack(data["money_back"] as JObject));
                case "ik.service.token.rollback create_rollback":
                    return Answer(Rollback(data["rollback"] as JObject));
                case "ik.service.token.deposit create_deposit":
                    return Answer(CashOperation("deposit", data["deposit"] as JObject));
                case "ik.service.token.withdraw create_withdraw":
                case "ik.service.token.withdraw create_client_withdraw":
                    return Answer(CashOperation("withdraw", data["withdraw"] as JObject));
                case "ik.service.token.sales.rest save_order":
                    orders[(string)data["order_id"]] = (JObject)data["order"];
                    return new JObject();
                case "ik.service.token.sales.rest print_order":
                    return PrintOrder((string)data["order_id"]);
                case "ik.service.token get_token_state":
                    return new JObject
                    {
                        ["last_uid"] = documents.LastOrDefault()?.Uid,
                        ["shift_state"] = shiftOpen ? ShiftState() : null
                    };
                case "ik.service.token get_status":
                    return new JObject { ["authorized"] = authorized, ["shift_open"] = shiftOpen, ["shift_number"] = shiftNumber };
                case "ik.service.token get_stored_documents":
                    return documents.Count;
                case "ik.service.token get_oldest_document":
                    var oldest = documents.FirstOrDefault();
                    return oldest == null ? JValue.CreateNull() : new JObject { ["date"] = oldest.Date, ["uid"] = oldest.Uid };
                case "ik.service.token get_cash_in_token":
                    return new JArray(new JObject { ["cash"] = documents.Sum(d => d.Kept), ["currency"] = Currency });
                case "ik.service.token get_total_income":
                    return documents.Sum(d => d.Income);
                case "ik.service.token get_receipt":
                    return Receipt(FindReceipt(data));
                case "ik.service.token print_prev_receipt":
                    var document = FindReceipt(data);
                    PrintDocument(document);
                    return Receipt(document);
                case "ik.service.printers request":
                    PrintRaw(Convert.FromBase64String((string)data["cmd"]));
                    return new JObject();
                default:
                    throw new ServiceError("TSRV_ACTION_NOT_FOUND");
            }
        }

        int OpenShift()
        {
            if (!shiftOpen)
                throw new ServiceError("AVQFR_SHIFT_IS_CLOSED");
            return shiftNumber;
        }

        JObject ShiftState()
        {
            return new JObject
            {
                ["shift_number"] = shiftNumber,
                ["shift_open_date"] = shiftOpenDate,
                ["next_cheque_number"] = documents.Count(d => d.Shift == shiftNumber) + 1
            };
        }

        Document NewDocument(string type, JObject body)
        {
            var shift = OpenShift();
            return new Document
            {
                Shift = shift,
                Number = documents.Count(d => d.Shift == shift) + 1,
                Type = type,
                Uid = Guid.NewGuid().ToString("N"),
                Cashier = (string)body?["header"]?["cashier"],
                Date = DateTime.Now
            };
        }

        Document Sale(JObject sale, JObject headers)
        {
            var document = Cheque("sale", sale);
            var nonCash = document.Cashless + document.Other;
            if (nonCash > document.Sum)
                throw new ServiceError("TIN_CASHLESS_OVERFLOW");
            if (document.Cash + nonCash < document.Sum)
                throw new ServiceError("TIN_NOT_ENOUGH_MONEY");
            document.Change = document.Cash + nonCash - document.Sum;
            document.Kept = document.Cash - document.Change;
            document.Income = document.Sum;
            Add(document);
            // The e-mail receipt is only noted as a printed line; no mail is sent.
            if (headers["dreceipt.emails"] != null)
                Print("receipt sent to " + headers["dreceipt.emails"]);
            return document;
        }

        Document MoneyBack(JObject moneyBack)
        {
            var document = Cheque("money_back", moneyBack);
            if (document.Cash > CashHeld())
                throw new ServiceError("TIN_NOT_ENOUGH_CASH_IN");
            document.Kept = -document.Cash;
            document.Income = -document.Sum;
            Add(document);
            return document;
        }

        /// <summary>Reads a sale or money back: its items, total and payments.</summary>
        Document Cheque(string type, JObject body)
        {
            var document = NewDocument(type, body);
            document.Items = body["items"] as JArray ?? new JArray();
            document.Payments = body["payments"] as JArray ?? new JArray();
            if (document.Items.Count == 0)
                throw new ServiceError("TIN_NO_ITEMS");
            document.Sum = document.Items.Sum(item => LineSum((JObject)item))
                - Amount(body["cheque_discount"]) + Amount(body["cheque_markup"]);
            foreach (var payment in document.Payments)
            {
                var value = Amount(payment["value"]);
                switch ((string)payment["payment_type"])
                {
                    case "cash":
                        document.Cash += value;
                        break;
                    case "cashless":
                        document.Cashless += value;
                        break;
                    default:
                        document.Other += value;
                        break;
                }
            }
            return document;
        }

        decimal LineSum(JObject item)
        {
            return Math.Round(Amount(item["price"]) * Quantity(item["quantity"]), 2, MidpointRounding.AwayFromZero)
                - Amount(item["discount"]) + Amount(item["markup"]);
        }

        Document Rollback(JObject rollback)
        {
            var document = NewDocument("rollback", rollback);
            var number = (int?)rollback["number"];
            var sale = documents.FirstOrDefault(d => d.Shift == document.Shift && d.Number == number && d.Type == "sale" && !d.Annulled);
            if (sale == null)
                throw new ServiceError("AVQFR_NO_DATA");
            sale.Annulled = true;
            document.Target = number;
            document.Sum = sale.Sum;
            document.Kept = -sale.Kept;
            document.Income = -sale.Income;
            Add(document);
            return document;
        }

        Document CashOperation(string type, JObject body)
        {
            var document = NewDocument(type, body);
            document.Sum = Amount(body["sum"]);
            if (type == "withdraw" && document.Sum > CashHeld())
                throw new ServiceError("TIN_NOT_ENOUGH_CASH_IN");
            document.Kept = type == "withdraw" ? -document.Sum : document.Sum;
            Add(document);
            return document;
        }

        decimal CashHeld() => documents.Sum(d => d.Kept);

        void Add(Document document)
        {
            documents.Add(document);
            PrintDocument(document);
        }

        JObject Header(Document document)
        {
            return new JObject
            {
                ["cashier"] = document.Cashier,
                ["company_name"] = CompanyName,
                ["currency"] = Currency,
                ["date_time"] = document.Date,
                ["device_id"] = DeviceId,
                ["number"] = document.Number,
                ["serial_number"] = serial,
                ["shift_number"] = document.Shift,
                ["tax_number"] = TaxNumber,
                ["type_id"] = document.Type,
                ["uid"] = document.Uid,
                ["trade_point_name"] = tradePointName
            };
        }

        JObject Answer(Document document)
        {
            return new JObject
            {
                ["change"] = Format(document.Change),
                ["sum"] = Format(document.Sum),
                ["header"] = Header(document)
            };
        }

        Document FindReceipt(JObject data)
        {
            var shift = (int?)data["shift_number"] ?? shiftNumber;
            var number = (int?)data["number"];
            return documents.FirstOrDefault(d => d.Shift == shift && d.Number == number)
                ?? throw new ServiceError("AVQFR_NO_DATA");
        }

        JObject Receipt(Document document)
        {
            var content = new JObject { ["header"] = Header(document) };
            if (document.Items != null)
            {
                content["items"] = new JArray(document.Items.Select(item => new JObject { ["item"] = item }));
                content["payments"] = document.Payments;
                content["totals"] = new JObject
                {
                    ["cash"] = Format(document.Cash),
                    ["cashless"] = Format(document.Cashless),
                    ["other"] = Format(document.Other),
                    ["sum"] = Format(document.Sum)
                };
            }
            else if (document.Target != null)
                content["target_num"] = document.Target.ToString();
            else
                content["sum"] = Format(document.Sum);
            return new JObject { ["type"] = document.Type, ["content"] = content };
        }

        JObject Report(int shift, DateTime? closeDate)
        {
            var shiftDocuments = documents.Where(d => d.Shift == shift).ToList();
            var sales = shiftDocuments.Where(d => d.Type == "sale").ToList();
            var counter = new JObject { ["currency"] = Currency };
            foreach (var type in new[] { "sale", "money_back", "rollback", "deposit", "withdraw" })
            {
                var ofType = shiftDocuments.Where(d => d.Type == type).ToList();
                var name = type == "sale" ? "sales" : type + "s";
                counter[name + "_count"] = ofType.Count;
                counter[name + "_sum"] = ofType.Sum(d => d.Sum);
            }
            counter["sales_cash_sum"] = sales.Sum(d => d.Kept);
            counter["sales_cashless_sum"] = sales.Sum(d => d.Cashless + d.Other);
            counter["income"] = shiftDocuments.Sum(d => d.Income);
            return new JObject
            {
                ["number"] = shift,
                ["open_date"] = shiftOpenDate,
                ["close_date"] = closeDate,
                ["company_name"] = CompanyName,
                ["device_id"] = DeviceId,
                ["tax_number"] = TaxNumber,
                ["uid"] = Guid.NewGuid().ToString("N"),
                ["sales_count"] = sales.Count,
                ["first_sale_number"] = sales.FirstOrDefault()?.Number ?? 0,
                ["last_sale_number"] = sales.LastOrDefault()?.Number ?? 0,
                ["counters"] = new JArray(counter)
            };
        }

        JObject PrintOrder(string orderId)
        {
            if (orderId == null || !orders.TryGetValue(orderId, out var order))
                throw new ServiceError("TORD_NOT_FOUND");
            Print("ORDER " + order["number"] + ", table " + order["table"]);
            var items = order["items"] as JArray ?? new JArray();
            foreach (JObject item in items)
                Print("  " + item["name"] + " (" + (item["code"] as JObject)?.Properties().FirstOrDefault()?.Value + ", " + item["tax_rate"] + ") "
                    + item["quantity"] + " x " + item["price"] + " = " + Format(LineSum(item)));
            Print("TOTAL " + Format(items.Sum(item => LineSum((JObject)item))));
            return new JObject();
        }

        JObject PrintReport(string title, JObject report)
        {
            Print(title + ", shift " + report["number"]);
            foreach (var property in ((JObject)report["counters"][0]).Properties())
                Print("  " + property.Name + ": " + property.Value);
            return report;
        }

        void PrintDocument(Document document)
        {
            Print(document.Type.ToUpperInvariant() + " No " + document.Number + ", shift " + document.Shift + ", " + document.Date.ToString("dd.MM.yyyy HH:mm:ss"));
            Print("  cashier: " + document.Cashier);
            foreach (JObject item in document.Items ?? new JArray())
                Print("  " + item["name"] + " " + item["quantity"] + " x " + item["price"] + " = " + Format(LineSum(item)));
            if (document.Target != null)
                Print("  annuls No " + document.Target);
            Print("  SUM " + Format(document.Sum));
            if (document.Items != null)
                Print("  cash " + Format(document.Cash) + ", cashless " + Format(document.Cashless) + ", other " + Format(document.Other) + ", change " + Format(document.Change));
        }

        /// <summary>Prints bytes sent to the printer: text in code page 866, control bytes as such.</summary>
        void PrintRaw(byte[] bytes)
        {
            var text = Encoding.GetEncoding(866).GetString(bytes);
            text = Regex.Replace(text, @"[\x00-\x09\x0B-\x1F]", m => "<" + ((int)m.Value[0]).ToString("X2") + ">");
            foreach (var line in text.Split('\n'))
                Print(line);
        }

        /// <summary>
        /// Printing only records the line in Printed and echoes it to output; nothing reaches a
        /// physical printer.
        /// </summary>
        void Print(string line)
        {
            lock (Printed)
                Printed.Add(line);
            output?.WriteLine("PRN " + line);
        }

        static decimal Amount(JToken value) => Parse(value, @"^-?\d+\.\d{2}$", "TSRV_INVALID_SUM_DEC_PART");

        static decimal Quantity(JToken value) => Parse(value, @"^-?\d+\.\d{3}$", "TSRV_INVALID_QUANTITY_DEC_PART");

        /// <summary>Amounts come as strings with a "." and a fixed number of decimals; none is 0.</summary>
        static decimal Parse(JToken value, string pattern, string error)
        {
            var text = (string)value;
            if (text == null)
                return 0;
            if (!Regex.IsMatch(text, pattern))
                throw new ServiceError(error);
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }

        static string Format(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
