/*
 * An empty service contract that declares no members.
 */
using TorroRex.Entities.Database.Models;
using System;

namespace TorroRex.Services.Services.Contracts
{
    public interface ICountryCodeService
    {
    }
}
