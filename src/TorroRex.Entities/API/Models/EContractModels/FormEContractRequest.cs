namespace TorroRex.Entities.API.Models.EContractModels
{
    public class FormEContractRequest
    {
    }
}
