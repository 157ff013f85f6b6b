namespace TorroRex.Services.Strategies.Email
{
    public interface IEmailSendingStrategy<T>
    {
    }
}
