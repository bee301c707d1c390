/*
 * Placement values; Custom is 0, so default(LunaArrangement) yields Custom.
 */
namespace UI.Interfaces
{
    public enum LunaArrangement
    {
        Left = 1, Right = 2, Custom = 0
    }
}
