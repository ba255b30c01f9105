/*
 * Exercises the MilaZa cash register plugin end to end through members inherited from
 * BehindTheLicence: a started Register, direct MilaZaApi calls, a Requests log of service traffic
 * and the Service.Printed lines. To check only its own traffic, a test records
 * Requests.ToString().Length first and then compares just the text after that point. Tests that
 * need a register with no live session call Register.Stop first. The failing-start test builds
 * separate registers against a wrong PIN, a closed port and a local HttpListener.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Exceptions;
using Xunit;

namespace Resto.Front.Api.AlmeRex.Tests
{
    public class RegisterTests : BehindTheLicence
    {
        [Fact]
        public void DefaultSettingsHoldEverySettingTaxAndPaymentType()
        {
            var factory = new MilaZaCashRegisterFactory();
            var settings = (CashRegisterSettings)factory.DefaultDeviceSettings;

            Assert.Equal("MilaZa", settings.Code);
            // The settings list must match the public fields of MilaZaCashRegisterSettings in
            // declaration order, and the count pins that list at eleven, so adding a field changes
            // both assertions.
            Assert.Equal(
                typeof(MilaZaCashRegisterSettings).GetFields().Select(f => ((DeviceSetting)f.GetValue(null)).Name),
                settings.Settings.Select(s => s.Name));
            Assert.Equal(11, settings.Settings.Count);
            // Tax items are compared as "id:percent" strings, so the identifiers, the rates and
            // their order are all checked at once.
            Assert.Equal(new[] { "tax0:0", "tax10:10", "tax20:20", "tax25:25" }, settings.FiscalRegisterTaxItems.Select(t => t.TaxId + ":" + t.TaxPercent));
            Assert.Equal(new[] { "cash", "cashless", "other" }, settings.FiscalRegisterPaymentTypes.Select(p => p.Id));
            Assert.Throws<ArgumentNullException>(() => factory.Create(Guid.NewGuid(), null));
        }

        [Fact]
        public void StartAuthorizesSetupRestartsOnNewSettingsAndStopEndsTheSession()
        {
            Assert.Equal(State.Started, Register.GetDeviceInfo().State);
            Assert.Contains("\"authorized\": true", MilaZaApi.GetStatusSKO());

            // A changed setting must restart the register: the log has to show clear_session, the
            // status must carry the new trade point name, and the state must stay Started.
            Register.Setup(Settings(Url, Pin, "Кафе у моря"));
            Assert.Equal(State.Started, Register.GetDeviceInfo().State);
            Assert.Contains("-> ik.service.token.authority clear_session", Requests.ToString());
            Assert.Contains("\"trade_point_name\": \"Кафе у моря\"", MilaZaApi.GetStatusSKO());

            Register.Stop();
            Assert.Equal(State.Stopped, Register.GetDeviceInfo().State);
            // Only traffic after Stop is inspected; the first token request must fail with
            // AVQFR_SESSION_NOT_AUTHORIZED, which shows that Stop ended the session.
            var requests = Requests.ToString().Length;
            MilaZaApi.GetCashSum();
            Assert.StartsWith("-> ik.service.token get_cash_in_token\r\n<- error AVQFR_SESSION_NOT_AUTHORIZED".Replace("\r\n", Environment.NewLine),
                Requests.ToString().Substring(requests));
        }

        [Fact]
        public void AWrongPinOrNoServiceLeavesItStoppedWithTheReason()
        {
            Register.Stop();
            var wrongPin = Create(Settings(Url, "0000"));
            wrongPin.Start();
            Assert.Equal(State.Stopped, wrongPin.GetDeviceInfo().State);
            Assert.Equal("неверные данные для авторизации сессии (неверное значение PIN, PUK или REG)", wrongPin.GetDeviceInfo().Comment);

            // FreePort gives a port with nothing listening, so the connection fails; only a
            // non-empty comment is checked, not its text.
            var noService = Create(Settings("http://127.0.0.1:" + FreePort() + "/tsrv", Pin));
            noService.Start();
            Assert.Equal(State.Stopped, noService.GetDeviceInfo().State);
            Assert.False(string.IsNullOrEmpty(noService.GetDeviceInfo().Comment));

            // A service that answers the authorize request itself with "not authorized". It closes
            // after three answers, so that re-authorizing without end fails here and overflows no stack.
            var url = "http://127.0.0.1:" + FreePort() + "/tsrv";
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            var answered = 0;
            new Thread(() =>
            {
                try
                {
                    while (answered < 3)
                    {
                        var context = listener.GetContext();
                        answered++;
                        var reply = Encoding.UTF8.GetBytes("{\"type\":\"error\",\"data\":{\"name\":\"AVQFR_SESSION_NOT_AUTHORIZED\"}}");
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                    listener.Close();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            var notAuthorized = Create(Settings(url, Pin));
            notAuthorized.Start();
            Assert.Equal(State.Stopped, notAuthorized.GetDeviceInfo().State);
            // One answer means the register sent authorize once and gave up when authorize itself
            // was rejected; re-authorizing in a loop would push the count toward three.
            Assert.Equal(1, answered);
            // Closing here also ends a GetContext wait on the background thread, and the empty
            // catch swallows the resulting exception.
            listener.Close();
        }

        [Fact]
        public void SendAuthorizesOnceAndResendsWhenTheSessionIsNotAuthorized()
        {
            Register.Stop();
            var requests = Requests.ToString().Length;

            // After Stop the cash query still returns 0, because the register authorizes once and
            // resends; the four lines below fix that exact sequence with no second authorize.
            Assert.Equal(0m, MilaZaApi.GetCashSum().Single().cash);

            Assert.Equal(new[]
            {
                "-> ik.service.token get_cash_in_token",
                "<- error AVQFR_SESSION_NOT_AUTHORIZED",
                "-> ik.service.token.authority authorize",
                "-> ik.service.token get_cash_in_token"
            }, Requests.ToString().Substring(requests).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void OpenShiftClosesAShiftThatIsOpenAlready()
        {
            // Opening a shift while one is open closes it with a Z report first, so the shift
            // number goes from 1 to 2 and "Z REPORT, shift 1" is printed.
            Register.DoOpenSession(Cashier, View);
            Assert.Equal(1, MilaZaApi.GetStateSKO().shift_state.shift_number);

            Register.DoOpenSession(Cashier, View);
            Assert.Equal(2, MilaZaApi.GetStateSKO().shift_state.shift_number);
            Assert.Contains("Z REPORT, shift 1", Service.Printed);
        }

        [Fact]
        public void PayInAndPayOutMoveTheCashAndAPayOutAboveItFails()
        {
            Register.DoOpenSession(Cashier, View);

            // Worked case: paying in 20 and out 5 leaves 15; a pay-out of 100 exceeds 15, throws
            // with the service's message and leaves the cash at 15.
            var payIn = Register.DoPayIn(20m, Cashier, View);
            Assert.Equal(20m, payIn.CashSum);
            Assert.Equal(1, payIn.Session);
            Assert.Equal(15m, Register.DoPayOut(5m, Cashier, View).CashSum);

            var error = Assert.Throws<DeviceNotStartedException>(() => Register.DoPayOut(100m, Cashier, View));
            Assert.Equal("not enough money in cash box", error.Message);
            Assert.Equal(15m, MilaZaApi.GetCashSum().Single().cash);
        }

        [Fact]
        public void ReportsAndDataFollowTheShift()
        {
            // CashSum is null while no shift is open and again once the Z report closes it; in
            // between it follows the deposits, here 12.5, which the Z report prints with two
            // decimals.
            Assert.Null(Register.GetCashRegisterData().CashSum);

            Register.DoOpenSession(Cashier, View);
            Register.DoPayIn(12.5m, Cashier, View);
            var x = Register.DoXReport(Cashier, View);
            Assert.Equal(12.5m, x.CashSum);
            Assert.Equal(1, x.DocumentNumber);
            Assert.Contains("X REPORT, shift 1", Service.Printed);
            Assert.Equal(12.5m, Register.GetCashRegisterData().CashSum);

            var z = Register.DoZReport(null, Cashier, false, View);
            Assert.Equal(1, z.DocumentNumber);
            Assert.Contains("  deposits_sum: 12.50", Service.Printed);
            Assert.Null(Register.GetCashRegisterData().CashSum);
        }

        [Fact]
        public void DrawerAndTextReachThePrinter()
        {
            Register.OpenDrawer(Cashier, View);
            Register.PrintText("Спасибо за покупку!\nЖдём снова");

            // The drawer command is printed first as its own line, and the text is then split at
            // the newline into two printed lines.
            Assert.Equal(new[] { "<1B>p02030", "Спасибо за покупку!", "Ждём снова" }, Service.Printed);
        }

        [Fact]
        public void DriverParametersComeFromAppConfig()
        {
            // These values are fixed expectations, so any change to the driver parameters the
            // register reports breaks this test.
            var parameters = Register.GetCashRegisterDriverParameters();

            Assert.True(parameters.IsCancellationSupported);
            Assert.False(parameters.ZeroCashOnClose);
            Assert.Equal(42, parameters.Font0Width);
        }
    }
}
