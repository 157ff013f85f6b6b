/*
 * Shared paging, sorting and search fields inherited by the list query types. StripPaging puts
 * Page back to 1 and PerPage to 0.
 */
namespace TorroRex.Entities.API.WebParams.Base
{
    public class WebParameters
    {
        public int Page { get; set; } = 1;
        public int PerPage { get; set; }
        public string Sort { get; set; }
        public string SortDir { get; set; }
        public string Search { get; set; }

        public void StripPaging()
        {
            Page = 1;
            PerPage = 0;
        }
    }
}
