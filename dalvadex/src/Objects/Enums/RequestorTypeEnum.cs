/*
 * Names the role a requestor plays; None is zero, the default value.
 */
namespace dalvadex.Objects.Enums {
	public enum RequestorTypeEnum {
		None,
		Shipper,
		ThirdParty,
		Consignee
	}
}
