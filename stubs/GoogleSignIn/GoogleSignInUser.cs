// Stand-in for Google.GoogleSignInUser (Google Sign-In Unity plugin): the signed-in account.
namespace Google
{
    public class GoogleSignInUser
    {
        public string IdToken { get; internal set; }
    }
}
