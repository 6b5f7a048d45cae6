// Stand-in for Google.GoogleSignIn (Google Sign-In Unity plugin): signs in this device's account at once. Its id
// token is "idtoken:" + the account's email, where the email is SystemInfo.deviceUniqueIdentifier + "@example.test";
// the stand-in game server reads tokens of that form.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Google
{
    public class GoogleSignIn
    {
        public class SignInException : Exception
        {
            public SignInException(string message) : base(message)
            {
            }
        }

        static GoogleSignIn s_Instance;

        GoogleSignIn()
        {
        }

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GoogleSignIn();
                }
                return s_Instance;
            }
        }

        // Completes at once; faulted with a SignInException when no configuration is set. The id token is
        // given only when the configuration requests it.
        public Task<GoogleSignInUser> SignIn()
        {
            if (Configuration == null)
            {
                return Task.FromException<GoogleSignInUser>(new SignInException("No GoogleSignIn.Configuration set."));
            }
            string email = SystemInfo.deviceUniqueIdentifier + "@example.test";
            var user = new GoogleSignInUser { IdToken = Configuration.RequestIdToken ? "idtoken:" + email : null };
            return Task.FromResult(user);
        }

        public void Disconnect()
        {
        }
    }
}
