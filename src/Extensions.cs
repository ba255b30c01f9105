/*
 * Turns a front-office order into an OrderRequest for printing a receipt, and builds the optional
 * header comment blocks printed with it. ToOrderRequest walks the order's non-deleted items. It
 * adds one line per product, per compound half and per modifier, and formats each amount as a
 * dot-separated decimal string. Tax rates come from the tax table in the static
 * MilaZaCashRegister.cashRegisterSettings, and comment texts come from application settings. Small
 * helpers read an enum's Description attribute and parse a boolean string with a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api.AlmeRex
{
    /// <summary>
    /// Класс расширения
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Метод расширения для получения атрибута
        /// </summary>
        public static string GetDescription<T>(this T source)
        {
            // The lookup finds a field named by source.ToString(), so source must be a single enum
            // member or similar; for any other value GetField yields null and the member access
            // fails.
            System.ComponentModel.DescriptionAttribute[] arr =
                (System.ComponentModel.DescriptionAttribute[])source.GetType().GetField(source.ToString())
                    .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // Uses the first Description attribute found, otherwise the member's own name.
            return arr.Length > 0 ? arr[0].Description : source.ToString();
        }

        public static bool ToBoolOrDefault(this string value, bool defaultValue = false)
        {
            // Null or empty input returns defaultValue, and so does text that does not parse. For
            // example "True" gives true, while "1" or "yes" gives defaultValue.
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            bool result;
            if (!bool.TryParse(value.ToLower(), out result))
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Конвертация iiko-шного заказа в milaZa-шный, для формирования чека
        /// </summary>
        public static OrderRequest ToOrderRequest(this IOrder order, bool prepayment)
        {
            // Builds the request in one pass. Amounts use "0.00" and quantities "0.000", and
            // commas become dots so cultures with a decimal comma still produce "12.50" rather
            // than "12,50".
            OrderRequest orderRequest = new OrderRequest();

            orderRequest.order_id = order.Id.ToString();

            orderRequest.order = new Order();

            orderRequest.order.number = order.Number;

            // Prefers the waiter's name, then the cashier's, then the literal "Empty".
            orderRequest.order.header = new Header
            {
                cashier = order.Waiter?.Name ?? order.Cashier?.Name ?? "Empty",
                currency = Properties.Settings.Default.currency
            };

            // Cuts the cashier name to 16 characters, so a 20-character name keeps only its first
            // 16.
            orderRequest.order.header.cashier = orderRequest.order.header.cashier.Length > 16 ? orderRequest.order.header.cashier.Substring(0, 16) : orderRequest.order.header.cashier;

            orderRequest.order.items = new List<Item>();

            // Deleted items are skipped. Only product and compound items add lines; any other item
            // type contributes nothing.
            foreach (var item in order.Items.Where(a => a.Deleted == false))
            {
                // A product adds its own line, then one line for each assigned modifier, in that
                // order.
                if (item is IOrderProductItem) // Только продукт
                {
                    var productItem = item as IOrderProductItem;
                    orderRequest.order.items.Add(new Item
                    {
                        name = productItem.Product.Name,
                        code = GetCode(productItem.Product, prepayment),
                        price = productItem.Price.ToString("0.00").Replace(",", "."),
                        quantity = productItem.Amount.ToString("0.000").Replace(",", "."),
                        discount = (Math.Round(productItem.Price * productItem.Amount, 2, MidpointRounding.AwayFromZero)- productItem.ResultSum).ToString("0.00").Replace(",", "."),
                        tax_rate = GetTaxRate(productItem.TaxPercent)

                    });

                    foreach (var itemModifier in productItem.AssignedModifiers)
                    {
                        orderRequest.order.items.Add(new Item
                        {
                            name = itemModifier.Product.Name,
                            code = GetCode(itemModifier.Product, prepayment),
                            price = itemModifier.Price.ToString("0.00").Replace(",", "."),
                            quantity = itemModifier.Amount.ToString("0.000").Replace(",", "."),
                            discount = (Math.Round(itemModifier.Price * itemModifier.Amount, 2, MidpointRounding.AwayFromZero) - itemModifier.ResultSum).ToString("0.00").Replace(",", "."),
                            tax_rate = GetTaxRate(itemModifier.TaxPercent)

                        });
                    }
                }
                // Both checks run independently of the product branch above. A compound item adds
                // a line for each present half, each followed by its modifiers, and then a line
                // for each common modifier.
                if (item is IOrderCompoundItem) // Составной продукт
                {
                    var compoundItem = item as IOrderCompoundItem;

                    if (compoundItem.PrimaryComponent != null)
                    {
                        // Component lines take their quantity from the compound item's Amount and
                        // are built with prepayment false, so they always use the "code" key.
                        // Their modifiers still follow the prepayment flag.
                        orderRequest.order.items.Add(new Item
                        {
                            name = compoundItem.PrimaryComponent.Product.Name,
                            code = GetCode(compoundItem.PrimaryComponent.Product, false),
                            price = compoundItem.PrimaryComponent.Price.ToString("0.00").Replace(",", "."),
                            quantity = compoundItem.Amount.ToString("0.000").Replace(",", "."),
                            discount = (Math.Round(compoundItem.PrimaryComponent.Price * compoundItem.Amount, 2, MidpointRounding.AwayFromZero) - compoundItem.PrimaryComponent.ResultSum).ToString("0.00").Replace(",", "."),
                            tax_rate = GetTaxRate(compoundItem.PrimaryComponent.TaxPercent)

                        });

                        foreach (var itemModifier in compoundItem.PrimaryComponent.Modifiers)
                        {
                            orderRequest.order.items.Add(new Item
                            {
                                name = itemModifier.Product.Name,
                                code = GetCode(itemModifier.Product, prepayment),
                                price = itemModifier.Price.ToString("0.00").Replace(",", "."),
                                quantity = itemModifier.Amount.ToString("0.000").Replace(",", "."),
                                discount = (Math.Round(itemModifier.Price * itemModifier.Amount, 2, MidpointRounding.AwayFromZero) -itemModifier.ResultSum).ToString("0.00").Replace(",", "."), 
                                tax_rate = GetTaxRate(itemModifier.TaxPercent)
                            });
                        }
                    }

                    if (compoundItem.SecondaryComponent != null)
                    {
                        orderRequest.order.items.Add(new Item
                        {
                            name = compoundItem.SecondaryComponent.Product.Name,
                            code = GetCode(compoundItem.SecondaryComponent.Product, false),
                            price = compoundItem.SecondaryComponent.Price.ToString("0.00").Replace(",", "."),
                            quantity = compoundItem.Amount.ToString("0.000").Replace(",", "."),
                            discount = (Math.Round(compoundItem.SecondaryComponent.Price * compoundItem.Amount, 2, MidpointRounding.AwayFromZero) - compoundItem.SecondaryComponent.ResultSum).ToString("0.00").Replace(",", "."),
                            tax_rate = GetTaxRate(compoundItem.SecondaryComponent.TaxPercent)

                        });

                        foreach (var itemModifier in compoundItem.SecondaryComponent.Modifiers)
                        {
                            orderRequest.order.items.Add(new Item
                            {
                                name = itemModifier.Product.Name,
                                code = GetCode(itemModifier.Product, prepayment),
                                price = itemModifier.Price.ToString("0.00").Replace(",", "."),
                                quantity = itemModifier.Amount.ToString("0.000").Replace(",", "."),
                                discount = (Math.Round(itemModifier.Price * itemModifier.Amount, 2, MidpointRounding.AwayFromZero) -itemModifier.ResultSum).ToString("0.00").Replace(",", "."),
                                tax_rate = GetTaxRate(itemModifier.TaxPercent)
                            });
                        }
                    }

                    foreach (var itemModifier in compoundItem.CommonModifiers)
                    {
                        orderRequest.order.items.Add(new Item
                        {
                            name = itemModifier.Product.Name,
                            code = GetCode(itemModifier.Product, prepayment),
                            price = itemModifier.Price.ToString("0.00").Replace(",", "."),
                            quantity = itemModifier.Amount.ToString("0.000").Replace(",", "."),
                            discount = (Math.Round(itemModifier.Price * itemModifier.Amount, 2, MidpointRounding.AwayFromZero) - itemModifier.ResultSum).ToString("0.00").Replace(",", "."), 
                            tax_rate = GetTaxRate(itemModifier.TaxPercent)
                        });
                    }
                }

            }

            // The receipt-level discount and markup are fixed at "0.00", since discounts are
            // carried on each line.
            orderRequest.order.cheque_discount = 0.ToString("0.00").Replace(",", ".");
            orderRequest.order.cheque_markup = 0.ToString("0.00").Replace(",", ".");

            // Takes the number of the first table, or 0 when the order has no tables.
            orderRequest.order.table = order.Tables.FirstOrDefault()?.Number ?? 0;

            return orderRequest;
        }

        /// <summary>
        /// Получение ID ставки налога
        /// </summary>
        private static string GetTaxRate(decimal? taxPercent)
        {
            // A missing percent gives a null tax id. Otherwise the result is the first configured
            // tax item with an equal percent, or null if none matches. Reading the static settings
            // requires them to be loaded before conversion.
            if (!taxPercent.HasValue)
            {
                return null;
            }

            return
                MilaZaCashRegister.cashRegisterSettings.FiscalRegisterTaxItems.FirstOrDefault(
                    a => a.TaxPercent == taxPercent)?.TaxId;
        }

        private static Dictionary<string, object> GetCode(Resto.Front.Api.Data.Assortment.IProduct product, bool prepayment = false)
        {
            // Returns a single-entry map whose key is "prepayment" or "code" and whose value is
            // the product's Number.
            return new Dictionary<string, object> { { prepayment ? "prepayment" : "code", product.Number } };
        }

        internal static SaleComments GetComments(string after_cheque)
        {
            // The header may come back null when no comment text is configured and after_cheque is
            // empty.
            SaleComments comments = new SaleComments
            {
                header = GetHeaderComments(after_cheque),
            };
            return comments;
        }

        private static HeaderComments GetHeaderComments(string after_cheque)
        {
            // doc.after joins the configured text and after_cheque with CRLF, e.g. "Thanks" and
            // "Table 4" give "Thanks\r\nTable 4". When the setting is empty, after_cheque is used
            // alone.
            HeaderComments comments = new HeaderComments
            {
                top = new BlockComments
                {
                    before = Properties.Settings.Default.header_top_before,
                    after = Properties.Settings.Default.header_top_after,
                },
                doc = new BlockComments
                {
                    before = Properties.Settings.Default.header_doc_before,
                    after = string.IsNullOrEmpty(Properties.Settings.Default.header_doc_after) ? after_cheque : Properties.Settings.Default.header_doc_after + "\r\n" + after_cheque
                },
                info = new BlockComments
                {
                    before = Properties.Settings.Default.header_info_before,
                    after = Properties.Settings.Default.header_info_after
                }
            };
            // Empty strings are turned into null so the block checks below can treat a field as
            // absent with a single null test.
            if (string.IsNullOrEmpty(comments.top.before))
            {
                comments.top.before = null;
            }
            if (string.IsNullOrEmpty(comments.top.after))
            {
                comments.top.after = null;
            }
            if (string.IsNullOrEmpty(comments.doc.before))
            {
                comments.doc.before = null;
            }
            if (string.IsNullOrEmpty(comments.doc.after))
            {
                comments.doc.after = null;
            }
            if (string.IsNullOrEmpty(comments.info.before))
            {
                comments.info.before = null;
            }
            if (string.IsNullOrEmpty(comments.info.after))
            {
                comments.info.after = null;
            }

            // A block whose before and after are both null is dropped entirely.
            if (comments.top.before == null && comments.top.after == null)
            {
                comments.top = null;
            }
            if (comments.doc.before == null && comments.doc.after == null)
            {
                comments.doc = null;
            }
            if (comments.info.before == null && comments.info.after == null)
            {
                comments.info = null;
            }
            // If all three blocks were dropped, the whole header is null rather than an empty
            // object.
            if (comments.top == null && comments.doc == null && comments.info == null)
            {
                return null;
            }

            return comments;
        }
    }
}
