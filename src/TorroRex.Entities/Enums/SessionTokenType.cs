namespace TorroRex.Entities.Enums
{
    public enum SessionTokenType
    {
        GuestMobile,
        GuestWeb,
        Admin,
        ApiKey,
        GameSession,
        Android,
        IOs,
        GuestOTOGeneratedToken,
        IAMToken,
        CMSAdminApp,
        None
    }
}
