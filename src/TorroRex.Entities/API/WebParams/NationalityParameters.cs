/*
 * Nationality query adding English and Arabic name filters to the shared fields.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class NationalityParameters : WebParameters
    {
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
