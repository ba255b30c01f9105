using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Host;
using Tsrv;

namespace Resto.Front.Api.AlmeRex.Tests
{
    /// <summary>
    /// What the plugin does after the host registers its factory, which the host stand-in never
    /// does: the factory, a started register pointed at the service stand-in on a free loopback
    /// port, and the storages in a data folder of their own.
    /// </summary>
    public abstract class BehindTheLicence : IDisposable
    {
        protected const string Serial = "TOKEN-1";
        protected const string Pin = "1234";
        protected readonly string Url;
        protected readonly StringWriter Requests = new StringWriter();
        protected readonly TokenService Service;
        protected readonly ViewManager View = new ViewManager();
        protected readonly User Cashier = new User { Name = "Кассир" };
        protected readonly ICashRegister Register;
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so each instance gets its own
        /// folder and stored files never carry over between tests.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "AlmeRex-" + Guid.NewGuid().ToString("N"));

        protected BehindTheLicence()
        {
            Url = "http://127.0.0.1:" + FreePort() + "/tsrv";
            Service = new TokenService(Url, Serial, Pin, Requests);
            Service.Start();
            Directory.CreateDirectory(folder);
            PluginContext.Integration.DataStorageDirectoryPath = folder;
            MilaZaConfiguration.LoadConfiguration();
            AlmeRex.OrderData = new ListStorage<StorageData>("data.json");
            AlmeRex.Counter = new Storage<CashRegisterCounter>("counter.json");
            // The register reaches the service through its URL and gives the same PIN and the
            // Serial token the service was built with.
            Register = Create(Settings(Url, Pin));
            Register.Start();
        }

        public void Dispose()
        {
            Service.Stop();
            // The delete is recursive, so counter.json and data.json written during the test go
            // with the folder.
            Directory.Delete(folder, true);
        }

        protected static int FreePort()
        {
            // Port 0 lets the OS assign any free port. LocalEndpoint is read after Start to learn
            // the number, and the listener is stopped so the service can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected string DataFile(string name) => File.ReadAllText(Path.Combine(folder, name));

        protected static ICashRegister Create(CashRegisterSettings settings) =>
            new MilaZaCashRegisterFactory().Create(Guid.NewGuid(), settings);

        /// <summary>The factory's default settings with new values for the named string settings.</summary>
        protected static CashRegisterSettings Settings(string url, string pin, string tradeName = "")
        {
            var values = new Dictionary<string, string>
            {
                { "IpAddressSetting", url }, { "TokenSetting", Serial }, { "PinSetting", pin }, { "TradeNameSetting", tradeName }
            };
            // Default settings are kept unless their name is one of the four keys, in which case
            // they become a string setting with the new value. A name missing from the defaults is
            // not added.
            var settings = (CashRegisterSettings)new MilaZaCashRegisterFactory().DefaultDeviceSettings;
            settings.Settings = settings.Settings
                .Select(s => values.ContainsKey(s.Name) ? new DeviceStringSetting { Name = s.Name, Value = values[s.Name] } : s)
                .ToList();
            return settings;
        }

        /// <summary>
        /// Sum is computed, not passed: Line("202", "Торт", 6m, 1, 1m) gives 6 × 1 − 1 = 5.
        /// </summary>
        protected static ChequeSale Line(string code, string name, decimal price, decimal amount, decimal discount = 0) =>
            new ChequeSale { Code = code, Name = name, Price = price, Amount = amount, DiscountSum = discount, Sum = price * amount - discount };

        protected static ChequeTask Cheque(Guid orderId, decimal cash, decimal card, params ChequeSale[] sales)
        {
            var task = new ChequeTask { OrderId = orderId, CashierName = "Кассир", CashPayment = cash, Sales = sales.ToList() };
            // A card payment is added only for a positive card sum; CashPayment is set even when
            // it is zero.
            if (card > 0)
                task.CardPayments.Add(new ChequePayment { Sum = card, PaymentRegisterId = "CASHLESS", Name = "Карта" });
            return task;
        }

        /// <summary>The printed lines from the given one on.</summary>
        protected List<string> PrintedSince(int from) => Service.Printed.Skip(from).ToList();
    }
}
