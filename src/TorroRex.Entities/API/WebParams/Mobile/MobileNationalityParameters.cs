/*
 * Mobile nationality filter by name, without the shared paging fields.
 */
namespace TorroRex.Entities.API.WebParams.Mobile
{
    public class MobileNationalityParameters
    {
        public string Name { get; set; }
    }
}
