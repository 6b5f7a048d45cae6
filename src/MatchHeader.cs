/*
 * Drives the header for one side of a match. Set fills the name, trophies, flag and red or blue
 * sprites, ChangeTurn highlights whose turn it is, and Loose shows the losing panel. Set must run
 * before ChangeTurn, because the turn marker is chosen from the colour that Set stored.
 */
using Server;
using UnityEngine;

public class MatchHeader : MonoBehaviour
{
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _trophyLabel;

    [SerializeField] private GameObject _changeTurnGo;
    [SerializeField] private GameObject _grayScale;
    [SerializeField] private UISprite _colorSprite;
    [SerializeField] private UISprite _progressSprite;

    [SerializeField] private UISprite _bgSprite;
    [SerializeField] private GameObject _looseGo;
    [SerializeField] private GameObject _loosePanelGo;
    [SerializeField] private Animator _looseAnimator;
    [SerializeField] private UISprite _country;

    [SerializeField] private bool _isPlayer;

    public bool IsPlayer
    {
        get { return _isPlayer; }
    }

    public void Set(string userName, string country, int trophy, Color color, bool isPlayer)
    {
        // A missing country falls back to a default flag sprite, which depends on the market.
        if (country == null)
        {
            if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                country = "United-Nation";
            else country = "Iran";
        }
        _country.spriteName = country;
        _isPlayer = isPlayer;
        _nameLabel.text = userName;
        _trophyLabel.text = trophy.ToString();


        if (color == Color.red || color == GameConstants.RedColor)
        {
            _isRed = true;
            _colorSprite.spriteName = "Dayere-Ghermez";
            _progressSprite.spriteName = "Noor-Ghermez";
        }
        else
        {
            _isRed = false;
            _colorSprite.spriteName = "Dayere-Abi";
            _progressSprite.spriteName = "Noor-Abi";
        }
    }

    public void Loose()
    {
        NGUITools.SetActive(_looseGo, true);
        NGUITools.SetActive(_loosePanelGo, true);
        _looseAnimator.enabled = true;
        // Once this object is destroyed, Unity's null check in ChangeTurn treats it as null, so
        // later turn changes leave this header alone.
        Destroy(_changeTurnGo);
    }

    public void ChangeTurn(bool state)
    {
        if (_changeTurnGo != null)
        {
            // The gray overlay shows while it is not this side's turn and hides while it is.
            NGUITools.SetActive(_grayScale, !state);
            NGUITools.SetActive(_changeTurnGo, state);
            _bgSprite.spriteName = state ? "TofangS" : "Tofang";
            NGUITools.SetActive(_isRed ? _redTurn : _blueTurn, state);
        }
    }

    private bool _isRed;

    [SerializeField] private GameObject _blueTurn;
    [SerializeField] private GameObject _redTurn;
}
