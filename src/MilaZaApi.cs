/*
 * Wraps each call to a remote service reached over HTTP as a JSON Message posted to Server. Each
 * public or internal method builds a Message with an address, an action header and optional data,
 * hands it to Send, then runs CheckError on the reply and maps its data onto a model. Send owns
 * the transport and logs every exchange. On a not-authorized reply it runs Authorize once and
 * resends. All state is static and shared, so Server, Token, Pin and the printer settings must be
 * set before the first call, since GetHeaders reads them for every request. Several shift and cash
 * calls also pass the reply to CheckTradePointName, which pushes tradeName back through SetHeader
 * when the reply shows another trade point name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Resto.Front.Api.AlmeRex
{
    public static class MilaZaApi
    {
        /// <summary>
        /// Filled lazily by TryGetDescription from the settings on first use, then kept for the
        /// life of the process; null means it has not been loaded yet.
        /// </summary>
        private static Dictionary<string, string> error_description = null;
        /// <summary>
        /// lineWidth, printercp866 and printerFeed are sent unchanged as the printer.spl,
        /// printer.cp866 and printer.feed headers on every request built by GetHeaders, null
        /// included.
        /// </summary>
        public static string lineWidth { get; set; }
        public static string printercp866 { get; set; }
        /// <summary>
        /// The full URL that Send posts every message to.
        /// </summary>
        public static string Server { get; set; }
        /// <summary>
        /// Goes into the token header of every request; Pin is sent only by Authorize.
        /// </summary>
        public static string Token { get; set; }
        public static string Pin { get; set; }
        /// <summary>
        /// vendorId and productId route printing to USB, but GetHeaders uses them only when
        /// spoolName is empty and at least one of the three printer settings is set.
        /// </summary>
        public static string vendorId { get; set; }
        public static string productId { get; set; }
		public static string spoolName { get; set; }
        /// <summary>
        /// The trade point name that CheckTradePointName expects in replies and that SetHeader
        /// sends; new Header objects also default to it.
        /// </summary>
        public static string tradeName { get; set; }
        public static string printerFeed { get; set; }
		
		public static string prepaymentName { get; set; }

        /// <summary>
        /// Logs in with Pin at the authority address. After a transport failure, error holds the
        /// exception message and error_code stays null. Otherwise both come from CheckError and are
        /// null when the reply is not an error. Send calls this on a not-authorized reply before it
        /// resends.
        /// </summary>
        public static void Authorize(out string error, out string error_code)
        {
            Message request = new Message
            {
                address = "ik.service.token.authority",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "authorize"),
                data = JObject.FromObject(new
                {
                    pin = Pin
                })
            };
            
            // No retry: a "not authorized" reply to this request would re-authorize without end.
            var response = Send(request, out error, false);
            error_code = null;
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out error_code);
        }

        /// <summary>
        /// Merges duplicate order lines with CombineItems and stores the merged list back on the
        /// caller's object, then sends save_order. Nothing is returned, so the outcome shows only
        /// in Send's log of the response.
        /// </summary>
        internal static void SaveOrder(OrderRequest orderRequest)
        {
            orderRequest.order.items = CombineItems(orderRequest.order.items);
            Message request = new Message
            {
                address = "ik.service.token.sales.rest",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "save_order"),
                data = JObject.FromObject(orderRequest)
            };
            
            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }

        /// <summary>
        /// Opens a shift. After a transport failure error_code is set to null, because out
        /// parameters must be assigned before returning. When a reply arrives, CheckError fills
        /// error and error_code. CheckTradePointName then runs even if the reply is an error, and
        /// may send a set_header request.
        /// </summary>
        public static void OpenSession(out string error, out string error_code)
        {   
            Message request = new Message
            {
                address = "ik.service.token.shift",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "openShift")
            };
            
            var response = Send(request, out error);
            if (!String.IsNullOrEmpty(error))
            {
                error_code = null;
                return;
            }
            error = CheckError(response, out error_code);
            CheckTradePointName(response);
        }
        /// <summary>
        /// Calls SetHeader whenever a reply doesn't carry the configured tradeName. It first checks
        /// a top-level trade_point_name, then reads data as a Deposit and checks
        /// header.trade_point_name. Data that is not a JSON object has no top-level value, so it
        /// counts as a mismatch unless tradeName is null. SetHeader never comes back here, so this
        /// cannot loop.
        /// </summary>
        private static void CheckTradePointName(Message response)
        {
            if(response?.data == null)
                return;
            var data = response.data as JObject;
            var value = data?.GetValue("trade_point_name")?.ToString();
            if (value != MilaZaApi.tradeName)
            {
                MilaZaApi.SetHeader();
                return;
            }
            // A Deposit whose header omits trade_point_name keeps Header's default of tradeName
            // and so passes. A missing header gives null, which triggers SetHeader.
            var deposit = response.data.ToObject<Deposit>();
            if (deposit?.header?.trade_point_name != MilaZaApi.tradeName)
                MilaZaApi.SetHeader();
        }

        /// <summary>
        /// Returns one of three kinds of string that the caller must tell apart: Send's exception
        /// message after a transport failure, the literal "error" when the service replies with an
        /// error, or the reply's data as JSON text.
        /// </summary>
        internal static string GetStatusSKO()
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "get_status")
            };
            
            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return error;
            error = CheckError(response, out string error_code);
            if (!string.IsNullOrEmpty(error))
                return "error";
            return response.data.ToString();
        }
        /// <summary>
        /// Gives the same three kinds of string result as GetStatusSKO, for the
        /// get_stored_documents action.
        /// </summary>
        internal static string GetStoredDocuments()
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "get_stored_documents")
            };
            
            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return error;
            error = CheckError(response, out string error_code);
            if (!string.IsNullOrEmpty(error))
                return "error";
            return response.data.ToString();
        }
        /// <summary>
        /// Returns the oldest document's date and uid as strings. It returns two empty strings
        /// after a transport failure, a service error, null data or scalar data. A field missing
        /// from an object reply comes back as null, not as an empty string.
        /// </summary>
        internal static (string date, string uid) GetOldestDocument()
        {
            try
            {
                Message request = new Message
                {
                    address = "ik.service.token",
                    type = MessageType.Send,
                    headers = GetHeaders(
                        "tokens.refresh", "true",
                        "token", Token,
                        "action", "get_oldest_document")
                };

                var response = Send(request, out string error);
                if (!string.IsNullOrEmpty(error))
                    return ("", "");
                error = CheckError(response, out string error_code);
                if (!string.IsNullOrEmpty(error))
                    return ("", "");
                if (response.data == null)
                    return ("", "");
                if (response.data is JValue)
                    return ("", "");

                // Array data fails this cast; the catch below logs the InvalidCastException and
                // also returns empty strings.
                JObject json = (JObject)response.data;
                var dateValue = json.GetValue("date");
                var uidValue = json.GetValue("uid");
                return (dateValue?.ToString(), uidValue?.ToString());
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
                return ("", "");
            }
        }

        /// <summary>
        /// Asks the shift address for a copy of Z report number; the result is not returned to the
        /// caller.
        /// </summary>
        internal static void PrintZCopy(int number)
        {
            Message request = new Message
            {
                address = "ik.service.token.shift",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "get_z_report_copy",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(new {
                    number = number
                })
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }

        /// <summary>
        /// Returns null on a transport or service error; otherwise the reply's data is mapped onto
        /// StateSKO.
        /// </summary>
        internal static StateSKO GetStateSKO()
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "get_token_state")
            };

            var response = Send(request, out string error);
            if(!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if(!string.IsNullOrEmpty(error))
                return null;

            return response.data.ToObject<StateSKO>();
        }


        /// <summary>
        /// Treats a reply as failed only when its type matches MessageType.Error by ordinal
        /// comparison; any other type gives a null error and a null error_code. For an error,
        /// error_code is the reply's name. The text is the configured description for that name if
        /// one exists, else the service's own description. Example: name X with a settings line X =
        /// 'Text' returns Text.
        /// </summary>
        private static string CheckError(Message message, out string error_code)
        {
            error_code = null;
            if (!string.Equals(message.type, MessageType.Error))
                return null;

            var error_data = message.data.ToObject<ErrorData>();
            
            error_code = error_data.name;

            return TryGetDescription(error_code) ?? error_data.description;
        }

        /// <summary>
        /// Builds the lookup from the errors_description settings on the first call, keeping only
        /// lines that match key = 'value' after trimming. Example: the line A = 'b' adds key A with
        /// value b, while a line without the quotes is skipped. The first group is greedy, so a
        /// line with two " = '" parts puts everything up to the last one into the key.
        /// </summary>
        private static string TryGetDescription(string error_code)
        {
            try
            {
                if (error_description == null)
                {
                    // The field is assigned before parsing. If a duplicate key makes Add throw,
                    // the catch returns null and later calls reuse the entries added before the
                    // duplicate.
                    error_description = new Dictionary<string, string>();

                    var lines = Properties.Settings.Default.errors_description;
                    foreach (var r in lines)
                    {
                        var regex = new Regex(@"^(.*) = '(.*?)'$");
                        var m = regex.Match(r.Trim());
                        if (m.Success)
                        {
                            error_description.Add(m.Groups[1].Value, m.Groups[2].Value);
                        }
                    }
                }
                // A null error_code makes ContainsKey throw ArgumentNullException, which the
                // catch turns into a null result.
                return error_description.ContainsKey(error_code) ? error_description[error_code] : null;
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Reads data as key, value, key, value. The length must be even, since an odd count makes
        /// data[i + 1] throw, and a repeated key makes Add throw. Example: ("action", "x", "token",
        /// t) gives two headers.
        /// </summary>
        private static Dictionary<string, string> GetHeadersNotAuth(params string[] data)
        {
            var headers = new Dictionary<string, string>();
            for (int i = 0; i < data.Length; i += 2)
            {
                headers.Add(data[i], data[i + 1]);
            }

            return headers;
        }
        internal static Receipt GetReceipt(int? shift_number, int? number)
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "get_receipt"),
                data = JObject.FromObject(new
                {
                    shift_number = shift_number,
                    number = number
                })
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (!string.IsNullOrEmpty(error))
                return null;

            return response.data.ToObject<Receipt>();
        }
        internal static Receipt PrintReceipt(int? shift_number, int? number)
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "print_prev_receipt"),
                data = JObject.FromObject(new
                {
                    shift_number = shift_number,
                    number = number
                })
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (!string.IsNullOrEmpty(error))
                return null;

            return response.data.ToObject<Receipt>();
        }


        /// <summary>
        /// Adds printer routing to the caller's headers. With print false, or with none of
        /// spoolName, vendorId and productId set, it adds printer.dummy. Otherwise a spool name
        /// wins over the USB ids. The cp866, feed and line-width headers are added in every case,
        /// so a caller key equal to any printer key makes Add throw.
        /// </summary>
        private static Dictionary<string, string> GetHeaders(bool print, params string[] data)
        {
            var headers = GetHeadersNotAuth(data);
            if (!print || (string.IsNullOrEmpty(productId) && string.IsNullOrEmpty(vendorId) && string.IsNullOrEmpty(spoolName)))
            {
                headers.Add("printer.dummy", "true");
            }
            else if (print && !string.IsNullOrEmpty(spoolName))
            {
                headers.Add("printer.spool.name", spoolName);
            }
            else
            {
                headers.Add("printer.usb.vendor", vendorId);
                headers.Add("printer.usb.product", productId);
            }
            headers.Add("printer.cp866", printercp866);
            headers.Add("printer.feed", printerFeed);
            headers.Add("printer.spl", lineWidth);

            return headers;
        }
        /// <summary>
        /// Keeps printing on and is the overload most requests use. A call whose first argument is
        /// a string binds here, while Sale passes a bool and reaches the overload above.
        /// </summary>
        private static Dictionary<string, string> GetHeaders(params string[] data)
        {
            return GetHeaders(true, data);
        }

        /// <summary>
        /// A sequence number shared by all Send calls, which pairs each logged request with its
        /// response. It grows only after a response is logged, so a request that throws leaves its
        /// number for the next one.
        /// </summary>
        private static int id { get; set; } = 0;

        /// <summary>
        /// Builds the log form of a request, with the token header and the pin field shown as ***.
        /// A field the request lacks stays absent rather than being added.
        /// </summary>
        private static string MaskSecrets(Message request)
        {
            var logged = JObject.FromObject(request);
            if (logged["headers"] is JObject headers && headers["token"] != null)
                headers["token"] = "***";
            if (logged["data"] is JObject data && data["pin"] != null)
                data["pin"] = "***";
            return logged.ToString(Formatting.None);
        }
		
		/// <summary>
		/// Posts the serialized request to Server and deserializes the reply into a Message. error
		/// is null after any reply, including a service error reply, which callers detect with
		/// CheckError. Any exception, such as a network failure or unparsable JSON, is logged, its
		/// message goes into error, and the result is null. With retry true, a not-authorized reply
		/// runs Authorize and resends once with retry false, and that second result replaces
		/// Authorize's error.
		/// </summary>
		private static Message Send(Message request, out string error, bool retry = true)
        {
            try
            {
                // Serialized before MaskSecrets runs, so the body that is posted carries the real
                // token and pin while the log shows ***.
                var json = JsonConvert.SerializeObject(request);
                PluginContext.Log.Info("Request " + id + " - " + MaskSecrets(request));
                string result;
                // A new WebClient is made for each call; UploadString throws on a transport
                // failure or an HTTP error status, and the catch handles it.
                using (var app = new WebClient { Encoding = Encoding.UTF8, Headers = { "Content-type:application/json" } })
                    result = app.UploadString(Server, json);
                // Post-increment: the request and response log lines share one number, and the
                // next call gets the following one.
                PluginContext.Log.Info("Response " + id++ + " - " + result);
                error = null;

                var response = JsonConvert.DeserializeObject<Message>(result);
                // Only error_code is used here; the caller's own CheckError recomputes the
                // description.
                CheckError(response, out string error_code);
                if (!string.IsNullOrEmpty(error_code) && error_code == "AVQFR_SESSION_NOT_AUTHORIZED" && retry)
                {
                    // Authorize sends with retry false, so a not-authorized reply to it can't
                    // recurse. The resend also uses retry false, which caps one call at three
                    // requests.
                    Authorize(out error, out error_code);
                    return Send(request, out error, false);
                }
                return response;
            }
            catch(Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Maps the reply data onto Report. CheckTradePointName runs before the error check; after
        /// a transport failure, response is null and it returns at once.
        /// </summary>
        public static Report XReport(out string error, out string error_code)
        {
            error_code = null;
            Message request = new Message
            {
                address = "ik.service.token.shift",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "get_x_report",
                    "token", Token,
                    "tokens.refresh", "true")
            };

            var response = Send(request, out error);
            CheckTradePointName(response);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Report>();
            return null;
        }

        /// <summary>
        /// Follows the same flow as XReport with the print_x_report action, but does not expose
        /// error_code.
        /// </summary>
        public static Report XReportPrint(out string error)
        {
            Message request = new Message
            {
                address = "ik.service.token.shift",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "print_x_report",
                    "token", Token,
                    "tokens.refresh", "true")
            };

            var response = Send(request, out error);
            CheckTradePointName(response);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Report>();
            return null;
        }
        /// <summary>
        /// Merges duplicate lines, then posts create_sale. A given email adds a dreceipt.emails
        /// header. isOfdElectronicChequeOnly true turns print off, so GetHeaders routes to
        /// printer.dummy. Returns the reply as a Deposit, or null with error set.
        /// CheckTradePointName runs here only after the transport succeeds.
        /// </summary>
        public static Deposit Sale(SaleData request, Guid orderId, bool prepayment, out string error, string email = null, string aftercheque = null, bool isOfdElectronicChequeOnly = false)
        {
            PluginContext.Log.Info("Rest mode: " + Properties.Settings.Default.rest);

            // Assigns the merged list back onto the caller's request, so the request stays merged
            // after this call.
            request.sale.items = CombineItems(request.sale.items);

            Message message = new Message
            {
                address = "ik.service.token.sales.retail",
                type = MessageType.Send,
                headers = string.IsNullOrEmpty(email) ?
                GetHeaders(!isOfdElectronicChequeOnly,
                    "action", "create_sale",
                    "token", Token,
                    "tokens.refresh", "true") :
                GetHeaders(!isOfdElectronicChequeOnly,
                    "action", "create_sale",
                    "token", Token,
                    "tokens.refresh", "true",
                    "dreceipt.emails", email),
                data = JObject.FromObject(request)
            };

            var response = Send(message, out error);
            if (!string.IsNullOrEmpty(error))
                return null;
 
            error = CheckError(response, out string error_code);
            CheckTradePointName(response);
            if (string.IsNullOrEmpty(error))
            {
                return response.data.ToObject<Deposit>();
            }
            
            return null;
        }

        /// <summary>
        /// Merges lines that share name, price and first code value into the first such line, which
        /// is changed in place and returned; the other lines of that group are dropped. Quantities
        /// and discounts are summed, and a negative discount total becomes a markup. Any markup
        /// already on the lines is overwritten, not added. Example: quantities 1.000 and 2.000 with
        /// discounts 0.50 and -1.00 give quantity 3.000, discount 0.00 and markup 0.50. An empty
        /// list yields an empty list.
        /// </summary>
        private static List<Item> CombineItems(List<Item> items)
        {
            return items.Select(a => (a.name, a.price, code: a.code.FirstOrDefault().Value)).Distinct().Select((a) =>
            {
                var same_items = items.Where(x => x.name == a.name && x.price == a.price && x.code.FirstOrDefault().Value == a.code).ToList();
                var item = same_items[0];
                decimal sum_qty = 0;
                decimal sum_dsc = 0;
                foreach (var c in same_items)
                {
                    // The service's amounts use "." as the separator whatever the current culture.
                    sum_qty += decimal.Parse(c.quantity, CultureInfo.InvariantCulture);
                    sum_dsc += decimal.Parse(c.discount, CultureInfo.InvariantCulture);
                }
                // ToString uses the current culture, so a decimal comma is turned back into a
                // point; the formats fix two places for money and three for quantity.
                item.discount = Math.Max(0, sum_dsc).ToString("0.00").Replace(",", ".");
                item.markup = (-Math.Min(0, sum_dsc)).ToString("0.00").Replace(",", ".");
                item.quantity = sum_qty.ToString("0.000").Replace(",", ".");
                return item;
            }).ToList();
        }

        /// <summary>
        /// Closes the shift, sending an empty data object, and returns the closing Report, or null
        /// with error set.
        /// </summary>
        public static Report CloseSession(string cashier, out string error)
        {
            Message request = new Message
            {
                address = "ik.service.token.shift",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "close_shift",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(new
                {
                })
            };

            var response = Send(request, out error);
            if (!String.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Report>();
            return null;
        }

        /// <summary>
        /// Posts a cash deposit. A cashier name longer than 16 characters is cut to its first 16,
        /// and sum gets two decimals and a point, so 12.5 becomes "12.50". error_code stays null
        /// unless the service replies with an error.
        /// </summary>
        internal static Deposit PayIn(decimal sum, string name, out string error, out string error_code)
        {
            error_code = null;
            Message request = new Message
            {
                address = "ik.service.token.deposit",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "create_deposit",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(new
                {
                    deposit = new
                    {
                        header = new
                        {
                            cashier = name.Length > 16 ? name.Substring(0, 16) : name,
                            currency = Properties.Settings.Default.currency
                        },
                        sum = sum.ToString("0.00").Replace(",", ".")
                    },
                    comments = Extensions.GetComments("")
                })
            };

            var response = Send(request, out error);
            CheckTradePointName(response);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Deposit>();

            return null;
        }

        /// <summary>
        /// Has the same shape as PayIn but uses the withdraw address and the create_withdraw
        /// action, and does not expose error_code.
        /// </summary>
        internal static Deposit PayOut(decimal sum, string name, out string error)
        {
            Message request = new Message
            {
                address = "ik.service.token.withdraw",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "create_withdraw",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(new
                {
                    withdraw = new
                    {
                        header = new
                        {
                            cashier = name.Length > 16 ? name.Substring(0, 16) : name,
                            currency = Properties.Settings.Default.currency
                        },
                        sum = sum.ToString("0.00").Replace(",", ".")
                    },
                    comments = Extensions.GetComments("")
                })
            };

            var response = Send(request, out error);
            CheckTradePointName(response);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Deposit>();

            return null;
        }

        /// <summary>
        /// Sends tradeName as trade_point_name; CheckTradePointName calls this when a reply shows
        /// another name. Nothing is returned and no trade-point check follows, so the two never
        /// call each other in a loop.
        /// </summary>
        public static void SetHeader()
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "set_header"),
                data = JObject.FromObject(new
                {
                    trade_point_name = tradeName
                })
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }

        /// <summary>
        /// The session to clear travels as a header, not in data.
        /// </summary>
        internal static void ClearSession(string session)
        {
            Message request = new Message
            {
                address = "ik.service.token.authority",
                type = MessageType.Send,
                headers = GetHeaders(
                    "tokens.refresh", "true",
                    "token", Token,
                    "action", "clear_session",
                    "session", session)
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }

        /// <summary>
        /// Encodes text with code page 866 and sends the bytes as Base64 in cmd to the printers
        /// address. Unlike most requests, it sends no tokens.refresh header.
        /// </summary>
        internal static void PrintText(string text)
        {
            Message request = new Message
            {
                address = "ik.service.printers",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "request",
                    "token", Token),
                data = JObject.FromObject(new
                {
                    cmd = Convert.ToBase64String(Encoding.GetEncoding(866).GetBytes(text))
                })
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }
        

        /// <summary>
        /// Passes text into cmd unchanged, so the caller must supply an already encoded command
        /// string.
        /// </summary>
        internal static void PrintTextRaw(string text)
        {
            Message request = new Message
            {
                address = "ik.service.printers",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "request",
                    "token", Token),
                data = JObject.FromObject(new
                {
                    cmd = text
                })
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }


        /// <summary>
        /// Returns one CashCounter per entry in the reply's data array, or null on either kind of
        /// error.
        /// </summary>
        internal static List<CashCounter> GetCashSum()
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "get_cash_in_token",
                    "token", Token)
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<List<CashCounter>>();
            return null;
        }

        /// <summary>
        /// Returns 0 on a transport or service error, so a failure reads the same as zero income.
        /// </summary>
        internal static decimal GetIncomeSum()
        {
            Message request = new Message
            {
                address = "ik.service.token",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "get_total_income",
                    "token", Token)
            };

            var response = Send(request, out string error);
            if (!string.IsNullOrEmpty(error))
                return 0M;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<decimal>();
            return 0M;
        }
        /// <summary>
        /// Rolls back sale number cancellingSaleNumber, with the cashier name cut to 16 characters.
        /// No currency is sent.
        /// </summary>
        internal static Deposit Cancellation(int cancellingSaleNumber, string cashierName, out string error)
        {
            Message request = new Message
            {
                address = "ik.service.token.rollback",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "create_rollback",
                    "token", Token),
                data = JObject.FromObject(new
                {
                    rollback = new
                    {
                        header = new
                        {
                            cashier = cashierName.Length > 16 ? cashierName.Substring(0, 16) : cashierName
                        },
                        number = cancellingSaleNumber
                    }
                })
            };

            var response = Send(request, out error);
            if (!String.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Deposit>();
            return null;
        }

        /// <summary>
        /// Serializes RefundData as given; unlike Sale, it does not merge the lines with
        /// CombineItems.
        /// </summary>
        public static Deposit Refund(RefundData request, out string error)
        {
            Message message = new Message
            {
                address = "ik.service.token.moneyback",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "create_money_back",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(request)
            };

            var response = Send(message, out error);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Deposit>();
            return null;
        }


        /// <summary>
        /// Asks the sales.rest address to print the order with this id, sent as the Guid's string
        /// form; nothing is returned.
        /// </summary>
        internal static void BillCheque(Guid orderId)
        {
            Message message = new Message
            {
                address = "ik.service.token.sales.rest",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "print_order",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(new
                {
                    order_id = orderId.ToString(),
                    comments = Extensions.GetComments("")
                })
            };

            var response = Send(message, out string error);
            if (!string.IsNullOrEmpty(error))
                return;
            error = CheckError(response, out string error_code);
        }

        /// <summary>
        /// Works like PayOut but uses the create_client_withdraw action and skips
        /// CheckTradePointName.
        /// </summary>
        internal static Deposit IssuingCash(decimal sum, string name, out string error)
        {
            Message request = new Message
            {
                address = "ik.service.token.withdraw",
                type = MessageType.Send,
                headers = GetHeaders(
                    "action", "create_client_withdraw",
                    "token", Token,
                    "tokens.refresh", "true"),
                data = JObject.FromObject(new
                {
                    withdraw = new
                    {
                        header = new
                        {
                            cashier = name.Length > 16 ? name.Substring(0, 16) : name,
                            currency = Properties.Settings.Default.currency
                        },
                        sum = sum.ToString("0.00").Replace(",", ".")
                    },
                    comments = Extensions.GetComments("")
                })
            };

            var response = Send(request, out error);
            if (!string.IsNullOrEmpty(error))
                return null;
            error = CheckError(response, out string error_code);
            if (string.IsNullOrEmpty(error))
                return response.data.ToObject<Deposit>();

            return null;
        }
    }
}
