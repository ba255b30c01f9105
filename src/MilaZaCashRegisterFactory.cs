using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Devices;

namespace Resto.Front.Api.AlmeRex
{
    /// <summary>
    /// Factory for the "MilaZa" device type. Deriving from MarshalByRefObject lets the host call
    /// it across an application-domain boundary through a proxy instead of copying it.
    /// </summary>
    sealed class MilaZaCashRegisterFactory : MarshalByRefObject, ICashRegisterFactory
    {
        // Codename of cash register type (must be unique).
        private const string CashRegisterName = "MilaZa";
        /// <summary>
        /// Returning null gives the remoting lease an unlimited lifetime, so the proxy the host
        /// holds does not expire while the plugin is loaded.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
        /// <summary>
        /// Codename of devices created by factory
        /// </summary>
        public string CodeName => CashRegisterName;
 
        /// <summary>
        /// Default settings for device. Will be set in back-office, when device is selected in dropdown list
        /// </summary>
        public DeviceSettings DefaultDeviceSettings { get; }
        /// <summary>
        /// MilaZaCashRegisterFactory constructor: must be defined as public
        /// </summary>
        public MilaZaCashRegisterFactory()
        {
            // Built once per factory and exposed as one shared instance, so every read of
            // DefaultDeviceSettings returns the same object.
            DefaultDeviceSettings = InitDefaultDeviceSettings();
        }
        /// <summary>
        /// Set default device settings.
        /// </summary>
        /// <remarks>For CashRegisterSettings you must include the fields from MilaZaCashRegisterSettings as settings,
        /// FiscalRegisterPaymentTypes (types of payments in fiscal register) and FiscalRegisterTaxItems (used VAT rates list).</remarks>
        /// <returns>Filled cash register settings</returns>
        CashRegisterSettings InitDefaultDeviceSettings()
        {
            // Default receipt width in characters. It must stay between the min and max below, 10
            // to 100, or the default would be out of its own range.
            const int defaultFont0WidthValue = 42;
            const int defaultFont0WidthMaxValue = 100;
            const int defaultFont0WidthMinValue = 10;

            // The names are keys that back-office maps to distinct taxes, so renaming one breaks
            // any mapping already saved. All four rates are added on top of the price, not
            // included in it.
            var taxItems = new List<FiscalRegisterTaxItem>
            {
                new FiscalRegisterTaxItem("tax0", fractionPart: true, includedInPrice: false, rate: 0, name: "НДС 0%"),
                new FiscalRegisterTaxItem("tax10", fractionPart: true, includedInPrice: false, rate: 10, name: "НДС 10%"),
                new FiscalRegisterTaxItem("tax20", fractionPart: true, includedInPrice: false, rate: 20, name: "НДС 20%"),
                new FiscalRegisterTaxItem("tax25", fractionPart: true, includedInPrice: false, rate: 25, name: "НДС 25%")
            };

            //Special settings of the driver
            var settings = new CashRegisterSettings
            {
                                   // cash register code    
                Code               = CodeName,
                // flag indicating whether device is stared on iiko-server startup
                Autorun            = false,
                CustomerDisplaySettings = new InternalCustomerDisplaySettings
                                          {
                                              IsEnabled = false
                                          },
                FriendlyName       = CashRegisterName,
                Settings           = new List<DeviceSetting>(typeof (MilaZaCashRegisterSettings)
                                                                 .GetFields(
                                                                     BindingFlags.Public | BindingFlags.Static)
                                                                 .Select(info => info.GetValue(null))
                                                                 .Cast<DeviceSetting>()),
                Font0Width = new DeviceNumberSetting
                             {
                                 Name          = "Font0Width",
                                 Value         = defaultFont0WidthValue,
                                 Label         = "Символов в строке",
                                 MaxValue      = defaultFont0WidthMaxValue,
                                 MinValue      = defaultFont0WidthMinValue,
                                 SettingKind = DeviceNumberSettingKind.Integer
                             },

                OfdProtocolVersion = new DeviceCustomEnumSetting
                {
                    Name  = "OfdProtocolVersion",
                    Label = "Версия ФФД",
                    Values = new List<DeviceCustomEnumSettingValue>
                    {
                        new DeviceCustomEnumSettingValue
                        {
                            // The empty key is the default, meaning no protocol version. Exactly
                            // one value must have IsDefault set to true.
                            Name        = string.Empty, // key
                            IsDefault   = true, // there must be one default value
                            Label       = "Без ФФД"
                        },
                        new DeviceCustomEnumSettingValue
                        {
                            Name      = "1.0", // key
                            IsDefault = false,
                            Label     = "1.0"
                        }
                    }
                },

                // define payment types here
                FiscalRegisterPaymentTypes = new List<FiscalRegisterPaymentType>
                {
                    new FiscalRegisterPaymentType { Id = "cash", Name = "cash" },
                    new FiscalRegisterPaymentType { Id = "cashless", Name = "cashless" },
                    new FiscalRegisterPaymentType { Id = "other", Name = "other" }
                },
                // define cash register tax items here, they will appear in back-office to be associated with distinct taxes
                FiscalRegisterTaxItems = taxItems
            };

            // Settings is filled by reflection over every public static field of
            // MilaZaCashRegisterSettings. Each such field must be a DeviceSetting or the Cast
            // call throws, and any new one is picked up automatically.
            return settings;
        }
      

        /// <summary>
        /// The incoming settings are handed to the register as they are. They are not checked
        /// against DefaultDeviceSettings.
        /// </summary>
        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            if (settings == null)
            {
                // A null settings object is rejected here, before it reaches the
                // MilaZaCashRegister constructor.
                throw new ArgumentNullException(nameof(settings));
            }

            return new MilaZaCashRegister(deviceId, settings);
        }
    }
}
