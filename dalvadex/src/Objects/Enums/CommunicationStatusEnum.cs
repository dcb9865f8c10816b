/*
 * Communication states; None is zero, the default for an unset value.
 */
namespace dalvadex.Objects.Enums
{
    public  enum CommunicationStatusEnum
    {
        None,
        PendingTractorReceive,
        PendingDriverAcknowledge,
        DriverAccepted,
        DriverDeclined,
        PendingTractorReceiveCancel
    }
}
