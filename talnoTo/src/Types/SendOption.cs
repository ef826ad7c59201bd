namespace talnoTo.Types
{
    /// <summary>
    /// Stored as a number in the JSON, so keep these values. ConfigData defaults to OpenDraft,
    /// since it is 0.
    /// </summary>
    public enum SendOption
    {
        /// <summary>
        /// 0 = Mail serverbasiert senden und nur an Entwürfe senden
        /// </summary>
        OpenDraft = 0,
        /// <summary>
        /// 1 = Oeffnet Mail lokal und versucht sofort mit Standard Mail Client zu senden
        /// </summary>
        Instant = 1,
        /// <summary>
        /// 2 = Oeffnet Mail lokal, aber sendet Mail verzögert (Variante x)
        /// </summary>
        InstandDelayed = 2,
    }
}
