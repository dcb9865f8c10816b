/*
 * Named channels; None is value zero, so default(ChannelEnum) reads as None.
 */
namespace dalvadex.Objects.Enums
{
    public  enum ChannelEnum
    {
        None,
        Internal,
        WEB,
        EDI,
        Recurring,
        Rates,
        WebMobile
    }
}
