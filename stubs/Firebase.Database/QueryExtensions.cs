// Stand-in for the Firebase.Database library: the Firebase.Database.Query namespace the project imports.
// The project calls none of its query builders, so it holds none.
namespace Firebase.Database.Query
{
    public static class QueryExtensions
    {
    }
}
