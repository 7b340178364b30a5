namespace Hardcodet.Commons.Globalization
{
    /// <summary>
    /// A utility enum to define a target locale.
    /// </summary>
    public enum TargetLocale
    {
        /// <summary>
        /// Fixed culture.
        /// </summary>
        Invariant,

        /// <summary>
        /// Current Thread culture.
        /// </summary>
        Thread,

        /// <summary>
        /// Current UI culture.
        /// </summary>
        UI
    }
}
