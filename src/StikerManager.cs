/*
 * Runs the in-match sticker chat. OnEnable fills _grid with a button for each sticker the user
 * owns. Pressing one makes SendSticker pass a StickerData to onSendSticker and hide the sticker
 * button for 10 seconds. ShowSticker puts incoming stickers on the left or right slot. Names and
 * ids are mapped through the prefabs and the MainMenuUI.MainManager.STICKERS catalogue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MainMenuApiRequests;
using Server;
using UnityEngine;

/// <summary>
/// Holds one sent sticker: the sender, the sticker name and the localization key of its caption.
/// </summary>
public class StickerData
{
    public long userId;
    public string stickerName;
    public string descriptionKey;
}

public class StickerManager : MonoBehaviour
{
    [SerializeField] private StickerObject leftSticker;
    [SerializeField] private StickerObject rightSticker;

    [SerializeField] private GameObject stickerPanel;

    [SerializeField] private GameObject stickerBtn;

    [SerializeField]
    private NewStickerObject[] _newStickerPrefabs;

    [SerializeField] private GameObject _grid;
    private static StickerManager _instance;

    private StickerManager()
    {
        _instance = this;
    }

    /// <summary>
    /// Searches the prefabs in order and returns null when no Id equals the name.
    /// </summary>
    public NewStickerObject GetNewStickerObject(string stickerName)
    {
        foreach (var newStikerObject in _newStickerPrefabs)
        {
            if (newStikerObject.Id == stickerName)
                return newStikerObject;
        }

        return null;
    }

    /// <summary>
    /// Maps the id to a name through the catalogue, then finds the prefab by that name; it returns
    /// null if either step finds nothing.
    /// </summary>
    public NewStickerObject GetNewStickerObject(uint stickerId)
    {
        for (int i = 0; i < MainMenuUI.MainManager.STICKERS.Count; i++)
        {
            if (MainMenuUI.MainManager.STICKERS[i].ID == stickerId)
                return GetNewStickerObject(MainMenuUI.MainManager.STICKERS[i].name);
        }

        return null;
    }

    public string GetStickerNameById(uint stickerId)
    {
        foreach (var sticker in MainMenuUI.MainManager.STICKERS)
        {
            if (sticker.ID == stickerId)
                return sticker.name;
        }

        return "";
    }

    public static StickerManager Instance
    {
        get
        {
            // Falls back to a scene search; a destroyed instance compares equal to null, so it is
            // looked up again.
            if (_instance == null)
                _instance = FindObjectOfType<StickerManager>();

            return _instance;
        }
    }

    private void Start()
    {
        if (!MatchManager.ONLINE)
            gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Clears the buttons from the previous enable, so owned stickers are not listed twice.
        if (_grid.transform.childCount > 0)
        {
            for (var i = 0; i < _grid.transform.childCount; i++)
            {
                Destroy(_grid.transform.GetChild(i).gameObject);
            }
        }

        if (User.Instance.stickers == null) return;
        for (var i = 0; i < User.Instance.stickers.Count; i++)
        {
            var stickerName = User.Instance.stickers[i].name;

            var goSticker = NGUITools.AddChild(_grid, GetNewStickerObject(stickerName).gameObject);
            // Each copy is shrunk to three quarters and given a 220-unit box collider, which NGUI
            // needs for the UIButton to receive clicks.
            goSticker.transform.localScale = new Vector3(.75f, .75f, .75f);
            goSticker.AddComponent<UIButton>();
            goSticker.AddComponent<BoxCollider>();
            goSticker.GetComponent<BoxCollider>().size = new Vector3(220, 220, 220);
            // stickerName is declared inside the loop, so each lambda captures its own name.
            EventDelegate.Set(goSticker.GetComponent<UIButton>().onClick, () => SendSticker(stickerName));
        }

        StartCoroutine(Reposition());
    }

    private IEnumerator Reposition()
    {
        // By now the children destroyed above are gone, so UIGrid lays out only the new buttons.
        yield return new WaitForSeconds(.1f);
        _grid.GetComponent<UIGrid>().Reposition();
    }

    public void ShowGameObject(GameObject go)
    {
        NGUITools.SetActive(go, !go.activeSelf);
    }

    public void SendSticker(string stickerName)
    {
        var stickerData = new StickerData();
        stickerData.userId = User.Instance.ID;
        stickerData.stickerName = stickerName;
        // Picks one of ten description keys, localized by ShowSticker on each screen; Random.Range
        // with ints excludes the upper bound, so the suffix is 1 to 10.
        stickerData.descriptionKey = "sticker_" + stickerName + "_" + UnityEngine.Random.Range(1, 11);
        // The default handler does nothing, so a send with no subscriber only hides the panel and
        // the button.
        this.onSendSticker(stickerData);
        NGUITools.SetActive(stickerPanel, false);
        NGUITools.SetActive(stickerBtn, false);
        StartCoroutine(ActiveStikerBtn());
    }

    IEnumerator ActiveStikerBtn()
    {
        yield return new WaitForSeconds(10);
        NGUITools.SetActive(stickerBtn, true);
    }

    public void ShowSticker(StickerData stickerData)
    {
        // A sticker from this user goes to the left slot when PlayerSide is 0 and to the right
        // otherwise; the opponent's sticker goes to the opposite slot.
        if (stickerData.userId == User.Instance.ID)
        {
            if (MainMenuUI.SettingManager.PlayerSide == 0)
            {
                // Deactivating and then reactivating reruns the slot's enable handling, so a new
                // sticker replays even if one is already showing there.
                NGUITools.SetActive(leftSticker.gameObject, false);
                NGUITools.SetActive(leftSticker.gameObject, true);
                leftSticker.Set(Localization.Get(stickerData.descriptionKey), stickerData.stickerName);
            }
            else
            {
                NGUITools.SetActive(rightSticker.gameObject, false);
                NGUITools.SetActive(rightSticker.gameObject, true);
                rightSticker.Set(Localization.Get(stickerData.descriptionKey), stickerData.stickerName);
            }
        }
        else
        {
            if (MainMenuUI.SettingManager.PlayerSide == 0)
            {
                NGUITools.SetActive(rightSticker.gameObject, false);
                NGUITools.SetActive(rightSticker.gameObject, true);
                rightSticker.Set(Localization.Get(stickerData.descriptionKey), stickerData.stickerName);
            }
            else
            {
                NGUITools.SetActive(leftSticker.gameObject, false);
                NGUITools.SetActive(leftSticker.gameObject, true);
                leftSticker.Set(Localization.Get(stickerData.descriptionKey), stickerData.stickerName);
            }
        }
    }


    /// <summary>
    /// Typed as Action&lt;object&gt;, so subscribers receive the StickerData as an object.
    /// </summary>
    public Action<object> onSendSticker = (stickerName) => { };
}
