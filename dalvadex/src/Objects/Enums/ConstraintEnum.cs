/*
 * Constraint kinds, with None as zero and therefore the default value.
 */
namespace dalvadex.Objects.Enums
{
    public enum ConstraintEnum
    {
        None,
        LiftGate,
        StraightTruck,
        NoRollup,
        LimitedAccess,
        InsidePickup
    }
}
