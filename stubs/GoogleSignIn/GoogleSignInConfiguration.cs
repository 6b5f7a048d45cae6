// Stand-in for Google.GoogleSignInConfiguration (Google Sign-In Unity plugin): what a sign-in asks for.
namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId;

        public bool RequestIdToken;

        public bool UseGameSignIn;
    }
}
