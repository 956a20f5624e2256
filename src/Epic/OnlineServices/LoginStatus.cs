namespace Epic.OnlineServices
{
    /// <summary>
    /// The status of a user's login state.
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>
        /// The user is currently not logged in.
        /// </summary>
        NotLoggedIn,
        /// <summary>
        /// The user does not have any online authentication, but does have a local profile.
        /// </summary>
        UsingLocalProfile,
        /// <summary>
        /// The user is currently logged in.
        /// </summary>
        LoggedIn,
    }
}
