/*
 * Describes one traced shipment: its status texts, reference numbers and dates as type-and-value
 * string pairs, the parties with their addresses, and the status history. Every collection starts
 * empty rather than null.
 */
using System.Collections.Generic;

namespace dalvadex.Objects.Shipments
{
	/// <summary>
	/// One traced shipment; a non-empty ErrorMessage marks a failed trace.
	/// </summary>
	public class Shipment
	{
		public string ShipmentNumber { get; set; }
		public string ShortStatus { get; set; }
		public string LongStatus { get; set; }
		public List<ReferenceNumber> ReferenceNumbers { get; set; } = new List<ReferenceNumber>();
		public List<ShipmentDate> ShipmentDates { get; set; } = new List<ShipmentDate>();
		public string Piece { get; set; }
		public string Weight { get; set; }
		public string ServiceLevel { get; set; }
		public Party[] Parties { get; set; } = new Party[0];
		public Status[] StatusHistory { get; set; } = new Status[0];
		public string ErrorMessage { get; set; }
	}

	public class ReferenceNumber
	{
		public string Type { get; set; }
		public string Number { get; set; }
	}

	public class ShipmentDate
	{
		public string Type { get; set; }
		public string Date { get; set; }
	}

	/// <summary>
	/// This is distinct from the Party in PickupRequest and holds only a type, a name and one
	/// address.
	/// </summary>
	public class Party
	{
		public string Type { get; set; }
		public string Name { get; set; }
		public Address PrimaryAddress { get; set; }
	}

	public class Address
	{
		public string Address1 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
	}

	public class Status
	{
		/// <summary>
		/// The date and time are separate strings, not parsed values.
		/// </summary>
		public string Date { get; set; }
		public string Time { get; set; }
		public string Description { get; set; }
	}
}
