/*
 * Signs the player in with Google and then with the game server. OnSignIn configures Google
 * Sign-In and starts the sign-in. OnAuthenticationFinished handles the result on the main thread.
 * On success it passes the ID token first to the server's Google sign-in and then to LoadUser
 * before going to the menu. Each failure or cancel path closes the loading dialog that OnSignIn
 * opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google;
using Server;
using UnityEngine;
using UnityEngine.Analytics;


public class GoogleManager : MonoBehaviour
{
    #region [Serializable Field]

    [SerializeField] private GoogleButton _googleButton;

    #endregion

    #region [Private Fields]

    private GoogleSignInConfiguration configuration = null;
    private string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";

    #endregion

    #region [Private Methods]

    void Awake()
    {
        // Built once in Awake; OnSignIn assigns it, so Awake must run before any sign-in.
        configuration = new GoogleSignInConfiguration
        {
            WebClientId = webClientId,
            RequestIdToken = true
        };
    }

    public void OnDisconnect()
    {
        GoogleSignIn.DefaultInstance.Disconnect();
    }

    public void OnSignIn()
    {
        DialogBox.Instance.ShowLoading();
        GoogleSignIn.Configuration = configuration;
        // These two values are written onto the shared configuration after it is assigned, so they
        // apply on every sign-in.
        GoogleSignIn.Configuration.UseGameSignIn = false;
        GoogleSignIn.Configuration.RequestIdToken = true;
        // ContinueWith runs the handler on a pool thread, so it is handed to the main thread.
        UnityThread.initUnityThread();
        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(task => UnityThread.executeInFixedUpdate(() => OnAuthenticationFinished(task)));
    }

    internal void OnAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        if (task.IsFaulted)
        {
            DialogBox.Instance.CloseLoading();
            // Only the first inner exception is read; the player sees nothing beyond the loading
            // dialog closing.
            using (IEnumerator<Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error = (GoogleSignIn.SignInException) enumerator.Current;
                }
            }
        }

        else if (task.IsCanceled)
        {
            DialogBox.Instance.CloseLoading();
        }
        else
        {
            // The same ID token serves both the server sign-in and the user load.
            Server.ServerManager.Instance.GoogleSignIn(task.Result.IdToken,
                () =>
                {
                    // The loading dialog closes before LoadUser starts, so the user load runs
                    // without it.
                    DialogBox.Instance.CloseLoading();
                    ServerManager.Instance.LoadUser(task.Result.IdToken, () =>
                    {
                        GlobalManager.Instance.GoToMenu();
                    },()=>
                    {
                        DialogBox.Instance.CloseLoading();
                    });
                   
                },()=>
                {
                    DialogBox.Instance.CloseLoading();
                });
        }
    }

    #endregion
}
