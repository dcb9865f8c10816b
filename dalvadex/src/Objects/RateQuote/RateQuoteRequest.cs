/*
 * Holds what a rate quote asks for: the origin and destination points, the freight as
 * class-and-weight units, accessorials, the COD amount, the customer discount and the
 * over-dimension piece count. The lists start empty rather than null, so items can be added at
 * once.
 */
using System.Collections.Generic;

namespace dalvadex.Objects.RateQuote
{
	public class RateQuoteRequest
	{
		public RQServicePoint Origin { get; set; }
		public RQServicePoint Destination { get; set; }
		public List<HandlingUnit> HandlingUnits { get; set; } = new List<HandlingUnit>();
		public List<Accessorial> Accessorials { get; set; } = new List<Accessorial>();
		public decimal CODAmount { get; set; }
		public decimal CustomerDiscount { get; set; }
		public int OverDimensionPcs { get; set; }
		public string MyRLCID { get; set; }
	}

	/// <summary>
	/// One end of a quote. Its field names differ from those of ServicePoint below
	/// (StateOrProvince, ZipOrPostalCode).
	/// </summary>
	public class RQServicePoint
	{
		public string City { get; set; }
		public string StateOrProvince { get; set; }
		public string ZipOrPostalCode { get; set; }
		public string CountryCode { get; set; }
	}

	public class HandlingUnit
	{
		public string Class { get; set; }
		public float Weight { get; set; }
	}

	/// <summary>
	/// A city of a zip code, as the cities and service level calls use it.
	/// </summary>
	public class ServicePoint
	{
		public string City { get; set; }
		public string State { get; set; }
		public string ZipCode { get; set; }
		public string CountryCode { get; set; }
		public string Area { get; set; }
		public string Terminal { get; set; }
	}
}
