namespace talnoTo.Types
{
    /// <summary>
    /// Stored as a number in the JSON, so keep these values fixed.
    /// </summary>
    public enum DelayOption
    {
        /// <summary>
        /// 0 = Variante Uhrzeit
        /// </summary>
        ClockTime = 0,
        /// <summary>
        /// 1 = Variante Zeitspanne
        /// </summary>
        TimeSpan = 1,
    }
}
