namespace TorroRex.Entities.Database.Models
{
    public static class ClientExtensions
    {
        // A guest is a signed-up client who has no subscription with the operator yet.
        public static bool IsGuestClient(this Client client)
        {
            return client != null && string.IsNullOrEmpty(client.HuaweiCustomerId);
        }
    }
}
