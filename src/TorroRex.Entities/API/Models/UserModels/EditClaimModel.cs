/*
 * Names a user by id together with a sequence of admin claim types.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.UserModels
{
    public class EditClaimModel
    {
        public int UserId { get; set; }
        public IEnumerable<AdminClaimType> Claims { get; set; }
    }
}
