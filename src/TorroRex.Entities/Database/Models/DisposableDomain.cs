/*
 * Email domain entry, held as a bare Domain string.
 */
namespace TorroRex.Entities.Database.Models
{
    public class DisposableDomain
    {
        public int Id { get; set; }
        public string Domain { get; set; }
    }
}
