/*
 * Value-added entry fields plus the Id of the entry to update.
 */
namespace TorroRex.Entities.API.Models.ValueAddedInfo
{
    public class UpdateValueAddedRequest : CreateValueAdded
    {
        public int Id { get; set; }
    }
}
