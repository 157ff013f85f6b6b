/*
 * Holds a contract identifier and its ordered list of section items.
 */
namespace TorroRex.Entities.API.Models.EContractModels
{
    public class EContractDTO
    {
        public int Id { get; set; }
        public System.Collections.Generic.List<EContractSectionDTO> Items { get; set; }
    }
}
