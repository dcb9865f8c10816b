/*
 * Names the kinds of load attribute; None is zero, the default value.
 */
namespace dalvadex.Objects.Enums {
	public enum LoadAttributeTypeEnum {
		None,
		Food,
		Freezable,
		Hazardous,
		Poison
	}
}
