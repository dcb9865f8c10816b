/*
 * Lists accessorial options for a rate quote, numbered from zero in declaration order; with no
 * None member, a default value is InsideDelivery.
 */
namespace dalvadex.Objects.RateQuote {
	public enum Accessorial {
		InsideDelivery,
		ResidentialPickup,
		ResidentialDelivery,
		OriginLiftgate,
		DestinationLiftgate,
		DeliveryNotification,
		Freezable,
		Hazmat,
		InsidePickup,
		LimitedAccessPickup,
		DockPickup,
		DockDelivery,
		AirportPickup,
		AirportDelivery,
		LimitedAccessDelivery,
		CubicFeet,
		KeepFromFreezing,
		DoorToDoor,
		COD,
		SortAndSegregate,
		OverDimension,
	}
}
