namespace TorroRex.Entities.Enums
{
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
        CMSAdminApp
    }
}
