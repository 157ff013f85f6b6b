/*
 * A contract with one parameterless asynchronous call that returns a Vimeo videos response.
 */
using TorroRex.Common.Configuration;
using TorroRex.Entities.API.Models.VideoAPI;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services.Contracts
{
    public interface IVideoAPIService
    {
        Task<VimeoVideosResponse> GetVideos();
    }
}
