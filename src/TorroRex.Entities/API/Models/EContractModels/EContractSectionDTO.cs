/*
 * One named section of an e-contract, with its content as text.
 */
namespace TorroRex.Entities.API.Models.EContractModels
{
    public class EContractSectionDTO
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
