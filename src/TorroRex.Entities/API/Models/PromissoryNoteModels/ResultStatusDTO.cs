/*
 * Wraps a single SalesAppResult as the Result property of a response object.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromissoryNoteModels
{
    public class ResultStatusDTO
    {
        public SalesAppResult Result { get; set; }

        public ResultStatusDTO(SalesAppResult result)
        {
            Result = result;
        }
    }
}
