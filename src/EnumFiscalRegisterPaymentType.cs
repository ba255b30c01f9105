using System.ComponentModel;

namespace Resto.Front.Api.AlmeRex
{
    /// <summary>
    /// Types of payment for receipt
    /// </summary>
    public enum EnumFiscalRegisterPaymentType
    {
        /// <summary>
        /// Cash
        /// </summary>
        [Description("Cash")]
        Cash = 1,

        /// <summary>
        /// Cashless
        /// </summary>
        [Description("Cashless")]
        Cashless = 2,

        /// <summary>
        /// Credit
        /// </summary>
        [Description("Credit")]
        Credit = 3,

        /// <summary>
        /// Prepayment
        /// </summary>
        [Description("Prepayment")]
        Prepayment = 4,

        /// <summary>
        /// Bonuses
        /// </summary>
        [Description("Bonuses")]
        Bonuses = 5
    }
}
