using System;

namespace Resto.Front.Api.AlmeRex
{
    /// <summary>
    /// Item for storage
    /// </summary>
    public interface IStorageItem
    {
        /// <summary>
        /// Properties for pairing item with order
        /// </summary>
        Guid orderId { get; set; }
    }
}
