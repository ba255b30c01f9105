/*
 * Checks the plugin's order and information paths. These are order events passed to AlmeRex and
 * later printed as bills through MilaZaApi, values the service reports, Z report copies, the
 * receipt search dialog driven by queued view replies, and emptying the storages. Dinner builds a
 * fixed order with a product carrying a modifier, a deleted product and a two-part compound item.
 * One bill therefore checks codes, taxes and skipped lines. SearchReceipt reaches the plugin's
 * non-public instance method by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;
using Resto.Front.Api.UI;
using Xunit;
using HostOrder = Resto.Front.Api.Host.Order;

namespace Resto.Front.Api.AlmeRex.Tests
{
    public class PluginTests : BehindTheLicence
    {
        static Product Product(string name, string number) => new Product { Name = name, Number = number };

        /// <summary>
        /// The printed total is 5 + 0.5 + 6 + 6 = 17.50; the deleted bread is left out. Pizza B
        /// prints its price of 7.00 but its result sum of 6.00.
        /// </summary>
        static HostOrder Dinner() => new HostOrder
        {
            Number = 7,
            Waiter = new User { Name = "Официант" },
            Tables = new[] { new Table { Number = 3 } },
            Items = new IOrderItem[]
            {
                new OrderProductItem
                {
                    Product = Product("Борщ", "301"), Price = 5m, Amount = 1, ResultSum = 5m, TaxPercent = 20,
                    AssignedModifiers = new[] { new OrderModifierItem { Product = Product("Сметана", "302"), Price = 0.5m, Amount = 1, ResultSum = 0.5m, TaxPercent = 10 } }
                },
                new OrderProductItem { Product = Product("Хлеб", "303"), Price = 1m, Amount = 1, ResultSum = 1m, Deleted = true },
                new OrderCompoundItem
                {
                    Amount = 1,
                    PrimaryComponent = new OrderCompoundItemComponent { Product = Product("Пицца А", "401"), Price = 6m, ResultSum = 6m, TaxPercent = 20 },
                    SecondaryComponent = new OrderCompoundItemComponent { Product = Product("Пицца Б", "402"), Price = 7m, ResultSum = 6m, TaxPercent = 20 }
                }
            }
        };

        static EntityChangedEventArgs<IOrder> Changed(EntityEventType type, IOrder order) => new EntityChangedEventArgs<IOrder>(type, order);

        [Fact]
        public void ACreatedOrderIsSavedWithItsCodesAndTaxesAndARemovedOneIsNot()
        {
            var plugin = new AlmeRex();
            var order = Dinner();
            var removed = Dinner();

            // The removed order is expected to print nothing, so Printed holds exactly the created
            // order's six lines.
            plugin.OnNext(Changed(EntityEventType.Created, order));
            plugin.OnNext(Changed(EntityEventType.Removed, removed));
            MilaZaApi.BillCheque(order.Id);
            MilaZaApi.BillCheque(removed.Id);

            Assert.Equal(new[]
            {
                "ORDER 7, table 3",
                "  Борщ (301, tax20) 1.000 x 5.00 = 5.00",
                "  Сметана (302, tax10) 1.000 x 0.50 = 0.50",
                "  Пицца А (401, tax20) 1.000 x 6.00 = 6.00",
                "  Пицца Б (402, tax20) 1.000 x 7.00 = 6.00",
                "TOTAL 17.50"
            }, Service.Printed);
        }

        [Fact]
        public void TheBillPrintsTheOrderAsLastSaved()
        {
            var order = Dinner();
            var plugin = new AlmeRex();
            plugin.OnNext(Changed(EntityEventType.Created, order));
            // Only the borscht with its sour cream remains: 5 + 0.5 = 5.50. That gives four lines:
            // header, two items and the total.
            order.Items = order.Items.Take(1).ToList();
            plugin.OnNext(Changed(EntityEventType.Updated, order));

            MilaZaApi.BillCheque(order.Id);

            Assert.Equal("TOTAL 5.50", Service.Printed.Last());
            Assert.Equal(4, Service.Printed.Count);
        }

        [Fact]
        public void InformationValuesComeFromTheService()
        {
            // Before any cheque, the oldest document is a pair of empty strings.
            Assert.Equal(("", ""), MilaZaApi.GetOldestDocument());
            Register.DoOpenSession(Cashier, View);
            Register.DoCheque(Cheque(Guid.NewGuid(), 5m, 0m, Line("101", "Кофе", 2.50m, 2)), View);

            // After one 5.00 sale in shift 1, the next cheque number is 2 and one document is
            // stored. Being the only one, it is both the oldest and the last, so the uids match.
            var sko = MilaZaApi.GetStateSKO();
            Assert.Equal(5m, MilaZaApi.GetCashSum().Sum(c => c.cash));
            Assert.Equal(5m, MilaZaApi.GetIncomeSum());
            Assert.Equal(1, sko.shift_state.shift_number);
            Assert.Equal(2, sko.shift_state.next_cheque_number);
            Assert.Contains("\"shift_open\": true", MilaZaApi.GetStatusSKO());
            Assert.Equal("1", MilaZaApi.GetStoredDocuments());
            Assert.Equal(sko.last_uid, MilaZaApi.GetOldestDocument().uid);
        }

        [Fact]
        public void AZReportCopyIsPrintedForAClosedShiftOnly()
        {
            Register.DoOpenSession(Cashier, View);
            // The Z report closes shift 1. A copy is asked for shift 1 and for shift 2, which was
            // never opened, and exactly one copy is expected.
            Register.DoZReport(null, Cashier, false, View);
            var from = Service.Printed.Count;

            MilaZaApi.PrintZCopy(1);
            MilaZaApi.PrintZCopy(2);

            Assert.Equal("Z REPORT COPY, shift 1", Service.Printed[from]);
            Assert.Equal(1, PrintedSince(from).Count(line => line.StartsWith("Z REPORT")));
        }

        void SearchReceipt(params object[] replies)
        {
            foreach (var reply in replies)
                View.Replies.Enqueue(reply);
            // The replies are queued in order before the call. The method takes one argument: a
            // value tuple of the view and a null receipt printer.
            typeof(AlmeRex).GetMethod("SearchReceipt", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new AlmeRex(), new object[] { ((IViewManager)View, (IReceiptPrinter)null) });
        }

        [Fact]
        public void AFoundReceiptIsShownInLinesOf65AndPrintedOnYes()
        {
            Register.DoOpenSession(Cashier, View);
            Register.DoCheque(Cheque(Guid.NewGuid(), 5m, 0m, Line("101", "Кофе", 2.50m, 2)), View);

            SearchReceipt(0, 1, true);

            // Labels are padded so each value ends at column 65: "Тип чека" padded to 58 plus
            // "Продажа" (7), "Итого:" to 61 plus "5.00", and "Кофе 101" to 46 plus a 19-character
            // amount line.
            var lines = View.Shown.Last().Split('\n');
            Assert.StartsWith("Информация о чеке: ", lines[0]);
            Assert.Contains("Тип чека".PadRight(58) + "Продажа", lines);
            Assert.Contains("Кофе 101".PadRight(46) + "2.000 * 2.50 = 5.00", lines);
            Assert.Contains("Итого:".PadRight(61) + "5.00", lines);
            Assert.Equal(16, lines.Count(line => line.Length == 65));
            Assert.Equal("Распечатать чек?", lines.Last());
            // The final true answers the print question, so SALE No 1 appears twice: the original
            // cheque and the reprint.
            Assert.Equal(2, Service.Printed.Count(line => line.StartsWith("SALE No 1")));
        }

        [Fact]
        public void AReceiptOfMoreThan20LinesIsShownInTwoPages()
        {
            Register.DoOpenSession(Cashier, View);
            Register.DoCheque(Cheque(Guid.NewGuid(), 10m, 2m, Line("101", "Кофе", 2.50m, 2), Line("202", "Торт", 6m, 1, 1m)), View);

            // The last two replies are expected to go to the two page questions: true moves to the
            // next page and false declines printing, so SALE No 1 appears once.
            SearchReceipt(1, 1, 1, true, false);

            // The first three shown texts come before the receipt pages.
            var pages = View.Shown.Skip(3).ToList();
            Assert.Equal(2, pages.Count);
            // Twenty lines, then the question.
            Assert.Equal(21, pages[0].Split('\n').Length);
            // The pages' lines are joined with "\r\n", so splitting on '\n' gives the 21 pieces
            // counted above.
            Assert.EndsWith("\r\nПоказать далее?", pages[0]);
            Assert.EndsWith("\r\nРаспечатать чек?", pages[1]);
            Assert.Equal(1, Service.Printed.Count(line => line.StartsWith("SALE No 1")));
        }

        [Fact]
        public void SessionClosingEmptiesTheStoragesThatKeepTheirDataOtherwise()
        {
            var orderId = Guid.NewGuid();
            // The second argument lands in the counter's income, read back below as 7.
            AlmeRex.ChangeCounter(5m, 7m);
            AlmeRex.OrderData.AddData(new StorageData { orderId = orderId, number = 4 });

            // Fresh storage instances read from the files, which shows the data reached disk.
            Assert.Equal(7m, new Storage<CashRegisterCounter>("counter.json").GetData().income);
            Assert.Equal(4, new ListStorage<StorageData>("data.json").GetData(orderId).number);

            AlmeRex.OrderData.RemoveAllData();
            AlmeRex.Counter.RemoveAllData();

            // After RemoveAllData, a fresh read gives a counter with cash 0 and no entry for the
            // order.
            Assert.Equal(0m, new Storage<CashRegisterCounter>("counter.json").GetData().cash);
            Assert.Null(new ListStorage<StorageData>("data.json").GetData(orderId));
        }
    }
}
