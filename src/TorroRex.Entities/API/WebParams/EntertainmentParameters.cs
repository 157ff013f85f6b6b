/*
 * Entertainment query with an optional entertainment type and an optional active flag, both null
 * unless given.
 */
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.WebParams
{
    public class EntertainmentParameters : WebParameters
    {
        public EntertainmentType? EntertainmentType { get; set; }
        public bool? IsActive { get; set; }
    }
}
