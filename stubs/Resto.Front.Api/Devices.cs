// Stand-in for the host's plugin API (Resto.Front.Api): the cash register device contract and its
// settings, results and tasks, written from the plugin's callers.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Devices
{
    public interface ICashRegisterFactory
    {
        string CodeName { get; }
        DeviceSettings DefaultDeviceSettings { get; }
        ICashRegister Create(Guid deviceId, CashRegisterSettings settings);
    }

    public interface ICashRegister : IDisposable
    {
        Guid DeviceId { get; }
        string DeviceName { get; }
        DeviceInfo GetDeviceInfo();
        void Start();
        void Stop();
        void Setup(DeviceSettings settings);
        void RemoveDevice();
        void DoOpenSession(IUser user, IViewManager viewManager);
        CashRegisterResult GetCashRegisterData();
        CashRegisterResult DoZReport(ICafeSession session, IUser user, bool printEklzReport, IViewManager viewManager);
        CashRegisterStatus GetCashRegisterStatus(IReadOnlyCollection<CashRegisterStatusField> statusFields);
        CashRegisterResult DoXReport(IUser user, IViewManager viewManager);
        CashRegisterResult DoPayIn(decimal sum, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayOut(decimal sum, IUser cashier, IViewManager viewManager);
        void DoCorrection(CorrectionTask task, IViewManager viewManager);
        void CustomerDisplayIdle(TimeSpan timeToIdle);
        void CustomerDisplayText(CustomerDisplayTextTask task);
        CashRegisterDriverParameters GetCashRegisterDriverParameters();
        void OpenDrawer(IUser user, IViewManager viewManager);
        bool IsDrawerOpened();
        QueryInfoResult GetQueryInfo();
        DirectIoResult DirectIo(CommandExecute execute);
        CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager);
        void PrintText(string text);
        CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager);
        CheckFfd12MarkingResult CheckFfd12Marking(CheckFfd12MarkingTask task);
    }
}

namespace Resto.Front.Api.Data.Device
{
    public enum State { Stopped, Started }

    public class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public DeviceSettings Settings { get; set; }
    }
}

namespace Resto.Front.Api.Data.Device.Settings
{
    public class DeviceSettings
    {
        public string Code { get; set; }
        public bool Autorun { get; set; }
        public string FriendlyName { get; set; }
        public List<DeviceSetting> Settings { get; set; }
    }

    public class CashRegisterSettings : DeviceSettings
    {
        public InternalCustomerDisplaySettings CustomerDisplaySettings { get; set; }
        public DeviceNumberSetting Font0Width { get; set; }
        public DeviceCustomEnumSetting OfdProtocolVersion { get; set; }
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
    }

    public class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public class DeviceStringSetting : DeviceSetting
    {
        public string Value { get; set; }
        public int MaxLength { get; set; }
    }

    public enum DeviceNumberSettingKind { Integer }

    public class DeviceNumberSetting : DeviceSetting
    {
        public decimal Value { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public DeviceNumberSettingKind SettingKind { get; set; }
    }

    public class DeviceCustomEnumSetting : DeviceSetting
    {
        public List<DeviceCustomEnumSettingValue> Values { get; set; }
    }

    public class DeviceCustomEnumSettingValue
    {
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public string Label { get; set; }
    }

    public class InternalCustomerDisplaySettings
    {
        public bool IsEnabled { get; set; }
    }

    public class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FiscalRegisterTaxItem
    {
        /// <summary>
        /// This stub keeps only taxId and rate; fractionPart, includedInPrice and name are dropped,
        /// though the host API's class carries them too.
        /// </summary>
        public FiscalRegisterTaxItem(string taxId, bool fractionPart, bool includedInPrice, decimal rate, string name)
        {
            TaxId = taxId;
            TaxPercent = rate;
        }

        public string TaxId { get; }
        public decimal TaxPercent { get; }
    }

    public class CashRegisterDriverParameters
    {
        public bool CanPrintText { get; set; }
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCancellationSupported { get; set; }
        public bool ZeroCashOnClose { get; set; }
        public bool IsBillTaskSupported { get; set; }
        public bool PrintDatailedChequeWithPrepay { get; set; }
        public bool PrintNonFiscalPrepayCheque { get; set; }
    }
}

namespace Resto.Front.Api.Data.Device.Results
{
    public class CashRegisterResult
    {
        public CashRegisterResult()
        {
        }

        public CashRegisterResult(decimal? cashSum, decimal? totalIncomeSum, int? session, string serialNumber, int? documentNumber, int? saleNumber = null, int? billNumber = null, string rtcDateTime = null)
        {
            CashSum = cashSum;
            TotalIncomeSum = totalIncomeSum;
            Session = session;
            SerialNumber = serialNumber;
            DocumentNumber = documentNumber;
            SaleNumber = saleNumber;
            BillNumber = billNumber;
            RtcDateTime = rtcDateTime;
        }

        public decimal? CashSum { get; }
        public decimal? TotalIncomeSum { get; }
        public int? Session { get; }
        public string SerialNumber { get; }
        public int? DocumentNumber { get; }
        public int? SaleNumber { get; }
        public int? BillNumber { get; }
        public string RtcDateTime { get; }
    }

    public class CashRegisterStatus
    {
        public int SessionStatus { get; set; }
    }

    public class CashRegisterStatusField
    {
    }

    public class SupportedCommand
    {
    }

    public class QueryInfoResult
    {
        public QueryInfoResult(List<SupportedCommand> supportedCommands, bool hasMultipleResults)
        {
        }
    }

    public class Document
    {
    }

    public class DirectIoResult
    {
        public DirectIoResult(Document document, string result)
        {
        }
    }

    public class CheckFfd12MarkingResult
    {
    }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    public class ChequeTask
    {
        public Guid OrderId { get; set; }
        public bool IsRefund { get; set; }
        public bool IsCancellation { get; set; }
        public string CashierName { get; set; }
        public decimal CashPayment { get; set; }
        public List<ChequePayment> CardPayments { get; set; } = new List<ChequePayment>();
        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
        public List<Guid> PrepaymentIds { get; set; } = new List<Guid>();
        public decimal? DiscountSum { get; set; }
        public decimal PrepaymentSum { get; set; }
        public string OfdEmail { get; set; }
        public string TextAfterCheque { get; set; }
        public bool IsOfdElectronicChequeOnly { get; set; }
    }

    public class ChequePayment
    {
        public decimal Sum { get; set; }
        public string PaymentRegisterId { get; set; }
        public string Name { get; set; }
    }

    public class ChequeSale
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public decimal? Price { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Sum { get; set; }
        public decimal? DiscountSum { get; set; }
        public string GtinCode { get; set; }
        public string CommodityMark { get; set; }
        public string TaxId { get; set; }
    }

    public class BillTask
    {
    }

    public class CorrectionTask
    {
    }

    public class CustomerDisplayTextTask
    {
    }

    public class CommandExecute
    {
    }

    public class CheckFfd12MarkingTask
    {
    }
}
