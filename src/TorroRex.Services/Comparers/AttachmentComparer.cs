/*
 * Holds a shared comparer that projects each attachment model to an anonymous key of its Id, so
 * models are matched by Id alone.
 */
using TorroRex.Common.Comparers;
using TorroRex.Entities.API.Models.AttachmentModels;
using System.Collections.Generic;

namespace TorroRex.Services.Comparers
{
    public static class AttachmentComparer
    {
        /// <summary>
        /// Anonymous-type keys compare member by member, so any other fields of the model play no
        /// part in the match.
        /// </summary>
        public static readonly IEqualityComparer<AttachmentModel> Id = new CustomEqualityComparer<AttachmentModel>(a => new { a.Id });
    }
}
