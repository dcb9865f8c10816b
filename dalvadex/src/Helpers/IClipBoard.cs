/*
 * Contract for reading the current clipboard contents as a string.
 */
namespace dalvadex.Helpers
{
    public interface IClipBoard
    {
        string GetTextFromClipBoard();
    }
}
