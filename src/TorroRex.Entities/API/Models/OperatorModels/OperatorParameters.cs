namespace TorroRex.Entities.API.Models.OperatorModels
{
    public class OperatorParameters
    {
    }
}
