// Stand-in for the MailChimp.Net library (not served by any registry here): the manager and its member logic.
namespace MailChimp.Net
{
    public class MailChimpManager
    {
        public MailChimpManager(string apiKey)
        {
            ApiKey = apiKey;
            Members = new MemberLogic();
        }

        public string ApiKey { get; }

        public MemberLogic Members { get; }
    }
}
