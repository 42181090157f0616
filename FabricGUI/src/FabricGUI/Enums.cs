/*
 * Enumerations for mouse actions, element sorting, alignment, text input kinds and image kinds.
 * Several members are aliases with the same value as an earlier member, so code that compares
 * values cannot tell an alias from the member it aliases.
 */
namespace FabricGUI
{
    public enum MouseAction
    {
        hover,
        leftClick,
        leftDrag,
        leftRelease,
        shiftLeftClick,
        rightbuttondown,
        rightbuttonholddown,
        leftbuttondown = leftClick,
        leftbuttonholddown = leftDrag,
        leftbuttonpress = leftRelease,
        shiftbuttondown = shiftLeftClick
    }

    public enum SortType
    {
        none,
        vertical,
        horizontal,
        /// <summary>
        /// free equals horizontal (2) and horizontalcenter equals vertical (1), so a switch may not
        /// have a case for both names of one value.
        /// </summary>
        free = horizontal,
        horizontalcenter = vertical
    }

    public enum VerticalAlignment
    {
        top,
        center,
        bottom,
        Center = center
    }

    public enum HorizontalAlignment
    {
        left,
        center,
        right,
        Left = left,
        Center = center
    }

    public enum TextInputType
    {
        textFull,
        digits,
        resolution,
        chars,
        all,
        nonUTFchars,
        AlphaNumeric = chars
    }

    public enum ImageType
    {
        concrete
    }
}
