/*
 * Holds one three-state flag: true, false, or null when unknown.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ClientPool
    {
        public bool? IsNewPool { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every instance must be given the flag, even if
        /// it is null.
        /// </summary>
        public ClientPool(bool? isNewPool)
        {
            IsNewPool = isNewPool;
        }
    }
}
