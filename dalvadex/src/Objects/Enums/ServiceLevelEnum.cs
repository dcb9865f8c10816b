/*
 * Names the service levels; None is zero, so an unset value reads None.
 */
namespace dalvadex.Objects.Enums {
	public enum ServiceLevelEnum {
		None,
		Normal,
		GSDS,
		GSAM,
		GSHW,
		Expedited,
		WeekendExpress
	}
}
