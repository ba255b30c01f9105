// Stand-in for the host's side of the plugin API (Resto.Front.Api): the plain host classes behind
// the interfaces that the host hands to the plugin, shared by the example and the tests.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public class User : IUser
    {
        public string Name { get; set; }
    }

    public class Product : IProduct
    {
        public string Name { get; set; }
        public string Number { get; set; }
    }

    public class Table : ITable
    {
        public int Number { get; set; }
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public IUser Waiter { get; set; }
        public IUser Cashier { get; set; }
        public IReadOnlyList<IOrderItem> Items { get; set; } = new List<IOrderItem>();
        public IReadOnlyList<ITable> Tables { get; set; } = new List<ITable>();
        public IReadOnlyList<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();
    }

    public class PaymentType : IPaymentType
    {
        public PaymentTypeKind Kind { get; set; }
        public string Name { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public bool IsPrepay { get; set; }
        public decimal Sum { get; set; }
        public IPaymentType Type { get; set; }
    }

    public class OrderModifierItem : IOrderModifierItem
    {
        public IProduct Product { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }

    public class OrderProductItem : OrderModifierItem, IOrderProductItem
    {
        public bool Deleted { get; set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
    }

    public class OrderCompoundItemComponent : OrderModifierItem, IOrderCompoundItemComponent
    {
        public IReadOnlyList<IOrderModifierItem> Modifiers { get; set; } = new List<IOrderModifierItem>();
    }

    public class OrderCompoundItem : IOrderCompoundItem
    {
        public bool Deleted { get; set; }
        public decimal Amount { get; set; }
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
        public IOrderCompoundItemComponent SecondaryComponent { get; set; }
        public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; set; } = new List<IOrderModifierItem>();
    }

    /// <summary>
    /// Answers the plugin's dialogs from a prepared list of replies, in order, and records what it
    /// showed as "title: text".
    /// </summary>
    public class ViewManager : IViewManager
    {
        public Queue<object> Replies { get; } = new Queue<object>();
        public List<string> Shown { get; } = new List<string>();

        /// <summary>
        /// With no reply queued, each dialog returns at once: null from the input dialog, -1 from
        /// the chooser and false from yes/no. The host instead waits for the user's answer.
        /// </summary>
        object Reply(string title, string text)
        {
            Shown.Add(title + ": " + text);
            return Replies.Count > 0 ? Replies.Dequeue() : null;
        }

        public void ShowOkPopup(string title, string text) => Reply(title, text);

        public InputDialogResult ShowInputDialog(string title, InputDialogTypes type)
        {
            var number = Reply(title, type.ToString()) as int?;
            return number == null ? null : new NumberInputDialogResult { Number = number.Value };
        }

        public int ShowChooserPopup(string title, List<string> items) => (int)(Reply(title, string.Join(" | ", items)) ?? -1);

        public bool ShowYesNoPopup(string title, string text) => (bool)(Reply(title, text) ?? false);
    }
}
