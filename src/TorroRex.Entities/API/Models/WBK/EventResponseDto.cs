/*
 * Reduces an event reply to one availability flag; the empty constructor leaves it false.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class EventResponseDto
    {
        public bool IsAvailable { get; set; }

        public EventResponseDto()
        {
        }

        public EventResponseDto(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }
    }
}
