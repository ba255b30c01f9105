/*
 * Implements the Resto front API cash-register contract by passing each operation to static
 * MilaZaApi calls. Start copies the device settings into static MilaZaApi fields, clears any
 * session saved in Settings.Default, authorizes, and only then marks the device Started.
 * Operations that touch money call MilaZaApi and turn a non-empty error string into an exception
 * through CheckError or CheckErrorPayment. They then call XReport and build a CashRegisterResult
 * from GetCashSum, GetIncomeSum and the cached serial and shift number. Sales and refunds become
 * request objects through GetSaleRequest, GetRefundRequest, GetItem and GetPayments, which write
 * amounts as strings with "." as the decimal separator. State is shared across instances through
 * the static settings field, the MilaZaApi statics and Settings.Default.session.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Collections.Generic;

using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Newtonsoft.Json;
using System.Linq;
using System.Globalization;
using Resto.Front.Api.AlmeRex.Properties;

namespace Resto.Front.Api.AlmeRex
{
	/// <summary>
	/// Derives from MarshalByRefObject so the host can call it through a remoting proxy instead of
	/// a copy.
	/// </summary>
	sealed class MilaZaCashRegister : MarshalByRefObject, ICashRegister
    {
		/// <summary>
		/// Static, so every instance shares whichever settings the last constructor or Setup call
		/// stored.
		/// </summary>
		public static CashRegisterSettings cashRegisterSettings;

		readonly Guid deviceId;

		public Guid DeviceId { get { return this.deviceId; } }
		public string DeviceName { get { return "MilaZa"; } }

		/// <summary>
		/// Reported as DeviceInfo.Comment; filled from the exception caught in Start or the error
		/// seen by CheckError.
		/// </summary>
		string state_message = null;
		/// <summary>
		/// Set to the configured token in Start and passed as the serial in every
		/// CashRegisterResult.
		/// </summary>
		string serial;
		/// <summary>
		/// Stays null until DoPayIn or DoPayOut reads it from a response header; other results
		/// reuse the last value.
		/// </summary>
		int? shift_number;

		State state = State.Stopped;

		/// <summary>
		/// Returning null gives the remoting object an unlimited lease, so the proxy does not
		/// expire between calls.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
		/// <summary>
		/// Writes the shared static settings, replacing those of any earlier instance.
		/// </summary>
		public MilaZaCashRegister(Guid deviceId, CashRegisterSettings settings)
		{
			cashRegisterSettings = settings;
			this.deviceId = deviceId;
		}

		public void Dispose()
		{
			// Do nothing
		}

		public DeviceInfo GetDeviceInfo()
		{
			return new DeviceInfo { State = this.state, Comment = this.state_message, Settings = cashRegisterSettings };
		}

		/// <summary>
		/// Any failure is logged and leaves the device Stopped with the message kept; nothing is
		/// rethrown to the caller.
		/// </summary>
		public void Start()
		{
			try
			{
				var settings = new MilaZaCashRegisterSettings(cashRegisterSettings);
				MilaZaApi.Server = settings.IpAddressSetting.Value;
				MilaZaApi.Token = settings.TokenSetting.Value;
                MilaZaApi.Pin = settings.PinSetting.Value;

				MilaZaApi.vendorId = settings.PrinterVendorSetting.Value;
				MilaZaApi.productId = settings.PrinterProductSetting.Value;

				MilaZaApi.spoolName = settings.SpoolNameSetting.Value;

				MilaZaApi.tradeName = settings.TradeNameSetting.Value;
				MilaZaApi.prepaymentName = settings.PrepaymentNameSetting.Value;

				MilaZaApi.printerFeed = settings.PrinterFeedSetting.Value;
				MilaZaApi.printercp866 = settings.PrinterEncodingSetting.Value;
				MilaZaApi.lineWidth = settings.LineWidthSetting.Value;
                

				// The serial reported to the host is the API token, not a value read from the
				// device.
				this.serial = MilaZaApi.Token;

				// A session saved by an earlier run is cleared before a new authorization is
				// attempted.
				if (!string.IsNullOrEmpty(Settings.Default.session))
				{
					MilaZaApi.ClearSession(Settings.Default.session);
				}

				string error, error_code;
				MilaZaApi.Authorize(out error, out error_code);

				PluginContext.Log.Info("ErrorCode: " + error_code);

				// An already-authorized session counts as success even when error text is present.
				// Any other non-empty error makes CheckError throw, and the catch below leaves the
				// device Stopped.
				if (error_code != "AVQFR_SESSION_ALREADY_AUTHORIZED" && !CheckError(error))
				{
					PluginContext.Log.Info("error_code != \"AVQFR_SESSION_ALREADY_AUTHORIZED\" - " + (error_code != "AVQFR_SESSION_ALREADY_AUTHORIZED"));

					return;
				}

                // Started is set only after authorization passes and before the header is sent.
                this.state = State.Started;

                MilaZaApi.SetHeader();
                PluginContext.Log.Info(string.Format("Device: '{0} ({1})' was started.", DeviceName, this.deviceId));
            }
			catch (Exception ex)
			{
				PluginContext.Log.Error(ex.ToString());

				this.state_message = ex.Message;
				this.state = State.Stopped;
			}
		}

		/// <summary>
		/// If the shift is already open, it is closed under the user's name and opening is retried
		/// once. If the retry still reports an open shift, the method returns without checking the
		/// error text.
		/// </summary>
		public void DoOpenSession(IUser user, IViewManager viewManager)
		{
			string error, error_code;
			MilaZaApi.OpenSession(out error, out error_code);
			if (!string.IsNullOrEmpty(error_code) && error_code == "AVQFR_SHIFT_IS_OPENED")
			{
				MilaZaApi.CloseSession(user.Name, out error);
				MilaZaApi.OpenSession(out error, out error_code);
			}
			if (!string.IsNullOrEmpty(error_code) && error_code == "AVQFR_SHIFT_IS_OPENED")
				return;

			CheckError(error);
		}
        /// <summary>
        /// Marks the device Stopped and throws DeviceNotStartedException on any non-empty error.
        /// When it returns, the value is always true.
        /// </summary>
        private bool CheckError(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                this.state = State.Stopped;
                this.state_message = error;
                throw new DeviceNotStartedException(error);
            }

            return true;
        }
        /// <summary>
        /// Like CheckError but throws PaymentActionFailedException and leaves the device state
        /// unchanged.
        /// </summary>
        private bool CheckErrorPayment(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                throw new PaymentActionFailedException(error);
            }

            return true;
        }

        /// <summary>
        /// Clears the remote session and saves an empty session value, so the next Start has
        /// nothing to clear.
        /// </summary>
        public void Stop()
		{
			this.state = State.Stopped;
			MilaZaApi.ClearSession(Settings.Default.session);
			Settings.Default.session = "";
			Settings.Default.Save();
		}

		/// <summary>
		/// Stop must run before the new settings are stored, and Start after. A failed Start is
		/// swallowed, so Setup returns normally with the device Stopped.
		/// </summary>
		public void Setup(DeviceSettings settings)
		{
			Stop();
			cashRegisterSettings = (CashRegisterSettings)settings;
			Start();
		}

		/// <summary>
		/// Performs the same steps as Stop.
		/// </summary>
		public void RemoveDevice()
		{
			this.state = State.Stopped;
			MilaZaApi.ClearSession(Settings.Default.session);
			Settings.Default.session = "";
			Settings.Default.Save();
		}

		public CashRegisterResult GetCashRegisterData()
		{
			var report = MilaZaApi.XReport(out var error, out var error_code);
			// A closed shift yields an empty result instead of an exception.
			if (error_code == "AVQFR_SHIFT_IS_CLOSED") return new CashRegisterResult();
		

			CheckError(error);
			return new CashRegisterResult(GetCashSum(report), GetIncomeSum(report), this.shift_number, this.serial, report.number);
		}

		public CashRegisterResult DoZReport(ICafeSession session, IUser user, bool printEklzReport, IViewManager viewManager)
		{
            // Closing the shift returns the report used for the totals.
            var report = MilaZaApi.CloseSession(user.Name, out var error);
            this.CheckError(error);
			return new CashRegisterResult(GetCashSum(report), GetIncomeSum(report), shift_number, this.serial, report.number);
		}

		public CashRegisterStatus GetCashRegisterStatus(IReadOnlyCollection<CashRegisterStatusField> statusFields)
		{
			// Always reports SessionStatus 1, whatever fields were requested.
			return new CashRegisterStatus { SessionStatus = 1 };
		}

		public CashRegisterResult DoXReport(IUser user, IViewManager viewManager)
		{
			var report = MilaZaApi.XReportPrint(out var error);
			this.CheckError(error);
			return new CashRegisterResult(GetCashSum(report), GetIncomeSum(report), shift_number, serial, report.number);
		}

		/// <summary>
		/// The report argument is ignored. The result sums the cash of every entry from
		/// MilaZaApi.GetCashSum, or 0 for a null list, and adds prepayment; entries of 100 and 50.5
		/// with no prepayment give 150.5.
		/// </summary>
		public decimal GetCashSum(Report report, decimal prepayment = 0)
		{
			var list = MilaZaApi.GetCashSum();
			PluginContext.Log.Info("Cash sum: " + (list?.Sum(a => a.cash) ?? 0));

			return (list?.Sum(a => a.cash) ?? 0) + prepayment;
		}

		/// <summary>
		/// The report argument is ignored; income comes from AlmeRex.GetIncome plus the optional
		/// prepayment.
		/// </summary>
		public decimal GetIncomeSum(Report report, decimal prepayment = 0)
		{
			var income = AlmeRex.GetIncome();
			return income + prepayment;
		}

		public CashRegisterResult DoPayIn(decimal sum, IUser cashier, IViewManager viewManager)
		{
			PluginContext.Log.InfoFormat("Pay In: '{0} ({1})'", sum, cashier?.Name);
			var response = MilaZaApi.PayIn(sum, cashier.Name, out var error, out var error_code);
			// A closed shift at either the pay-in or the X report step returns an empty result
			// without throwing.
			if (error_code == "AVQFR_SHIFT_IS_CLOSED") return new CashRegisterResult();
			CheckError(error);

			var report = MilaZaApi.XReport(out error, out error_code);
			if (error_code == "AVQFR_SHIFT_IS_CLOSED") return new CashRegisterResult();
			CheckError(error);

			// The shift number is cached only after both calls succeed.
			shift_number = response.header.shift_number;

			return new CashRegisterResult(GetCashSum(report), GetIncomeSum(report), shift_number, this.serial, report.number);
		}

		/// <summary>
		/// Unlike DoPayIn, there is no closed-shift shortcut here, so any error text throws.
		/// </summary>
		public CashRegisterResult DoPayOut(decimal sum, IUser cashier, IViewManager viewManager)
		{
			var response = MilaZaApi.PayOut(sum, cashier.Name, out var error);
			CheckError(error);

			var report = MilaZaApi.XReport(out error, out var error_code);		
			CheckError(error);

			shift_number = response.header.shift_number;
			return new CashRegisterResult(GetCashSum(report), GetIncomeSum(report), shift_number, this.serial, report.number);
		}
        public void DoCorrection(CorrectionTask task, IViewManager viewManager)
        {
            // Only logs; no correction is sent to the device.
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. Correction.", DeviceName, this.deviceId);
        }

        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. CustomerDisplayIdle.", DeviceName, this.deviceId);
        }

        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. CustomerDisplayText.", DeviceName, this.deviceId);
        }

        /// <summary>
        /// Looks up each option under the upper-cased property name, for example "ZEROCASHONCLOSE".
        /// A missing key leaves the value null before it reaches ToBoolOrDefault, and
        /// ZeroCashOnClose passes true as the fallback argument.
        /// </summary>
        public CashRegisterDriverParameters GetCashRegisterDriverParameters()
        {
            string isCancellationSupportedValue;
            MilaZaConfiguration.CashRegisterDriverParameters
                .TryGetValue(nameof(CashRegisterDriverParameters.IsCancellationSupported).ToUpper(),
                    out isCancellationSupportedValue);
            var isCancellationSupported = isCancellationSupportedValue.ToBoolOrDefault();

            string zeroCashOnCloseValue;
            MilaZaConfiguration.CashRegisterDriverParameters
                .TryGetValue(nameof(CashRegisterDriverParameters.ZeroCashOnClose).ToUpper(), out zeroCashOnCloseValue);
            var zeroCashOnClose = zeroCashOnCloseValue.ToBoolOrDefault(true);

            string font0Width;
            MilaZaConfiguration.CashRegisterDriverParameters.TryGetValue(nameof(CashRegisterDriverParameters.Font0Width).ToUpper(), out font0Width);
            // Font0Width stays 38 unless the configured text parses as an int.
            var font0WidthValue = 38;
            if (int.TryParse(font0Width, out int newFont0Width))
            {
                font0WidthValue = newFont0Width;
            }
             
            return new CashRegisterDriverParameters
            {
                CanPrintText = true,
                CanPrintBarcode = false,
                CanPrintLogo = false,
                CanPrintQRCode = false,
                CanUseFontSizes = false,
                Font0Width = font0WidthValue,
                Font1Width = 38,
                Font2Width = 22,
                IsCancellationSupported = isCancellationSupported,
                ZeroCashOnClose = zeroCashOnClose,

                IsBillTaskSupported = true,

                PrintDatailedChequeWithPrepay = true,
                PrintNonFiscalPrepayCheque = false

            };
        }

        public void OpenDrawer(IUser user, IViewManager viewManager)
        {
            // Sends the configured drawer command as raw printer text.
            MilaZaApi.PrintTextRaw(Resto.Front.Api.AlmeRex.Properties.Settings.Default.open_drawer_command);
		}

		public bool IsDrawerOpened()
        {
            // Drawer state is not read from the device; it always reports closed.
            return false;
        }

        public QueryInfoResult GetQueryInfo()
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. Get query info.", DeviceName, this.deviceId);
            return new QueryInfoResult(new List<SupportedCommand>(), false);
		}

        public DirectIoResult DirectIo(CommandExecute execute)
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. DirectIo.", DeviceName, this.deviceId);
            // Only logs and returns a new empty Document with a fixed string.
            return new DirectIoResult(new Document(), "123123123");
        }

        /// <summary>
        /// Refunds and cancellations reverse the counters, while sales register the cheque and save
        /// its number. Every exception is logged and rethrown unchanged.
        /// </summary>
        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager)
		{
            try
            {
				PluginContext.Log.Info(JsonConvert.SerializeObject(chequeTask));

				if (chequeTask.IsCancellation || chequeTask.IsRefund)
				{
					// Holds the receipt number stored by an earlier sale for this order, used to
					// find the cheque to cancel.
					var saved_order = AlmeRex.OrderData.GetData(chequeTask.OrderId);

					Deposit deposit = null;
					string error = null;

					if (chequeTask.IsRefund)
					{
                        deposit = MilaZaApi.Refund(GetRefundRequests(chequeTask), out error);
					}
                    else
					{
						// Without a saved number the cashier is asked for one; a cancelled or
						// empty dialog throws.
						int? number = saved_order?.number;
						if (!number.HasValue)
							number = (viewManager.ShowInputDialog("Введите номер чека для аннулирования", Data.View.InputDialogTypes.Number) as NumberInputDialogResult)?.Number;

						if(!number.HasValue)
							throw new PaymentActionFailedException("Не введен номер чека");

						deposit = MilaZaApi.Cancellation(number.Value, chequeTask.CashierName, out error);										
					}
                    CheckErrorPayment(error);

                    // Counters are reversed with negated cash and negated cash-plus-card totals;
                    // cash 200 and cards 300 give -200 and -500.
                    AlmeRex.ChangeCounter(-chequeTask.CashPayment,
                        -(chequeTask.CashPayment +
                          chequeTask.CardPayments.Sum(a => a.Sum)));

                    var report = MilaZaApi.XReport(out error, out var error_code);
					CheckErrorPayment(error);

                    return new CashRegisterResult(
                            GetCashSum(report),
                            GetIncomeSum(report),
                            shift_number,
                            serial,
                            deposit.header.tax_number,
                            deposit.header.number,
                            null,
                            deposit.header.date_time.ToString());

				}

				if (!chequeTask.IsRefund && !chequeTask.IsCancellation)
				{
					decimal service = 0;
					string error = null;
					Deposit deposit = null;
					// A sale line whose Code matches the configured cash-service article is paid
					// out as cash, removed from Sales, and its sum passed to GetSaleRequest as
					// cash_sum.
					if (!string.IsNullOrEmpty(Settings.Default.cash_service_article))
					{
						if (chequeTask.Sales.Any(x=> x.Code == Settings.Default.cash_service_article))
						{
							PluginContext.Log.Info("Issuing Cash");
							var remove = chequeTask.Sales.FirstOrDefault(x => x.Code == Settings.Default.cash_service_article);
							service = remove?.Sum ?? 0;
							deposit = MilaZaApi.IssuingCash(remove.Sum ?? 0, chequeTask.CashierName, out error);
                            CheckErrorPayment(error);
							chequeTask.Sales.Remove(remove);
						}

					}
					// When the service line was the only sale, no Sale call is made and deposit
					// stays the IssuingCash result.
					if (chequeTask.Sales.Count > 0) {
						deposit = MilaZaApi.Sale(GetSaleRequest(chequeTask, service), chequeTask.OrderId, chequeTask.PrepaymentIds.Count > 0, out error, chequeTask.OfdEmail, chequeTask.TextAfterCheque, chequeTask.IsOfdElectronicChequeOnly);
                        CheckErrorPayment(error);
						PluginContext.Log.Info("Extra: " + deposit.extra);
					}

					// Counts only the cash kept: CashPayment minus the change the device reports.
					// The change string's "." is swapped for the current culture's separator
					// before parsing, so cash 1000 with change "150.00" counts 850, and null
					// change counts as 0.
					var change = chequeTask.CashPayment;
					var change_given = decimal.Parse(deposit.change?.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ?? "0");
					change = change - change_given;

					// CardPayments here already carry any reduction GetPayments made for the
					// service amount.
					AlmeRex.ChangeCounter(change,
						change + chequeTask.CardPayments.Sum(a => a.Sum));

					// Stores the order id and receipt number so a later cancellation can find this
					// cheque without asking.
					AlmeRex.OrderData.AddData(new StorageData { orderId = chequeTask.OrderId, number = deposit.header.number });

					var report = MilaZaApi.XReport(out error, out var error_code);
					CheckErrorPayment(error);

					// The issued service amount is added on top of the device's cash total.
					return new CashRegisterResult(GetCashSum(report) + service,
						GetIncomeSum(report),
						shift_number,
						serial,
						deposit.header.number,
						deposit.header.number,
						null,
                        deposit.header.date_time.ToString());
				}

			    PluginContext.Log.Info(JsonConvert.SerializeObject(chequeTask));
				throw new Exception("Неизвестная операция");
			}
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
                throw;
            }
		}
		/// <summary>
		/// The cashier name is cut to 16 characters, and markup is always sent as "0.00".
		/// </summary>
		private SaleData GetSaleRequest(ChequeTask chequeTask, decimal cash_sum = 0)
		{
			var result = new SaleData { sale = new Sale() };
			result.sale.header = new SaleHeader
			{
				cashier = chequeTask.CashierName.Length > 16 ? chequeTask.CashierName.Substring(0, 16) : chequeTask.CashierName,
				currency = Settings.Default.currency
			};
			result.sale.items = GetItems(chequeTask);
			result.sale.payments = GetPayments(chequeTask, cash_sum);
			result.sale.cheque_discount = (chequeTask.DiscountSum ?? 0).ToString("0.00").Replace(",", ".");
			result.sale.cheque_markup = 0.ToString("0.00").Replace(",", ".");

			return result;
		}

		/// <summary>
		/// Refund payments are built with no service deduction.
		/// </summary>
		private RefundData GetRefundRequests(ChequeTask chequeTask)
		{
            List<Payment> payments = GetPayments(chequeTask, 0);

            return GetRefundRequest(chequeTask, chequeTask.Sales, payments);
        }
		private RefundData GetRefundRequest(ChequeTask chequeTask, List<ChequeSale> sales, List<Payment> payments)
		{
			var result = new RefundData { money_back = new Sale() };
			result.money_back.header = new SaleHeader
			{
				cashier = chequeTask.CashierName.Length > 16 ? chequeTask.CashierName.Substring(0, 16) : chequeTask.CashierName,
				currency = Settings.Default.currency
			};

            // Unlike GetItems, every refund line is marked as prepayment whenever PrepaymentSum is
            // positive.
            result.money_back.items = sales.Select((sale) => GetItem(sale, chequeTask.PrepaymentSum > 0)).ToList();

			result.money_back.payments = payments;

			result.money_back.cheque_discount = (chequeTask.DiscountSum ?? 0).ToString("0.00").Replace(",", ".");
			result.money_back.cheque_markup = 0.ToString("0.00").Replace(",", ".");

			return result;
		}

		/// <summary>
		/// Scales each payment by sum/full and rounds to 2 decimals, then adds any rounding
		/// remainder to the last payment. Three payments of 1 with full 3 and sum 1 give 0.33 each,
		/// then 0.34 for the last.
		/// </summary>
		private List<Payment> GetPayments(List<Payment> payments, decimal full, decimal sum)
		{
			var result = new List<Payment>();

			decimal rest_sum = sum;
			PluginContext.Log.Info("Rest_sum: " + rest_sum.ToString());
			foreach (var value in payments)
			{
				decimal calc = Math.Round(value._value * sum / full, 2);
				PluginContext.Log.Info("Rest_sum: " + rest_sum.ToString());
				rest_sum -= calc;
				result.Add(new Payment { _value = calc, payment_type = value.payment_type, name = value.name });
				
			}
			PluginContext.Log.Info("Rest_sum: " + rest_sum.ToString());
			// With an empty list and a non-zero sum, LastOrDefault returns null and the adjustment
			// throws NullReferenceException.
			if (rest_sum != 0)
			{
				PluginContext.Log.Info("Payment was: " + result.LastOrDefault()._value.ToString());
				result.LastOrDefault()._value += rest_sum;
				PluginContext.Log.Info("Payment after: " + result.LastOrDefault()._value.ToString());
			}
			return result;
		}

		/// <summary>
		/// Builds payment entries in this order: card payments, then cash, then the prepayment line
		/// for sales, or the order's prepay payments for refunds and cancellations.
		/// </summary>
		private List<Payment> GetPayments(ChequeTask chequeTask, decimal cash_sum = 0)
		{
			var result = new List<Payment>();

			foreach (var card_payment in chequeTask.CardPayments)
			{
				// The service amount is taken from card payments in order, changing their Sum on
				// the task itself; a service of 500 against a 1200 card payment leaves 700.
				if (cash_sum > 0)
				{
					decimal remove_cash = Math.Min(card_payment.Sum, cash_sum);
					card_payment.Sum -= remove_cash;
					cash_sum -= remove_cash;
				}

				// The lower-cased payment register id is the type when present, otherwise
				// "cashless".
				result.Add(new Payment { payment_type = string.IsNullOrEmpty(card_payment.PaymentRegisterId?.ToLower()) ? "cashless" : card_payment.PaymentRegisterId?.ToLower(), _value = card_payment.Sum, name = GetName(card_payment) });
			}

			if (chequeTask.CashPayment > 0)
			{
				result.Add(new Payment { payment_type = "cash", _value = chequeTask.CashPayment });
			}
			// For sales, a prepayment is sent as an "other" payment named with the configured
			// prepayment name.
			if (chequeTask.PrepaymentSum > 0 && !chequeTask.IsRefund && !chequeTask.IsCancellation)
			{
				result.Add(new Payment { payment_type = "other", _value = chequeTask.PrepaymentSum, name = MilaZaApi.prepaymentName });
			}
			if (chequeTask.PrepaymentSum > 0)
			{
				if (chequeTask.IsRefund || chequeTask.IsCancellation)
				{
					// If the order cannot be found, the whole prepayment is refunded as cash.
					// Otherwise each prepay payment is refunded as cash or cashless by its kind.
					var collection = PluginContext.Operations.TryGetOrderById(chequeTask.OrderId)?.Payments.Where(a => a.IsPrepay);

					if (collection == null)
						result.Add(new Payment { payment_type = "cash", _value = chequeTask.PrepaymentSum });
					else
						foreach (var prepay in collection)
						{
							result.Add(new Payment { payment_type = prepay.Type.Kind == PaymentTypeKind.Cash ? "cash" : "cashless", _value = prepay.Sum, name = prepay.Type.Kind == PaymentTypeKind.Cash ? null : prepay.Type.Name });
						}
				}
			}

			foreach (var payment in result)
			{
				// value carries the amount as a two-decimal string with "." regardless of culture.
				payment.value = payment._value.ToString("0.00").Replace(",", ".");
			}

			return result;
		}


		private string GetName(ChequePayment card_payment)
		{
			return card_payment.Name;
		}

		public static List<Item> GetItems(ChequeTask chequeTask)
		{
			var result = new List<Item>();

			foreach (var item in chequeTask.Sales)
			{
				// A line is marked as prepayment only when the task has prepayment ids and exactly
				// one sale.
				result.Add(GetItem(
					item,
					chequeTask.PrepaymentIds.Count > 0 && chequeTask.Sales.Count == 1
				));
			}

			return result;
		}

		/// <summary>
		/// Picks the code key: "code" by default, "gtin" when a GTIN is present (first character
		/// dropped), and "prepayment" when prepay is set, which overrides the others. A commodity
		/// mark replaces that entry with a "scan" list holding any GTIN and the mark as Base64 of
		/// its UTF-8 bytes.
		/// </summary>
		public static Item GetItem(ChequeSale item, bool prepay)
		{
			var codes = new Dictionary<string,object>();
			var scans = new List<Dictionary<string, string>>();

			var key = "code";
			var value = item.Code;
			if (!string.IsNullOrEmpty(item.GtinCode))
			{
				key = "gtin";
				value = item.GtinCode.Substring(1);
				scans.Add(new Dictionary<string, string> { { "gtin", item.GtinCode.Substring(1) } });
			}
			if (prepay)
			{
				key = "prepayment";
			}
			if (item.CommodityMark != null)
            {
				scans.Add(new Dictionary<string, string> { { "si", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(item.CommodityMark)) } });
				codes.Add("scan", scans);
			}
            else
            {
				codes.Add(key, value);
			}

			// A positive DiscountSum becomes discount and a negative one becomes markup; -5 gives
			// discount "0.00" and markup "5.00". Quantity uses three decimals, and an empty TaxId
			// sends a null tax rate.
			return new Item
			{
				code = codes,
				discount = Math.Max(0, item.DiscountSum ?? 0).ToString("0.00").Replace(",", "."),
				markup = (-Math.Min(0, item.DiscountSum ?? 0)).ToString("0.00").Replace(",", "."),
				name = item.Name,
				price = (item.Price ?? 0).ToString("0.00").Replace(",", "."),
				quantity = (item.Amount ?? 0).ToString("0.000").Replace(",", "."),
				tax_rate = string.IsNullOrEmpty(item.TaxId) ? null : item.TaxId
			};
		}

        public void PrintText(string text)
		{
			MilaZaApi.PrintText(text);
		}

		/// <summary>
		/// Prints nothing; it returns the current register data, which is empty while the shift is
		/// closed.
		/// </summary>
		public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. BillCheque.", DeviceName, this.deviceId);
			return this.GetCashRegisterData();
        }

        public CheckFfd12MarkingResult CheckFfd12Marking(CheckFfd12MarkingTask task)
        {
            // Returns a default result without checking the marking.
            return new CheckFfd12MarkingResult();
        }
    }
}
