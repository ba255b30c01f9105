/*
 * Connects the front-office plugin host to a fiscal service reached through MilaZaApi. The
 * constructor registers a cash-register factory. It also forwards bill-cheque printing and order
 * create/update events to that service and adds three admin menu buttons: information, Z-report
 * copy and receipt search. Two JSON files in the plugin data directory hold state: a list of order
 * records in OrderData and a running cash/income counter in Counter. Both are exposed as statics
 * and wiped when the cafe session closes. Storage<T> reads its file once at construction and
 * rewrites the whole file on every Save. ListStorage<T> layers list operations on top of it.
 */
namespace Resto.Front.Api.AlmeRex
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;
    using Resto.Front.Api;
    using Resto.Front.Api.Attributes;
    using Resto.Front.Api.Data.Cheques;
    using Resto.Front.Api.Data.Common;
    using Resto.Front.Api.Data.View;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.UI;

    #region Интеграция с IM
    [PluginLicenseModuleId(21082518)]
    public class AlmeRex : IFrontPlugin, IDisposable, IObserver<EntityChangedEventArgs<Resto.Front.Api.Data.Orders.IOrder>>
    {
        /// <summary>
        /// Every handle returned by a registration or subscription is kept here so Dispose can
        /// release them together.
        /// </summary>
        private readonly List<IDisposable> subscriptions;
        /// <summary>
        /// Static so code without a plugin instance can reach the order records. It is assigned
        /// only in the constructor, after the registrations, so it stays null if a registration
        /// throws first.
        /// </summary>
        public static ListStorage<StorageData> OrderData { get; internal set; }
        /// <summary>
        /// Holds the running cash and income totals persisted in counter.json. Like OrderData, it
        /// is null until the constructor reaches its assignment.
        /// </summary>
        public static Storage<CashRegisterCounter> Counter { get; set; }

        /// <summary>
        /// Adds both amounts to the in-memory counter and writes the file straight away. Negative
        /// amounts lower the totals: with cash at 100, ChangeCounter(-30, 0) leaves 70. The storage
        /// lock covers only the file write, not these two additions.
        /// </summary>
        public static void ChangeCounter(decimal cash, decimal income)
        {
            PluginContext.Log.Info("Change Cash: " + cash.ToString() + ", income: " + income.ToString());
            Counter.GetData().cash += cash;
            Counter.GetData().income += income;
            Counter.Save();
        }

        /// <summary>
        /// Reads the in-memory value; the file is not read again.
        /// </summary>
        public static decimal GetCash()
        {
            decimal cash = Counter.GetData().cash;
            PluginContext.Log.Info("Cash: " + cash.ToString());
            return cash;
        }

        public static decimal GetIncome()
        {
            decimal income = Counter.GetData().income;
            PluginContext.Log.Info("Income: " + income.ToString());
            return income;
        }

        /// <summary>
        /// Releases all subscribed listeners.
        /// </summary>
        public void Dispose()
        {
            // Null-conditional, so a null handle in the list is skipped instead of throwing.
            foreach (var d in subscriptions)
            {
                d?.Dispose();
            }
        }

        /// <summary>
        /// Only Created and Updated events are forwarded; any other event type is ignored.
        /// </summary>
        public void OnNext(EntityChangedEventArgs<Resto.Front.Api.Data.Orders.IOrder> eventArgs)
        {
            if (eventArgs.EventType == EntityEventType.Created || eventArgs.EventType == EntityEventType.Updated)
            {
                MilaZaApi.SaveOrder(eventArgs.Entity.ToOrderRequest(false));
            }
        }
        
        /// <summary>
        /// Errors and completion from the order-change stream are ignored.
        /// </summary>
        public void OnError(Exception error)
        {
        }
        public void OnCompleted()
        {
        }

        /// <summary>
        /// Configuration is loaded before any registration. If the license or the payment-system
        /// registration fails, the plugin logs a warning, shuts down and returns. Registrations
        /// after the failing one never happen, and the storages may stay unassigned.
        /// </summary>
        public AlmeRex()
        {
            this.subscriptions = new List<IDisposable>();
            MilaZaConfiguration.LoadConfiguration();
            // Регистрируем фабрику чековых принтеров
            MilaZaCashRegisterFactory cashRegisterFactory = new MilaZaCashRegisterFactory();
            try
            {

                subscriptions.Add(PluginContext.Operations.RegisterCashRegisterFactory(cashRegisterFactory));

                subscriptions.Add(PluginContext
                    .Notifications
                    .BillChequePrinting
                    .Subscribe(
                        id =>
                        {
                            MilaZaApi.BillCheque(id);
                            return null;
                        }));
                // The plugin itself is the observer, so each order change arrives in OnNext.
                subscriptions.Add(PluginContext.Notifications.OrderChanged.Subscribe(this));
                //Хранилище данных чека
                OrderData = new ListStorage<StorageData>("data.json");
                Counter = new Storage<CashRegisterCounter>("counter.json");

                //Регистрация кнопок меню администратора
                subscriptions.Add(PluginContext
                    .Operations
                    .AddButtonToPluginsMenu("MilaZa: Информация", obj =>
                    {
                        // Any exception from the service calls or the formatting is only logged,
                        // and no popup is shown.
                        try
                        {
                            // A null result from GetCashSum makes the first argument null, which
                            // string.Format renders as empty.
                            var counts = MilaZaApi.GetCashSum();
                            var income = MilaZaApi.GetIncomeSum();
                            var data = Counter.GetData();
                            var sko = MilaZaApi.GetStateSKO();
                            var status = MilaZaApi.GetStatusSKO();
                            var stored = MilaZaApi.GetStoredDocuments();
                            var oldest = MilaZaApi.GetOldestDocument();
                            // The placeholders do not follow argument order; for example, {7}
                            // (last UID) is the fourth line. Indices 0 to 10 match the eleven
                            // arguments below. Because of the ?. operator, a null shift_state
                            // turns the number and date arguments into null rather than throwing.
                            obj.Item1.ShowOkPopup("Информация",
                                string.Format(
                                    string.Concat(
                        "Наличные в кассе: {0}",
                        "\nОбщая сумма прихода: {1}",
                        "\nПриход за текущую смену: {2}",
                        "\nПоследний UID: {7}",
                        "\nСледующий номер чека {3}",
                        "\nНомер смены: {4}",
                        "\nДата открытия смены: {5}",
                        "\nНеотправленных документов: {8}",
                        "\nПоследний неотправленный документ:",
                        "\n - Дата: {9}",
                        "\n - UID: {10}",
                        "\nСтатус СКО: {6}\n"),
                                        counts?.Sum(a => a.cash),
                                        income,
                                        data.income,
                                            sko.shift_state?.next_cheque_number,
                                            sko.shift_state?.shift_number,
                                            sko.shift_state?.shift_open_date.ToString("dd.MM.yyyy HH:mm:ss"),
                                            status,
                                        sko.last_uid,
                                    stored,
                                    oldest.date,
                                    oldest.uid));
                        }
                        catch(Exception ex)
                        {
                            PluginContext.Log.Error(ex.ToString());
                        }
                    }));

                subscriptions.Add(PluginContext
                    .Operations
                    .AddButtonToPluginsMenu("MilaZa: Печать копии Z отчета", obj =>
                    {
                        // A cancelled dialog or a non-number result gives null, and then nothing
                        // is printed.
                        var result = obj.Item1.ShowInputDialog("Введите номер смены", InputDialogTypes.NumberInteger);
                        var shift_number = (result as NumberInputDialogResult)?.Number;
                        if (shift_number != null)
                        {
                            MilaZaApi.PrintZCopy(shift_number.Value);
                        }
                    }));

                subscriptions.Add(PluginContext
                    .Operations
                    .AddButtonToPluginsMenu("MilaZa: Поиск чека", SearchReceipt)
                    );

                // Closing the cafe session clears the order records and resets both counter totals
                // to zero. The counter therefore only covers the current session.
                subscriptions.Add(PluginContext
                        .Notifications
                        .CafeSessionClosing
                        .Subscribe((obj) =>
                        {
                              OrderData.RemoveAllData();
                              Counter.RemoveAllData();
                        }));
            }
            catch (LicenseRestrictionException e)
            {
                // The return skips the success log below.
                PluginContext.Log.Warn(e.Message);
                PluginContext.Shutdown();
                return;
            }
            catch (PaymentSystemRegistrationException e)
            {
                PluginContext.Log.WarnFormat("'{0}' wasn't registered. Reason: {1}", cashRegisterFactory.CodeName, e.Message);
                PluginContext.Shutdown();
                return;
            }
            PluginContext.Log.InfoFormat("'{0}' was successfully registered on server.", cashRegisterFactory.CodeName);
        }

        /// <summary>
        /// Builds the receipt as aligned text lines. If any step throws (for example, a null header
        /// or an unparsable item amount), the error is logged and the text built so far is
        /// returned.
        /// </summary>
        private string GetChequeText(Receipt response)
        {
            var text = "";
            try
            {
                text += FormatLine("Кассир", response.content.header.cashier);
                text += FormatLine("Компания", response.content.header.company_name);
                text += FormatLine("Валюта", response.content.header.currency);
                text += FormatLine("Дата/время", response.content.header.date_time.ToString("dd.MM.yyyy: HH:mm:ss"));
                text += FormatLine("Рег.№ кассы", response.content.header.device_id.ToString());
                text += FormatLine("Номер чека", response.content.header.number.ToString());
                text += FormatLine("Зав.№ СКО", response.content.header.serial_number);
                text += FormatLine("Номер смены", response.content.header.shift_number.ToString());
                text += FormatLine("УНП", response.content.header.tax_number.ToString());
                text += FormatLine("Тип чека", GetTypeName(response.content.header.type_id));
                // GetTypeName returns unknown values unchanged, so a uid is printed as is unless
                // it equals one of the type codes.
                text += FormatLine("UID", GetTypeName(response.content.header.uid));

                // A receipt may carry a list of items, a single item, or both. List entries come
                // first.
                if (response.content.item != null || response.content.items != null)
                {
                    text += "\nСостав чека:\n";
                    if (response.content.items != null)
                    {
                        foreach (var item in response.content.items.Select(a => a.item))
                        {
                            text += GetItemText(item);
                        }
                    }
                    if (response.content.item != null)
                    {
                        text += GetItemText(response.content.item.item);
                    }
                }

                if (response.content.target_num != null)
                {
                    text += FormatLine("Номер аннулируемого документа", response.content.target_num);
                }

                if (response.content.sum != null)
                {
                    text += FormatLine("Сумма операции", response.content.sum);
                }

                if (response.content.payments != null)
                {
                    text += "\nОплаты:\n";
                    foreach (var payment in response.content.payments)
                    {
                        text += FormatLine(GetPaymentName(payment.payment_type), payment.value);
                    }
                }

                if (response.content.totals != null)
                {
                    text += "\nИтого:\n";
                    text += FormatLine("Наличными:", response.content.totals.cash);
                    text += FormatLine("Безаличными:", response.content.totals.cashless);
                    text += FormatLine("Др. способами:", response.content.totals.other);
                    text += FormatLine("Итого:", response.content.totals.sum);
                }
                return text;
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
                return text;
            }
        }

        /// <summary>
        /// Maps operation codes to display labels; an unknown code, including null, is returned
        /// unchanged.
        /// </summary>
        private string GetTypeName(string type_id)
        {
            switch (type_id)
            {
                case "sale":
                    return "Продажа";
                case "money_back":
                    return "Возврат";
                case "deposit":
                    return "Внесение";
                case "withdraw":
                    return "Изъятие";
                case "rollback":
                    return "Аннулирование";
                default:
                    return type_id;
            }
        }

        private string GetItemText(Item item)
        {
            // The label is the name plus the Value of the first code entry. An empty code
            // collection gives a default entry whose null Value adds nothing after the space.
            var label = item.name + " " + item.code?.FirstOrDefault().Value?.ToString();
            var value = item.quantity + " * " + item.price + " = ";
            // Amounts arrive as strings with '.' as the decimal point, which is swapped for the
            // current culture's separator before parsing. A missing discount counts as 0. Example:
            // quantity "2.000", price "150.50", discount "10.00" gives "2.000 * 150.50 = 291.00",
            // though the result uses the culture's separator.
            value += (decimal.Parse(item.quantity.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))* decimal.Parse(item.price.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) - decimal.Parse((item.discount ?? "0").Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))).ToString("0.00");

            // A discount line is added unless the discount is null or exactly "0.00"; a value such
            // as "0" still prints.
            if (item.discount != null && item.discount != "0.00")
            {
                return FormatLine(label, value) + FormatLine("", "Скидка: " + item.discount);
            }
            return FormatLine(label, value);
        }

        /// <summary>
        /// Any payment type other than cash or cashless is labeled as other.
        /// </summary>
        private string GetPaymentName(string payment_type)
        {
            switch (payment_type)
            {
                case "cash":
                    return "Наличные";
                case "cashless":
                    return "Банковская карта";
                default:
                    return "Др. способами";
            }
        }

        /// <summary>
        /// Right-aligns the value in a 65-character line. Example: label "UID" and a 10-character
        /// value; the label is padded to 55, giving exactly 65 characters. When label and value
        /// together reach 65 or more, they are joined with one space instead.
        /// </summary>
        private string FormatLine(string label, string value)
        {
            if (value == null)
                value = "";

            var width = 65;
            if (label.Length + value.Length < width)
            {
                return label.PadRight(width - value.Length) + value + "\n";
            }
            return label + " " + value + "\n";
        }


        /// <summary>
        /// Choice index 1 asks for a shift number; any other choice leaves shift_number null, and
        /// null is passed to the service.
        /// </summary>
        private void SearchReceipt((IViewManager, IReceiptPrinter) obj)
        {
            var shift_number = (int?)null;
            if (obj.Item1.ShowChooserPopup("Выберите", new List<string> { "Текущая смена", "Прошлая смена" }) == 1)
            {
                var result = obj.Item1.ShowInputDialog("Введите номер смены", InputDialogTypes.NumberInteger);
                shift_number = (result as NumberInputDialogResult)?.Number;
            }

            var receipt_result = obj.Item1.ShowInputDialog("Введите номер чека", InputDialogTypes.NumberInteger);
            var receipt_number = (receipt_result as NumberInputDialogResult)?.Number;

            // A cancelled receipt number ends the search. A cancelled shift number does not, and
            // null is sent instead.
            if (receipt_number == null)
                return;

            var response = MilaZaApi.GetReceipt(shift_number, receipt_number);
            if (response != null)
            {
                string text = GetChequeText(response);

                // Splitting with RemoveEmptyEntries drops the blank lines before section headers,
                // so only visible lines count toward the 20-line page.
                var lines = text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Count() > 20)
                {
                    // Longer receipts are shown in two popups. Printing is offered only if the
                    // user accepts the first popup and then confirms on the second.
                    if (obj.Item1.ShowYesNoPopup("Информация о чеке", lines.Take(20).Aggregate((a, b) => $"{a}\n{b}") + "\r\nПоказать далее?"))
                    {
                        if (obj.Item1.ShowYesNoPopup("Информация о чеке", lines.Skip(20).Aggregate((a, b) => $"{a}\n{b}") + "\r\nРаспечатать чек?"))
                        {
                            MilaZaApi.PrintReceipt(shift_number, receipt_number);
                        }
                    }
                }
                else
                {
                    // Short receipts are shown as the full text, blank lines included.
                    if (obj.Item1.ShowYesNoPopup("Информация о чеке", text + "\r\nРаспечатать чек?"))
                    {
                        MilaZaApi.PrintReceipt(shift_number, receipt_number);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The property names are written as the JSON keys of counter.json.
    /// </summary>
    public class CashRegisterCounter
    {
        public decimal cash { get; set; }
        public decimal income { get; set; }
    }

    /// <summary>
    /// Keeps one deserialized object in memory backed by a file in the plugin data directory. A
    /// missing file, or content that deserializes to null, starts with a new T. The constructor
    /// saves at once, so the file exists afterwards. GetData returns the live object, so changes
    /// only reach disk on the next Save. The lock serializes file writes only.
    /// </summary>
    public class Storage<T> where T : class, new()
    {
        private string filename;
        private T data;
        private object lock_obj = new object();
        public Storage(string filename)
        {
            this.filename = filename;
            var path = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), filename);
            if (!File.Exists(path))
            {
                data = new T();
            }
            else
            {
                data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                if(data == null)
                    data = new T();
            }
            Save();
        }
        public void Save()
        {
            lock(lock_obj)
            {
                var path = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), filename);
                File.WriteAllText(path, JsonConvert.SerializeObject(data));
            }
        }

        public void RemoveAllData()
        {
            // A new instance replaces the old one; references taken earlier from GetData still
            // point to the old object, which is no longer saved.
            data = new T();
            Save();
        }

        public T GetData()
        {
            return data;
        }
    }
    /// <summary>
    /// Persists a list of items identified by orderId. Each change is written to disk immediately.
    /// </summary>
    public class ListStorage<T> where T : IStorageItem
    {
        private Storage<List<T>> storage;
        public ListStorage(string filename)
        {
            storage = new Storage<List<T>>(filename);
        }

        public void AddData(T item)
        {
            // Appends without checking for an existing entry, so one order id can appear several
            // times.
            storage.GetData().Add(item);
            storage.Save();
        }

        public void RemoveData(Guid OrderId)
        {
            // Removes every entry with the order id.
            storage.GetData().RemoveAll(a => a.orderId == OrderId);
            storage.Save();
        }
        internal T GetData(Guid OrderId)
        {
            // Returns the most recently added entry for the id, or default when there is none.
            return storage.GetData().LastOrDefault(a => a.orderId == OrderId);
        }

        /// <summary>
        /// For callers that changed an item returned by GetData in place and need it written to
        /// disk.
        /// </summary>
        internal void Save()
        {
            storage.Save();
        }

        internal void RemoveAllData()
        {
            storage.RemoveAllData();
        }
    }
    /// <summary>
    /// One order record: the order id and an integer number.
    /// </summary>
    public class StorageData : IStorageItem
    {
        public Guid orderId { get; set; }
        public int number { get; set; }
    }
}
    #endregion
