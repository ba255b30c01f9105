// Stand-in for the host's plugin API (Resto.Front.Api): the plugin context and the host's side
// behind it, written from the plugin's callers. It holds no licence and grants none.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static HostLog Log { get; } = new HostLog();
        public static HostOperations Operations { get; } = new HostOperations();
        public static HostNotifications Notifications { get; } = new HostNotifications();
        public static HostIntegration Integration { get; } = new HostIntegration();

        /// <summary>Set once the plugin has asked the host to unload it.</summary>
        public static bool IsShutDown { get; set; }

        public static void Shutdown()
        {
            IsShutDown = true;
            Log.Info("Host: the plugin asked to shut down");
        }
    }

    /// <summary>Writes each line with its level to the console and keeps it for the host side.</summary>
    public class HostLog
    {
        public List<string> Lines { get; } = new List<string>();

        void Write(string level, string text)
        {
            var line = level + " " + text;
            lock (Lines)
                Lines.Add(line);
            Console.WriteLine(line);
        }

        public void Info(string text) => Write("INFO ", text);
        public void Warn(string text) => Write("WARN ", text);
        public void Error(string text) => Write("ERROR", text);
        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));
        public void WarnFormat(string format, params object[] args) => Warn(string.Format(format, args));
    }

    public class HostOperations
    {
        /// <summary>Plugin menu buttons by caption.</summary>
        public Dictionary<string, Action<(IViewManager, IReceiptPrinter)>> Buttons { get; } = new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();

        /// <summary>The orders the host holds.</summary>
        public List<IOrder> Orders { get; } = new List<IOrder>();

        /// <summary>
        /// The host checks the plugin's licence module here. This stand-in holds no licence, so it
        /// always refuses.
        /// </summary>
        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory)
        {
            throw new LicenseRestrictionException(string.Format("Cash register '{0}' can't be registered: the plugin's licence module is not licensed on this host.", factory.CodeName));
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback)
        {
            Buttons[caption] = callback;
            return new Unsubscriber(() => Buttons.Remove(caption));
        }

        public IOrder TryGetOrderById(Guid orderId) => Orders.Find(order => order.Id == orderId);
    }

    public class HostNotifications
    {
        public Subscribers<Func<Guid, BillCheque>> BillChequePrinting { get; } = new Subscribers<Func<Guid, BillCheque>>();
        public Subscribers<Action<ICafeSession>> CafeSessionClosing { get; } = new Subscribers<Action<ICafeSession>>();
        public Observable<EntityChangedEventArgs<IOrder>> OrderChanged { get; } = new Observable<EntityChangedEventArgs<IOrder>>();
    }

    public class HostIntegration
    {
        /// <summary>The host's data folder for plugins; the host side sets it.</summary>
        public string DataStorageDirectoryPath { get; set; } = Environment.CurrentDirectory;

        public string GetDataStorageDirectoryPath() => DataStorageDirectoryPath;
    }

    /// <summary>The handlers subscribed to one notification, for the host side to call.</summary>
    public class Subscribers<THandler>
    {
        public List<THandler> Handlers { get; } = new List<THandler>();

        public IDisposable Subscribe(THandler handler)
        {
            Handlers.Add(handler);
            return new Unsubscriber(() => Handlers.Remove(handler));
        }
    }

    public class Observable<T> : Subscribers<IObserver<T>>, IObservable<T>
    {
    }

    class Unsubscriber : IDisposable
    {
        readonly Action action;
        public Unsubscriber(Action action) { this.action = action; }
        public void Dispose() => action();
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message) { }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message) { }
    }

    public class DeviceNotStartedException : Exception
    {
        public DeviceNotStartedException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }
    }
}
