namespace talnoTo.Types
{
    /// <summary>
    /// Stored as a number in the JSON, so renumbering changes the meaning of saved files.
    /// ConfigData defaults to AnyAccount.
    /// </summary>
    public enum LoginOption
    {
        /// <summary>
        /// 0 = Verwendet nur den Windows Account, der bei Windows angemeldet ist
        /// </summary>
        SignedInWindowsAccount = 0,
        /// <summary>
        /// 1 = Verwendet den angemeldeten Windows Account wenn möglich, ansonsten beliebige bekannte Windows Accounts
        /// </summary>
        AnyKnownWindowsAccount = 1,
        /// <summary>
        /// 2 = Verwendet beliebige Accounts, die auf dem Pc eingerichtet sind
        /// </summary>
        AnyAccount = 2,
    }
}
