/*
 * Declares one asynchronous operation that turns a login request model into a token string for the
 * caller to await.
 */
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.SematiModels.LoginService;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface ILoginService
    {
        Task<string> GenerateLoginToken(LoginServiceRequestModel request);
    }
}
