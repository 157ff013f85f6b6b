namespace TorroRex.Services.Strategies.Base.Contracts
{
    public interface IOrderSmsStrategy
    {
    }
}
