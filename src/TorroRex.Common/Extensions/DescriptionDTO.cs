/*
 * One text held in two languages, English and Arabic.
 */
namespace TorroRex.Common.Extensions
{
    public class DescriptionDTO
    {
        public string English { get; set; }
        public string Arabic { get; set; }
    }
}
