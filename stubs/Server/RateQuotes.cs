// Stand-in for the carrier's web service: rate quotes, RateQuote.svc (Domestic, Email, Freezable).
// A quote is computed from the request: each item's weight at its class rate (more between regions
// further apart), a minimum charge, the discount (the customer's, or the tariff's), the accessorial
// fees, the COD fee, and the service levels' surcharges; the last charge is the net total.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Carrier
{
    public class AccessorialFee
    {
        public string Title { get; set; }
        public decimal Fee { get; set; }
        public bool PerPiece { get; set; }
    }

    public record QuoteLevel(string Title, string Code, int ServiceDays, string QuoteNumber, decimal NetCharge);

    public class Level
    {
        public string Code { get; set; }
        public string Title { get; set; }
        public decimal Surcharge { get; set; }
        public decimal Percent { get; set; }
    }

    public class RateTariff
    {
        public Dictionary<string, decimal> ClassRates { get; set; }
        public decimal RegionFactor { get; set; }
        public decimal MinimumCharge { get; set; }
        public decimal Discount { get; set; }
        public decimal MaxWeight { get; set; }
        public decimal CodFeePercent { get; set; }
        public decimal CodFeeMinimum { get; set; }
        public Dictionary<string, AccessorialFee> Accessorials { get; set; }
        public Level[] ServiceLevels { get; set; }
        public bool FreezableEnabled { get; set; }
        public int ValidDays { get; set; }
    }

    public class QuotePoint
    {
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string ZipOrPostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    public class QuoteItem
    {
        public string Class { get; set; }
        public decimal Weight { get; set; }
    }

    public class QuoteRequest
    {
        public QuotePoint Origin { get; set; }
        public QuotePoint Destination { get; set; }
        public QuoteItem[] HandlingUnits { get; set; }
        public int[] Accessorials { get; set; }
        public decimal CODAmount { get; set; }
        public decimal CustomerDiscount { get; set; }
        public int OverDimensionPcs { get; set; }
    }

    public static class RateQuotes
    {
        static readonly ConcurrentDictionary<string, (QuoteRequest Request, QuoteLevel[] Levels)> quotes = new();
        static int quoteNumber = 40000;

        static object Charge(string title, decimal amount, string rate = "", string weight = "") =>
            new { Title = title, Rate = rate, Weight = weight, Amount = Math.Round(amount, 2) };

        static string Money(decimal amount) => amount.ToString("N2", CultureInfo.InvariantCulture);

        public static void Map(WebApplication app, CarrierState state)
        {
            var tariff = state.Data.RateQuote;

            app.MapGet("/Service/RateQuote.svc/Freezable/", () => ServiceHost.Answer(0, null, null, tariff.FreezableEnabled));

            app.MapPost("/Service/RateQuote.svc/Domestic/", (HttpRequest httpRequest) =>
            {
                var request = JsonSerializer.Deserialize<QuoteRequest>(httpRequest.Form["request"].ToString(), ServiceHost.Json);
                var origin = ServicePoints.Find(state, request.Origin.ZipOrPostalCode);
                var destination = ServicePoints.Find(state, request.Destination.ZipOrPostalCode);
                foreach (var (point, zip) in new[] { (request.Origin, origin), (request.Destination, destination) })
                {
                    var refusal = ServicePoints.Refusal(state, new Point { City = point.City, State = point.StateOrProvince, ZipCode = point.ZipOrPostalCode });
                    if (refusal != null)
                        return ServiceHost.Answer(1, refusal, "");
                }
                var totalWeight = request.HandlingUnits.Sum(u => u.Weight);
                if (totalWeight > tariff.MaxWeight)
                    return ServiceHost.Answer(1, $"Shipments over {tariff.MaxWeight:N0} lbs need a volume quote; call us.", "");

                var originCenter = ServicePoints.CenterOf(state, origin);
                var destinationCenter = ServicePoints.CenterOf(state, destination);
                int regions = Math.Abs(originCenter.Region - destinationCenter.Region);
                decimal distance = 1 + tariff.RegionFactor * regions;

                var charges = new List<object>();
                decimal gross = 0;
                foreach (var unit in request.HandlingUnits)
                {
                    decimal rate = Math.Round(tariff.ClassRates[unit.Class] * distance, 2);
                    decimal amount = Math.Round(unit.Weight / 100 * rate, 2);
                    gross += amount;
                    charges.Add(Charge("Class " + unit.Class, amount, "$" + Money(rate) + "/cwt", unit.Weight.ToString("N0", CultureInfo.InvariantCulture) + " lbs"));
                }
                if (gross < tariff.MinimumCharge)
                {
                    charges.Add(Charge("Minimum charge adjustment", tariff.MinimumCharge - gross));
                    gross = tariff.MinimumCharge;
                }
                charges.Add(Charge("Gross Charge", gross));
                decimal percent = request.CustomerDiscount > 0 ? request.CustomerDiscount : tariff.Discount;
                decimal discount = Math.Round(gross * percent / 100, 2);
                charges.Add(Charge($"Discount ({percent:0.##}%)", discount));
                decimal net = gross - discount;
                charges.Add(Charge("Discounted Freight Charge", net));

                foreach (var code in request.Accessorials ?? new int[0])
                {
                    if (!tariff.Accessorials.TryGetValue(code.ToString(), out var fee))
                        continue;
                    decimal amount = fee.PerPiece ? fee.Fee * Math.Max(1, request.OverDimensionPcs) : fee.Fee;
                    net += amount;
                    charges.Add(Charge(fee.Title, amount));
                }
                if (request.CODAmount > 0)
                {
                    decimal codFee = Math.Max(tariff.CodFeeMinimum, Math.Round(request.CODAmount * tariff.CodFeePercent / 100, 2));
                    net += codFee;
                    charges.Add(Charge("COD Fee", codFee, "", Money(request.CODAmount)));
                }
                charges.Add(Charge("Net Charge", net));

                int days = 1 + regions + (origin.Country != destination.Country ? 2 : 0);
                var levels = tariff.ServiceLevels.Select(l => new QuoteLevel(l.Title, l.Code, days,
                    "Q" + System.Threading.Interlocked.Increment(ref quoteNumber), Math.Round(net + l.Surcharge + net * l.Percent / 100, 2))).ToArray();

                var messages = new List<object> { new { Text = $"* Quote is valid through {DateTime.Today.AddDays(tariff.ValidDays):MM/dd/yyyy}." } };
                if (origin.Country != destination.Country)
                    messages.Add(new { Text = "* Crossing the border adds 2 days for customs." });
                if (percent == request.CustomerDiscount && percent > 0)
                    messages.Add(new { Text = $"* Your discount of {percent:0.##}% is applied." });

                var id = Guid.NewGuid().ToString("N").Substring(0, 10);
                quotes[id] = (request, levels);
                object Center(ServiceCenter c) => new { c.Code, c.Location, c.Phone, c.Address1, c.Address2, c.ZipCode };
                return ServiceHost.Answer(0, null, id, new
                {
                    GALVOVELRateQuote = new
                    {
                        request.Origin,
                        request.Destination,
                        OriginServiceCenter = Center(originCenter),
                        DestinationServiceCenter = Center(destinationCenter),
                        Charges = charges,
                        ServiceLevels = levels,
                        Messages = messages,
                    },
                    Request = JsonSerializer.Deserialize<JsonElement>(httpRequest.Form["request"].ToString()),
                });
            });

            app.MapPost("/Service/RateQuote.svc/Email/", (HttpRequest request) =>
            {
                var form = request.Form;
                string recipient = form["recipient"];
                if (!CarrierState.IsEmail(recipient))
                    return ServiceHost.Answer(1, "The email address is not valid.");
                if (!quotes.TryGetValue(form["activityID"].ToString(), out var quote))
                    return ServiceHost.Answer(1, "No such quote.");
                var level = quote.Levels.FirstOrDefault(l => l.Code == form["selectedLevel"]);
                if (level == null)
                    return ServiceHost.Answer(1, "No such service level.");
                state.Send(recipient, string.IsNullOrEmpty(form["subject"]) ? "Rate quote" : form["subject"].ToString(),
                    ($"{form["message"]}\nRate quote from {quote.Request.Origin.ZipOrPostalCode} to {quote.Request.Destination.ZipOrPostalCode}: " +
                     $"{level.Title} ({level.Code}), quote # {level.QuoteNumber}, net charge ${Money(level.NetCharge)}").Trim());
                return ServiceHost.Answer(0);
            });
        }
    }
}
