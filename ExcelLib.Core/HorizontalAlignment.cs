/*
 * Undefined is the default value and marks alignment as unset, so format merging replaces it.
 */
namespace ExcelLib.Core
{
    public enum HorizontalAlignment
    {
        Undefined = default,
        Left,
        Center,
        Right
    }
}
