/*
 * Exposes fixed one-character strings through static read-only properties, one per name; each
 * getter returns the same literal on every call, with no shared state and no call order needed.
 */
namespace talrerio.im
{
    /// <summary>
    /// Being static, the class cannot be instantiated, so callers read members directly, as in
    /// MaterialIcon.Check.
    /// </summary>
    public static class MaterialIcon
    {
        public static string Back
        {
            get
            {
                return "\ue5c4";
            }
        }

        public static string Check
        {
            get
            {
                return "\ue5ca";
            }
        }

        public static string Refresh
        {
            get
            {
                return "\ue5d5";
            }
        }

        public static string ToolTip
        {
            get
            {
                return "\ue8fd";
            }
        }
        public static string ArrowBelow
        {
            get
            {
                return "\ue5c5";
            }
        }
    }
}
