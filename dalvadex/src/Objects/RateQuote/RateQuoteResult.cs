/*
 * RateQuoteResult pairs the service's Quote with the request that produced it. A Quote holds both
 * points, the service centers at each end, itemized charges, one entry per service level with its
 * days, quote number and net charge, and text messages. Its lists start empty rather than null.
 */
using System.Collections.Generic;

namespace dalvadex.Objects.RateQuote
{
	/// <summary>
	/// The quote with the request it answers; TotalWeight is set by the page.
	/// </summary>
	public class RateQuoteResult
	{
		public Quote GALVOVELRateQuote { get; set; }
		public RateQuoteRequest Request { get; set; }
		public float TotalWeight { get; set; }
	}

	public class Quote
	{
		public RQServicePoint Origin { get; set; }
		public RQServicePoint Destination { get; set; }
		public ServiceCenter OriginServiceCenter { get; set; }
		public ServiceCenter DestinationServiceCenter { get; set; }
		/// <summary>
		/// The last charge is the net total.
		/// </summary>
		public List<Charge> Charges { get; set; } = new List<Charge>();
		/// <summary>
		/// Each level carries its own QuoteNumber and NetCharge, separate from the Charges list
		/// above.
		/// </summary>
		public List<QuoteServiceLevel> ServiceLevels { get; set; } = new List<QuoteServiceLevel>();
		public List<QuoteMessage> Messages { get; set; } = new List<QuoteMessage>();
	}

	public class ServiceCenter
	{
		public string Code { get; set; }
		public string Location { get; set; }
		public string Phone { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string ZipCode { get; set; }
	}

	public class Charge
	{
		public string Title { get; set; }
		public string Rate { get; set; }
		public string Weight { get; set; }
		/// <summary>
		/// Only Amount is numeric; Rate and Weight are strings, so they can only be shown, not
		/// summed.
		/// </summary>
		public decimal Amount { get; set; }
	}

	public class QuoteServiceLevel
	{
		public string Title { get; set; }
		public string Code { get; set; }
		public int ServiceDays { get; set; }
		public string QuoteNumber { get; set; }
		public decimal NetCharge { get; set; }
	}

	public class QuoteMessage
	{
		public string Text { get; set; }
	}
}
