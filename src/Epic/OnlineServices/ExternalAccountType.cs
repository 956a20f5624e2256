namespace Epic.OnlineServices
{
    /// <summary>
    /// An external service type that an account is associated with.
    /// </summary>
    public enum ExternalAccountType
    {
        /// <summary>
        /// Associated with an Epic account.
        /// </summary>
        Epic,
        /// <summary>
        /// Associated with a Steam account.
        /// </summary>
        Steam,
        /// <summary>
        /// Associated with a PSN account.
        /// </summary>
        Psn,
        /// <summary>
        /// Associated with an XBox account.
        /// </summary>
        Xbl,
        /// <summary>
        /// Associated with a Discord account.
        /// </summary>
        Discord,
        /// <summary>
        /// Associated with a GOG account.
        /// </summary>
        Gog,
        /// <summary>
        /// Associated with a Nintendo account.
        /// </summary>
        Nintendo,
        /// <summary>
        /// Associated with a Uplay account.
        /// </summary>
        Uplay,
        /// <summary>
        /// Associated with an Openid account.
        /// </summary>
        Openid,
        /// <summary>
        /// Associated with an Apple account.
        /// </summary>
        Apple,
        /// <summary>
        /// Associated with a Google account.
        /// </summary>
        Google,
        /// <summary>
        /// Associated with an Oculus account.
        /// </summary>
        Oculus,
        /// <summary>
        /// Associated with an Itchio account.
        /// </summary>
        Itchio,
    }
}
