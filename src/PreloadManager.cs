using System.Collections;
using MainMenuApiRequests;
using Server;
using UnityEngine;

public class PreloadManager : MonoBehaviour
{
    [SerializeField] private UIProgressBar _loadingProgress;

    private void OnEnable()
    {
        // Caps the frame rate at 60 before anything else loads.
        Application.targetFrameRate = 60;
        // The language is set only on the very first launch, never overwriting a stored choice,
        // with a per-market default.
        if (!PlayerPrefs.HasKey("Language"))
        {
            if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                PlayerPrefs.SetString("Language", "Persian");
            else
                PlayerPrefs.SetString("Language", "English");
        }
    }

    public void LoadScene()
    {
        ServerManager.Instance.GetVersion((versionInfo) =>
        {
            // The sticker catalogue that StickerManager maps ids to names with.
            MainMenuUI.MainManager.STICKERS = versionInfo.allStickers;
            // A server-down message takes priority over the version check.
            if (versionInfo.serverDownMessage == null)
            {
                // The menu loads only when the server version is at most 45, the build number this
                // client compares against; anything higher asks for an update.
                if (45 >= versionInfo.version)
                {
                    StartCoroutine(LoadYourAsyncScene());
                }
                else
                {
                    DialogBox.Instance.ShowUpdate();
                }
            }
            else
            {
                DialogBox.Instance.ShowServerDown(versionInfo.serverDownMessage.message);
            }       
            
        });
    }

    IEnumerator LoadYourAsyncScene()
    {
        // The Application loads the Scene in the background as the current Scene runs.
        // This is particularly good for creating loading screens.

        var asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("menu");

        // Wait until the asynchronous scene fully loads
        asyncLoad.allowSceneActivation = false;
        // With activation held back, progress stops at 0.9 and isDone stays false until activation
        // is allowed, so the bar fills to 0.9 before the scene switch.
        while (!asyncLoad.isDone)
        {
            _loadingProgress.value = asyncLoad.progress;
            if (asyncLoad.progress >= 0.9f)
            {
                asyncLoad.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
