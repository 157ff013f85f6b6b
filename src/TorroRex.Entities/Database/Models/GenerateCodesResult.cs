/*
 * Result of a promo-code generation run: export models, the code strings, the batch id and a
 * count. The count is set independently of the list.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.PromoCode;

namespace TorroRex.Entities.Database.Models
{
    public class GenerateCodesResult
    {
        public List<PromoCodeExportDTO> ExportModels { get; set; }
        public List<string> GeneratedCodes { get; set; }
        public int BatchId { get; set; }
        public int Count { get; set; }
    }
}
