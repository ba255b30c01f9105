/*
 * Describes the driver's device settings in two ways. Public static fields hold the default
 * DeviceSetting definitions, which MilaZaCashRegisterFactory collects by reflection into
 * CashRegisterSettings.Settings. An instance wraps one CashRegisterSettings and reads its entries
 * back by name. Each instance property passes GetSetting the same Name string that its static
 * default carries, so a setting renamed in one place but not the other is no longer found. Nothing
 * is cached: every property read searches the list again.
 */
using System.Linq;
using Resto.Front.Api.Data.Device.Settings;

namespace Resto.Front.Api.AlmeRex
{
    /// <summary>
    /// The factory turns every public static field of this class into a device setting and casts
    /// each one to DeviceSetting. A static field of any other type added here therefore makes that
    /// Cast throw InvalidCastException.
    /// </summary>
    public class MilaZaCashRegisterSettings
    {
        /// <summary>
        /// Not checked for null. A null value, or a null Settings list inside it, shows up as a
        /// NullReferenceException on the first property read rather than in the constructor.
        /// </summary>
        readonly CashRegisterSettings deviceSettings;

        public MilaZaCashRegisterSettings(CashRegisterSettings settings)
        {
            deviceSettings = settings;
        }

        T GetSetting<T>(string name) where T : DeviceSetting
        {
            // Returns the first entry whose Name equals the argument exactly, with case-sensitive
            // string equality, so the earlier of two duplicate names wins. When no entry matches,
            // FirstOrDefault gives null and the cast passes it through. An entry with that name
            // but a different DeviceSetting type makes the cast throw InvalidCastException.
            return (T)deviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);
        }

        /// <summary>Адрес сервера с драйвером принтера.</summary>
        public static readonly DeviceStringSetting DefaultIpAddressSetting = new DeviceStringSetting
        {
            Name = "IpAddressSetting",
            Label = "MilaZa IP",
            Value = "http://127.0.0.1:1828/tsrv",
            MaxLength = 200
        };

        /// <summary>
        /// Серийный номер СКО.
        /// </summary>
        public static readonly DeviceStringSetting DefaultTokenSetting = new DeviceStringSetting
        {
            Name = "TokenSetting",
            Label = "Серийный номер СКО",
            Value = "<DEVICE_SERIAL_NUMBER>",
            MaxLength = 200
        };

        /// <summary>
        /// Пин-код.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPinSetting = new DeviceStringSetting
        {
            Name = "PinSetting",
            Label = "Пин-код",
            Value = "<PIN>",
            MaxLength = 200
        };
        /// <summary>
        /// ID производителя драйвера принтера.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPrinterVendorSetting = new DeviceStringSetting
        {
            Name = "PrinterVendorSetting",
            Label = "vendorId принтера",
            Value = "",
            MaxLength = 200
        };
        /// <summary>
        /// ID модели драйвера принтера.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPrinterProductSetting = new DeviceStringSetting
        {
            Name = "PrinterProductSetting",
            Label = "productId принтера",
            Value = "",
            MaxLength = 200
        };
        /// <summary>
        /// Очередь печати для принтера.
        /// </summary>
        public static readonly DeviceStringSetting DefaultSpoolNameSetting = new DeviceStringSetting
        {
            Name = "SpoolNameSetting",
            Label = "Очередь печати для принтера",
            Value = "",
            MaxLength = 200
        };
        /// <summary>
        /// Наименование торговой точки.
        /// </summary>
        public static readonly DeviceStringSetting DefaultTradeNameSetting = new DeviceStringSetting
        {
            Name = "TradeNameSetting",
            Label = "Наименование торговой точки",
            Value = "",
            MaxLength = 200
        };
        /// <summary>
        /// Наименование предоплаты в чеке.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPrepaymentNameSetting = new DeviceStringSetting
        {
            Name = "PrepaymentNameSetting",
            Label = "Наименование предоплаты в чеке",
            Value = "Предоплата",
            MaxLength = 200
        };
        /// <summary>
        /// Количество строк в конце чека.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPrinterFeedSetting = new DeviceStringSetting
        {
            Name = "PrinterFeedSetting",
            Label = "Количество строк в конце чека",
            Value = "3",
            MaxLength = 200
        };
        /// <summary>
        /// Ширина чека в символах.
        /// </summary>
        public static readonly DeviceStringSetting DefaultLineWidthSetting = new DeviceStringSetting
        {
            Name = "LineWidthSetting",
            Label = "Ширина чека в символах",
            Value = "24",
            MaxLength = 200
        };
        /// <summary>
        /// Кодировка принтера.
        /// </summary>
        public static readonly DeviceStringSetting DefaultPrinterEncodingSetting = new DeviceStringSetting
        {
            Name = "PrinterEncodingSetting",
            Label = "printer.cp866",
            Value = "7",
            MaxLength = 200
        };
   
       
        /// <summary>
        /// Each getter returns the whole setting object, not its Value, and yields null when the
        /// configured list has no entry with that name. Callers must check for null before reading
        /// Value.
        /// </summary>
        public DeviceStringSetting IpAddressSetting
            => GetSetting<DeviceStringSetting>("IpAddressSetting");
        public DeviceStringSetting TokenSetting
            => GetSetting<DeviceStringSetting>("TokenSetting");
        public DeviceStringSetting PinSetting
            => GetSetting<DeviceStringSetting>("PinSetting");
        public DeviceStringSetting PrinterVendorSetting
            => GetSetting<DeviceStringSetting>("PrinterVendorSetting");
        public DeviceStringSetting PrinterProductSetting
            => GetSetting<DeviceStringSetting>("PrinterProductSetting");
        public DeviceStringSetting SpoolNameSetting
            => GetSetting<DeviceStringSetting>("SpoolNameSetting");
        public DeviceStringSetting TradeNameSetting
            => GetSetting<DeviceStringSetting>("TradeNameSetting");
        public DeviceStringSetting PrepaymentNameSetting
            => GetSetting<DeviceStringSetting>("PrepaymentNameSetting");
        /// <summary>
        /// Although these settings hold numbers, they are DeviceStringSetting. The defaults are "3"
        /// for feed lines and "24" for line width, so callers must parse Value themselves.
        /// </summary>
        public DeviceStringSetting PrinterFeedSetting
            => GetSetting<DeviceStringSetting>("PrinterFeedSetting");
        public DeviceStringSetting LineWidthSetting
            => GetSetting<DeviceStringSetting>("LineWidthSetting");
        public DeviceStringSetting PrinterEncodingSetting
            => GetSetting<DeviceStringSetting>("PrinterEncodingSetting");
   
    }
}
