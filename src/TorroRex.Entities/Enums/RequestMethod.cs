/*
 * HTTP methods, where Post is another name for POST, value 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum RequestMethod
    {
        GET,
        POST,
        Post = POST
    }
}
