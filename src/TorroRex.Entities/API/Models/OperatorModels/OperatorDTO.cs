/*
 * Projects an Operator entity into a single-language view: Arabic gets NameAR and every other
 * language gets NameEN, while the id and Huawei id are copied unchanged.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OperatorModels
{
    public class OperatorDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string HuaweiId { get; set; }

        public OperatorDTO(Operator op, ServiceLanguage language)
        {
            Id = op.Id;
            Name = language == ServiceLanguage.Arabic ? op.NameAR : op.NameEN;
            HuaweiId = op.HuaweiId;
        }
    }
}
