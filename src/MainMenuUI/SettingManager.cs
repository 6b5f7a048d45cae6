/*
 * Loads the main menu's saved settings from PlayerPrefs into their widgets on Start and applies
 * them: color choice, sound and music volume, interface language, left or right player side, and
 * the country flag. Before reading a missing key, the code writes a default for it. SetPosition
 * saves a side change at once. Color and the two volumes reach PlayerPrefs only when Save is
 * called. The chosen side is held in the static PlayerSide so other code can read it without an
 * instance. Volume changes push the slider values onto the AudioSources present at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Server;

namespace MainMenuUI
{
    public class SettingManager : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton. The constructor sets it, and the Instance getter fills it by a scene
        /// search when it is still null.
        /// </summary>
        private static SettingManager _instance;
        [SerializeField] UISlider musicSlider;
        [SerializeField] UISlider soundSlider;
        [SerializeField] UIPopupList changeColorPopup;
        [SerializeField] ToggleButton changeLanguageToggle;
        [SerializeField] UIWidget alwaysRight;
        [SerializeField] UIWidget alwaysLeft;
        [SerializeField] UISprite _countrySprite;
        [SerializeField] GameObject _countryPanel;
        /// <summary>
        /// 0 means left and 1 means right. It mirrors the "position" PlayerPrefs key once
        /// GetPosition or SetPosition has run.
        /// </summary>
        public static int PlayerSide;
        /// <summary>
        /// Returns the cached instance and searches the scene with FindObjectOfType only when the
        /// field is null. It returns null if the scene has no SettingManager.
        /// </summary>
        public static SettingManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<SettingManager>();
                }
                return _instance;
            }
        }
        SettingManager()
        {
            _instance = this;
        }
        /// <summary>
        /// Opens the country panel only on the GOOGLE_PLAY market. On every other market the call
        /// does nothing.
        /// </summary>
        public void ShowCountry()
        {
            if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                NGUITools.SetActive(_countryPanel, true);
        }
        /// <summary>
        /// Closes the country panel and shows the user's country as the flag sprite. When no
        /// country is set, a fixed fallback sprite is chosen by market instead.
        /// </summary>
        public void RefreshCountry()
        {
            NGUITools.SetActive(_countryPanel, false);
            if (User.Instance.country != null)
            {
                _countrySprite.spriteName = User.Instance.country;
            }
            else
            {
                if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                    _countrySprite.spriteName = "United-Nation";
                else
                    _countrySprite.spriteName = "Iran";
            }
        }
        /// <summary>
        /// Any name other than "AlwaysLeft" selects the right side. Both branches set the static
        /// side, dim the other widget to half alpha, save the choice immediately and log an
        /// analytics event.
        /// </summary>
        public void SetPosition(string posName)
        {
            if (posName == "AlwaysLeft")
            {
                PlayerSide = 0;
                alwaysLeft.alpha = 1;
                alwaysRight.alpha = 0.5f;
                PlayerPrefs.SetInt("position", 0);
                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Player Side").SetEventAction("Left"));
            }
            else
            {
                PlayerSide = 1;
                alwaysRight.alpha = 1;
                alwaysLeft.alpha = 0.5f;
                PlayerPrefs.SetInt("position", 1);
                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Player Side").SetEventAction("Right"));
            }
        }
        /// <summary>
        /// Reads the stored side, writing 0 (left) first on a first run, and only redraws the two
        /// widgets. Unlike SetPosition it logs no event.
        /// </summary>
        void GetPosition()
        {
            if (!PlayerPrefs.HasKey("position"))
                PlayerPrefs.SetInt("position", 0);
            PlayerSide = PlayerPrefs.GetInt("position");

            // Any stored value other than 0 is drawn as the right side.
            if (PlayerSide == 0)
            {
                alwaysLeft.alpha = 1;
                alwaysRight.alpha = 0.5f;
            }
            else
            {
                alwaysRight.alpha = 1;
                alwaysLeft.alpha = 0.5f;
            }
        }
        /// <summary>
        /// Opens an external page and adds 1 to the "insta" achievement each time it is called.
        /// </summary>
        public void ShowInsta()
        {
            Application.OpenURL("https://www.instagram.com/examplestudiogame/");
            AchievementKeys.Instance.AddAchievement("insta", 1);
        }

        public void ShowTelegram()
        {
            Application.OpenURL("https://t.me/ExampleStudio");
        }

        /// <summary>
        /// Restores every setting in turn. Each Get method writes a default when its key is
        /// missing, so the reads that follow always find a value.
        /// </summary>
        void Start()
        {
            GetColor();
            GetSound();
            GetMusic();
            GetLanguage();
            GetPosition();
            RefreshCountry();
        }
        /// <summary>
        /// A missing key defaults to half volume, 0.5. The slider must be set before
        /// ChangeMusicValume runs, because that method reads the slider and not PlayerPrefs.
        /// </summary>
        void GetMusic()
        {
            if (!PlayerPrefs.HasKey("Music"))
            {
                PlayerPrefs.SetFloat("Music", 0.5f);
            }
            musicSlider.value = PlayerPrefs.GetFloat("Music");
            ChangeMusicValume();
        }
        /// <summary>
        /// A missing key defaults to full volume, 1. The slider value is then applied to every
        /// non-music source.
        /// </summary>
        void GetSound()
        {
            if (!PlayerPrefs.HasKey("Sound"))
            {
                PlayerPrefs.SetFloat("Sound", 1);
            }
            soundSlider.value = PlayerPrefs.GetFloat("Sound");
            ChangeSoundValume();
        }
        /// <summary>
        /// Sets each AudioSource tagged "Music" to the music slider value. Sources created
        /// afterwards keep their own volume until this runs again.
        /// </summary>
        public void ChangeMusicValume()
        {
            for (int i = 0; i < FindObjectsOfType<AudioSource>().Length; i++)
            {
                if (FindObjectsOfType<AudioSource>()[i].tag == "Music")
                {
                    FindObjectsOfType<AudioSource>()[i].volume = musicSlider.value;
                }
            }
        }
        /// <summary>
        /// The counterpart of ChangeMusicValume. Every AudioSource not tagged "Music" takes the
        /// sound slider value.
        /// </summary>
        public void ChangeSoundValume()
        {
            for (int i = 0; i < FindObjectsOfType<AudioSource>().Length; i++)
            {
                if (FindObjectsOfType<AudioSource>()[i].tag != "Music")
                {
                    FindObjectsOfType<AudioSource>()[i].volume = soundSlider.value;
                }
            }
        }
        /// <summary>
        /// Shows the current language and binds the toggle to cycle through
        /// Localization.knownLanguages. The chosen language is not written to PlayerPrefs by this
        /// class.
        /// </summary>
        void GetLanguage()
        {
            changeLanguageToggle.Value = Localization.language;
            changeLanguageToggle.Set(delegate
            {
                // Cycling wraps around. With three known languages and the current one at index 2,
                // the next is index 0. If the current language is not in the list, arreyIndex
                // gives -1, and -1 plus one is also 0.
                int lastIndex = Localization.knownLanguages.Length - 1;
                int currentIndex = arreyIndex(Localization.knownLanguages, Localization.language);
                int newIndex;
                if (currentIndex < lastIndex)
                {
                    newIndex = currentIndex + 1;
                }
                else
                {
                    newIndex = 0;
                }
                Localization.language = Localization.knownLanguages[newIndex];
                changeLanguageToggle.Value = Localization.language;
            });
        }
        /// <summary>
        /// On a first run, blue is stored as its Color.ToString text. The stored text is parsed
        /// back and compared with the four palette colors to set the popup, the label and button
        /// tints, and colorType. A value that matches none of them leaves all of these unchanged.
        /// </summary>
        void GetColor()
        {
            if (!PlayerPrefs.HasKey("Color"))
            {
                PlayerPrefs.SetString("Color", Color.blue.ToString());
                colorType = ColorType.BLUE;
            }
            Color newColor = ColorParse.Parse(PlayerPrefs.GetString("Color"));
            EventDelegate.Set(changeColorPopup.onChange, ChangeColor);

            if (newColor == Color.red)
            {
                changeColorPopup.value = "red";
                changeColorPopup.GetComponent<ToggleButton>().label.color = Color.red;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = Color.red;
                colorType = ColorType.RED;
            }
            else if (newColor == Color.blue)
            {
                changeColorPopup.value = "blue";
                changeColorPopup.GetComponent<ToggleButton>().label.color = Color.blue;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = Color.blue;
                colorType = ColorType.BLUE;
            }
            else if (newColor == colorTypeToColor(ColorType.GREEN))
            {
                changeColorPopup.value = "green";
                // Green is a darker shade, (0, 0.3, 0). colorTypeToColor returns the same value
                // for GREEN, so a saved green matches this branch on reload.
                Color colorGreen = new Color(0, 0.3f, 0);
                changeColorPopup.GetComponent<ToggleButton>().label.color = colorGreen;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = colorGreen;
                colorType = ColorType.GREEN;
            }
            else if (newColor == Color.black)
            {
                changeColorPopup.value = "black";
                changeColorPopup.GetComponent<ToggleButton>().label.color = Color.black;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = Color.black;
                colorType = ColorType.BLACK;
            }
        }
        /// <summary>
        /// Runs when the popup changes. It tints the toggle's label and button with the chosen
        /// entry, updates colorType and logs it. An unrecognized popup value still logs the
        /// previous colorType.
        /// </summary>
        void ChangeColor()
        {
            changeColorPopup.GetComponent<ToggleButton>().label.SetCurrentSelection();
            if (changeColorPopup.value == "red")
            {
                changeColorPopup.GetComponent<ToggleButton>().label.color = Color.red;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = Color.red;
                colorType = ColorType.RED;
            }
            else if (changeColorPopup.value == "blue")
            {
                changeColorPopup.GetComponent<ToggleButton>().label.color = Color.blue;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = Color.blue;
                colorType = ColorType.BLUE;
            }
            else if (changeColorPopup.value == "green")
            {
                Color colorGreen = new Color(0, 0.3f, 0);
                changeColorPopup.GetComponent<ToggleButton>().label.color = colorGreen;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = colorGreen;
                colorType = ColorType.GREEN;
            }
            else if (changeColorPopup.value == "black")
            {
                changeColorPopup.GetComponent<ToggleButton>().label.color = Color.black;
                changeColorPopup.GetComponent<ToggleButton>().buttonSprite.color = Color.black;
                colorType = ColorType.BLACK;
            }
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Color").SetEventAction("Change Color: " + colorType.ToString()));
        }
        /// <summary>
        /// Persists color, sound and music. colorType goes through colorTypeToColor, so the stored
        /// text is one that GetColor's comparisons can match.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetString("Color", colorTypeToColor(colorType).ToString());
            PlayerPrefs.SetFloat("Sound", soundSlider.value);
            PlayerPrefs.SetFloat("Music", musicSlider.value);

        }
        ColorType colorType;
        /// <summary>
        /// Maps BLUE, RED and GREEN to their tints. Every other value, BLACK included, falls to the
        /// default and yields black.
        /// </summary>
        Color colorTypeToColor(ColorType type)
        {
            switch (type)
            {
                case ColorType.BLUE:
                    return Color.blue;
                case ColorType.RED:
                    return Color.red;
                case ColorType.GREEN:
                    return new Color(0, 0.3f, 0);
                default:
                    return Color.black;
            }
        }
        /// <summary>
        /// Linear search that returns the first matching index, or -1 when the value is absent.
        /// </summary>
        int arreyIndex(string[] array, string value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == value)
                    return i;
            }
            return -1;
        }
    }
}
