/*
 * OTP code query with only the shared paging, sort and search fields.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class OtpCodeParameters : WebParameters
    {
    }
}
