namespace TorroRex.Entities.Enums
{
    // A back-office session is stored as Admin and ended as CMSAdminApp: the same value.
    public enum SessionTokenType
    {
        None,
        Android,
        IOs,
        Admin,
        ApiKey,
        GuestMobile,
        GuestWeb,
        GameSession,
        GuestOTOGeneratedToken,
        IAMToken,
        /// <summary>
        /// Equal to Admin, value 3, so ToString on that value may return either name.
        /// </summary>
        CMSAdminApp = Admin
    }
}
