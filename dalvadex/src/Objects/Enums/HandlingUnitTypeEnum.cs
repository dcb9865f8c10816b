/*
 * Handling unit kinds; None is zero, so unset values read as None.
 */
namespace dalvadex.Objects.Enums
{
    public enum HandlingUnitTypeEnum
    {
        None,
        Pieces,
        Skids,
        Box
    }
}
