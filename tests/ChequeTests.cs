using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Host;
using Xunit;
using HostOrder = Resto.Front.Api.Host.Order;

namespace Resto.Front.Api.AlmeRex.Tests
{
    public class ChequeTests : BehindTheLicence
    {
        public ChequeTests()
        {
            // Every test starts with an open session, so the first cheque gets document number 1.
            Register.DoOpenSession(Cashier, View);
        }

        CashRegisterCounter Counter() => JsonConvert.DeserializeObject<CashRegisterCounter>(DataFile("counter.json"));

        [Fact]
        public void SaleMergesLinesTakesCashAndCardAndKeepsTheTotals()
        {
            var orderId = Guid.NewGuid();

            // The two coffee lines share code 101 and are expected to merge into one line of
            // amount 2 (5.00). The cake is 6 − 1 = 5, so the sum is 10. Paying 10 cash plus 4 card
            // gives 14, so change is 4 and the cash kept is 10 − 4 = 6.
            var result = Register.DoCheque(Cheque(orderId, 10m, 4m,
                Line("101", "Кофе", 2.50m, 1), Line("101", "Кофе", 2.50m, 1), Line("202", "Торт", 6m, 1, 1m)), View);

            // Skip(3) steps past the first three printed lines to reach the sale lines.
            Assert.Equal(new[] { "  Кофе 2.000 x 2.50 = 5.00", "  Торт 1.000 x 6.00 = 5.00", "  SUM 10.00", "  cash 10.00, cashless 4.00, other 0.00, change 4.00" },
                Service.Printed.Skip(3).Take(4));
            Assert.Equal(6m, result.CashSum);
            Assert.Equal(10m, result.TotalIncomeSum);
            Assert.Equal(1, result.DocumentNumber);
            Assert.Equal(6m, Counter().cash);
            Assert.Equal(10m, Counter().income);
            // The order id is stored with document number 1 so that a later annulment can find it.
            Assert.Equal("[{\"orderId\":\"" + orderId + "\",\"number\":1}]", DataFile("data.json"));
        }

        [Fact]
        public void RefundPaysTheMoneyBackAndLowersTheTotals()
        {
            // The sale takes 5 + 2 × 2.50 = 10 in cash. Refunding the cake's 5 leaves cash 10 − 5
            // = 5 and income 10 − 5 = 5.
            Register.DoCheque(Cheque(Guid.NewGuid(), 10m, 0m, Line("202", "Торт", 6m, 1, 1m), Line("101", "Кофе", 2.50m, 2)), View);
            var refund = Cheque(Guid.NewGuid(), 5m, 0m, Line("202", "Торт", 6m, 1, 1m));
            refund.IsRefund = true;

            var result = Register.DoCheque(refund, View);

            // The SUM line is searched only from the refund header onward; the refund is document
            // 2.
            Assert.Contains("  SUM 5.00", PrintedSince(Service.Printed.FindIndex(line => line.StartsWith("MONEY_BACK No 2"))));
            Assert.Equal(5m, result.CashSum);
            Assert.Equal(5m, MilaZaApi.GetIncomeSum());
            Assert.Equal(5m, Counter().cash);
            Assert.Equal(5m, Counter().income);

            // A 50 cash refund exceeds the 5 left in the drawer. It is expected to throw while
            // leaving the register in the Started state.
            var tooMuch = Cheque(Guid.NewGuid(), 50m, 0m, Line("303", "Ужин", 50m, 1));
            tooMuch.IsRefund = true;
            Assert.Throws<PaymentActionFailedException>(() => Register.DoCheque(tooMuch, View));
            Assert.Equal(State.Started, Register.GetDeviceInfo().State);
        }

        [Fact]
        public void RefundOfAPrepaidOrderPaysEachPrepaymentBackByItsKindOrAllInCash()
        {
            // 8 coffees at 2.50 put 20 in cash, enough for both refunds below.
            Register.DoCheque(Cheque(Guid.NewGuid(), 20m, 0m, Line("101", "Кофе", 2.50m, 8)), View);
            var order = new HostOrder
            {
                Payments = new IPaymentItem[]
                {
                    new PaymentItem { IsPrepay = true, Sum = 6m, Type = new PaymentType { Kind = PaymentTypeKind.Card, Name = "Visa" } },
                    new PaymentItem { IsPrepay = true, Sum = 4m, Type = new PaymentType { Kind = PaymentTypeKind.Cash, Name = "Наличные" } }
                }
            };
            ChequeTask Refund(Guid orderId, decimal prepayment)
            {
                // The line amount is prepayment / 2.50, so 10 becomes 4 coffees. The cash payment
                // is zero and PrepaymentSum carries the amount instead.
                var task = Cheque(orderId, 0m, 0m, Line("101", "Кофе", 2.50m, prepayment / 2.50m));
                task.IsRefund = true;
                task.PrepaymentSum = prepayment;
                return task;
            }
            // The order is registered with the host so the refund can find its prepayments by
            // order.Id. The Orders collection is static, so it is cleared in finally.
            PluginContext.Operations.Orders.Add(order);
            try
            {
                Register.DoCheque(Refund(order.Id, 10m), View);

                // The 6 card prepayment goes back as cashless and the 4 cash one as cash, so the
                // drawer falls from 20 to 16.
                Assert.Equal("  cash 4.00, cashless 6.00, other 0.00, change 0.00", Service.Printed.Last());
                Assert.Equal(16m, MilaZaApi.GetCashSum().Single().cash);
                MilaZaApi.GetReceipt(null, 2);
                // GetReceipt for document 2 logs the response. The last log line is split once at
                // " - " and the rest is parsed as JSON. A count of 2 keeps any later " - " inside
                // the JSON.
                var receipt = JObject.Parse(PluginContext.Log.Lines.Last().Split(new[] { " - " }, 2, StringSplitOptions.None)[1]);
                Assert.Equal(new[] { "cashless 6.00 Visa", "cash 4.00 " },
                    receipt["data"]["content"]["payments"].Select(payment => payment["payment_type"] + " " + payment["value"] + " " + payment["name"]));

                // An order id unknown to the host has no prepayment kinds, so all 5 goes back in
                // cash: 16 − 5 = 11.
                Register.DoCheque(Refund(Guid.NewGuid(), 5m), View);

                Assert.Equal("  cash 5.00, cashless 0.00, other 0.00, change 0.00", Service.Printed.Last());
                Assert.Equal(11m, MilaZaApi.GetCashSum().Single().cash);
            }
            finally
            {
                PluginContext.Operations.Orders.Clear();
            }
        }

        [Fact]
        public void AnnulmentTakesTheStoredNumberOrAsksForOne()
        {
            // Two sales of 5 cash each become documents 1 and 2. Only the first is cancelled below
            // through its stored order id.
            var stored = Guid.NewGuid();
            Register.DoCheque(Cheque(stored, 5m, 0m, Line("101", "Кофе", 2.50m, 2)), View);
            Register.DoCheque(Cheque(Guid.NewGuid(), 5m, 0m, Line("101", "Кофе", 2.50m, 2)), View);
            ChequeTask Cancellation(Guid orderId)
            {
                var task = Cheque(orderId, 5m, 0m, Line("101", "Кофе", 2.50m, 2));
                task.IsCancellation = true;
                return task;
            }

            // The stored order's annulment takes number 1 from data.json. The unknown order's
            // annulment takes 2 from the reply queued on the view beforehand.
            Register.DoCheque(Cancellation(stored), View);
            View.Replies.Enqueue(2);
            Register.DoCheque(Cancellation(Guid.NewGuid()), View);

            Assert.Contains("  annuls No 1", Service.Printed);
            Assert.Contains("  annuls No 2", Service.Printed);
            // Both 5.00 sales are annulled, so cash, service income and the counter's income all
            // return to 0.
            Assert.Equal(0m, MilaZaApi.GetCashSum().Single().cash);
            Assert.Equal(0m, MilaZaApi.GetIncomeSum());
            Assert.Equal(0m, Counter().income);
            // With no reply queued, no number is entered and the cheque fails with this message.
            var error = Assert.Throws<PaymentActionFailedException>(() => Register.DoCheque(Cancellation(Guid.NewGuid()), View));
            Assert.Equal("Не введен номер чека", error.Message);
        }

        [Fact]
        public void ItemCodesFollowGtinMarkAndPrepaymentAndNegativeDiscountIsMarkup()
        {
            // A discount of −1.5 is expected to come out as a markup of 1.50, with discount 0.00.
            var sale = Line("101", "Сок", 3m, 1, -1.5m);
            var plain = MilaZaCashRegister.GetItem(sale, false);
            Assert.Equal("{\"code\":\"101\"}", JsonConvert.SerializeObject(plain.code));
            Assert.Equal("0.00", plain.discount);
            Assert.Equal("1.50", plain.markup);

            // With the second argument true, the same code is sent under the "prepayment" key.
            Assert.Equal("{\"prepayment\":\"101\"}", JsonConvert.SerializeObject(MilaZaCashRegister.GetItem(sale, true).code));

            sale.GtinCode = "04810000000012";
            // The leading zero of the 14-digit GTIN is dropped, leaving 13 digits.
            Assert.Equal("{\"gtin\":\"4810000000012\"}", JsonConvert.SerializeObject(MilaZaCashRegister.GetItem(sale, false).code));

            sale.CommodityMark = "01mark";
            // With a commodity mark, the code becomes a scan list holding the GTIN and an "si"
            // entry with the mark in encoded form.
            Assert.Equal("{\"scan\":[{\"gtin\":\"4810000000012\"},{\"si\":\"MDFtYXJr\"}]}", JsonConvert.SerializeObject(MilaZaCashRegister.GetItem(sale, false).code));
        }

        [Fact]
        public void MergedAmountsAreTheSameUnderADotAndACommaCulture()
        {
            // CurrentCulture belongs to the thread, so it is restored in finally to keep later
            // tests on this thread unaffected.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                foreach (var name in new[] { "en-US", "ru-RU" })
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
                    // The same item appears twice, so the merged line is 0.5 + 0.5 = 1.000 and 0.9
                    // + 0.9 = 1.80. The expected text uses dots under both en-US and ru-RU.
                    var tea = new OrderProductItem { Product = new Product { Name = "Чай", Number = "501" }, Price = 2m, Amount = 0.5m, ResultSum = 0.9m, TaxPercent = 0 };
                    var order = new HostOrder { Number = 1, Items = new IOrderItem[] { tea, tea } };
                    MilaZaApi.SaveOrder(order.ToOrderRequest(false));
                    var from = Service.Printed.Count;

                    MilaZaApi.BillCheque(order.Id);

                    // The index from + 1 skips the order header printed before the first item.
                    Assert.Equal("  Чай (501, tax0) 1.000 x 2.00 = 1.80", Service.Printed[from + 1]);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
