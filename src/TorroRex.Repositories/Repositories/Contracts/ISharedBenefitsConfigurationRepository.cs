/*
 * Exposes SharedBenefitsConfiguration storage through the shared IBaseRepository operations, with
 * no members of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISharedBenefitsConfigurationRepository : IBaseRepository<SharedBenefitsConfiguration>
    {
    }
}
