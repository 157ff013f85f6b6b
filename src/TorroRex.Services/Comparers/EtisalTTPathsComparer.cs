/*
 * Holds shared comparers for four request-path DTO types, each keyed on the DTO's own level plus
 * the level above it.
 */
using TorroRex.Common.Comparers;
using TorroRex.Entities.API.Models.EtisalModels;
using System.Collections.Generic;

namespace TorroRex.Services.Comparers
{
    public class EtisalTTPathsComparer
    {
        /// <summary>
        /// The key pairs LineType with RequestType, so one LineType under two RequestTypes gives
        /// two distinct entries.
        /// </summary>
        public static readonly IEqualityComparer<LineTypeDTO> LineTypeComparer = new CustomEqualityComparer<LineTypeDTO>(a => new { a.LineType, a.RequestType });
        /// <summary>
        /// Same pattern: MainRequest is keyed together with its LineType.
        /// </summary>
        public static readonly IEqualityComparer<MainRequestDTO> MainRequestComparer = new CustomEqualityComparer<MainRequestDTO>(a => new { a.MainRequest, a.LineType });
        /// <summary>
        /// SubRequest1 is keyed with its MainRequest.
        /// </summary>
        public static readonly IEqualityComparer<SubRequest1DTO> SubRequest1Comparer = new CustomEqualityComparer<SubRequest1DTO>(a => new { a.SubRequest1, a.MainRequest });
        /// <summary>
        /// SubRequest2 is keyed with its SubRequest1.
        /// </summary>
        public static readonly IEqualityComparer<SubRequest2DTO> SubRequest2Comparer = new CustomEqualityComparer<SubRequest2DTO>(a => new { a.SubRequest2, a.SubRequest1 });
    }
}
