namespace Ixbera.Base.Text
{
    /// <summary>
    /// Shared user-facing texts, kept in one place so that the commands that show them agree.
    /// </summary>
    public static class Strings
    {
        public const string LAYOUT_GROUP = "Groups the selected elements into a compound.";

        public const string LAYOUT_UNGROUP = "Dissolves the selected compounds into their elements.";

        public const string LAYOUT_MOVEINTOCOMPOUND = "Moves the selected elements into the selected compound.";
    }
}
