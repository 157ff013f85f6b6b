// Stand-in for the Firebase.Database library (Firebase Realtime Database client), not served by any registry here.
// The project only declares a FirebaseClient field and imports Firebase.Database.Query; nothing is read or written.
namespace Firebase.Database
{
    public class FirebaseClient
    {
    }
}
