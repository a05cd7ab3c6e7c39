/*
 * Settings popup that stores three on/off toggles, for tutorials, sound effects and music, in
 * PlayerPrefs and mirrors them in button sprites and audio mixer volumes. The static getters read
 * PlayerPrefs on every call and default to enabled, so other code sees a change immediately. Init
 * applies the stored values to both mixers and all three sprites. Each button handler inverts the
 * stored value, then updates the sprite, the mixer and the stored value. PlayerPrefs is flushed
 * when the popup closes. The popup also opens mail and privacy pages and swaps the button panel
 * for the credits text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;

public class Settings : PopupWindow
{
    [SerializeField]
    public AudioMixerGroup soundsMixer;
    [SerializeField]
    public AudioMixerGroup musicMixer;

    [SerializeField]
    public Image tutorialButtonImage;
    [SerializeField]
    public Image soundButtonImage;
    [SerializeField]
    public Image musicButtonImage;

    [SerializeField]
    public Sprite tutorialOnSprite;

    [SerializeField]
    public Sprite tutorialOffSprite;

    [SerializeField]
    public Sprite soundOnSprite;

    [SerializeField]
    public Sprite soundOffSprite;

    [SerializeField]
    public Sprite musicOnSprite;

    [SerializeField]
    public Sprite musicOffSprite;

    [SerializeField]
    public GameObject buttonsGroup;
    [SerializeField]
    public GameObject AGBButton;
    [SerializeField]
    public GameObject creditsButton;
    [SerializeField]
    public GameObject textParent;
    [SerializeField]
    public Text content;
    [SerializeField]
    public Text version;

    private const string tutorialOnPlayerPrefsID = "tutorialActive";
    private const string soundOnPlayerPrefsID = "sound";
    private const string musicOnPlayerPrefsID = "music";

    /// <summary>
    /// Convert.ToBoolean treats any non-zero int as true; a missing key reads as 1, so the toggle
    /// is on.
    /// </summary>
    public static bool TutorialsEnabled
    {
        get
        {
            return Convert.ToBoolean(PlayerPrefs.GetInt(tutorialOnPlayerPrefsID, 1));
        }
    }

    public static bool SoundsEnabled
    {
        get
        {
            return Convert.ToBoolean(PlayerPrefs.GetInt(soundOnPlayerPrefsID, 1));
        }
    }

    public static bool MusicEnabled
    {
        get
        {
            return Convert.ToBoolean(PlayerPrefs.GetInt(musicOnPlayerPrefsID, 1));
        }
    }

    public override void Init()
    {
        base.Init();
        version.text = "v" + Application.version;

        // initialize sound/music volumes and tutorial/sound/music sprites:
        soundsMixer.audioMixer.SetFloat("fxvolume", SoundsEnabled ? 0 : -80);
        // The exposed mixer parameters are in decibels: 0 leaves the group unattenuated, and -80
        // is the mixer's floor, which mutes it.
        musicMixer.audioMixer.SetFloat("musicvolume", MusicEnabled ? 0 : -80);
        tutorialButtonImage.sprite = TutorialsEnabled ? tutorialOnSprite : tutorialOffSprite;
        soundButtonImage.sprite = SoundsEnabled ? soundOnSprite : soundOffSprite;
        musicButtonImage.sprite = MusicEnabled ? musicOnSprite : musicOffSprite;
    }

	protected override void OnOpened()
    {
        base.OnOpened();
    }

	protected override void OnClosed()
    {
        base.OnClosed();
        // The toggle handlers only call SetInt; this Save writes their values to disk when the
        // popup closes.
        PlayerPrefs.Save();
    }

    public void OnTutorialButtonClicked()
    {
        // The new state is derived from PlayerPrefs rather than from the current sprite.
        bool enableTutorial = !TutorialsEnabled;
        tutorialButtonImage.sprite = enableTutorial ? tutorialOnSprite : tutorialOffSprite;
        PlayerPrefs.SetInt(tutorialOnPlayerPrefsID, Convert.ToInt32(enableTutorial));
        // Only disabling tutorials closes the current one; enabling them starts nothing here.
        if (!enableTutorial)
        {
            TutorialManager.CloseTutorial();
        }
    }

    public void OnSoundButtonClicked()
    {
        bool enableSound = !SoundsEnabled;
        soundButtonImage.sprite = enableSound ? soundOnSprite : soundOffSprite;
        PlayerPrefs.SetInt(soundOnPlayerPrefsID, Convert.ToInt32(enableSound));
        soundsMixer.audioMixer.SetFloat("fxvolume", (enableSound ? 0 : -80));
    }

    public void OnMusicButtonClicked()
    {
        bool enableMusic = !MusicEnabled;
        musicButtonImage.sprite = (enableMusic) ? musicOnSprite : musicOffSprite;
        PlayerPrefs.SetInt(musicOnPlayerPrefsID, Convert.ToInt32(enableMusic));
        musicMixer.audioMixer.SetFloat("musicvolume", (enableMusic ? 0 : -80));
    }

	public void OnEmailButtonClicked()
	{
		// Hands a mailto URI with a prefilled subject and body to the operating system.
		Application.OpenURL("mailto:apps@studio.example?subject=Game Feedback!&body=tell us what you think!");
    }

    public void OnAGBButtonClicked()
    {
        // IsInit is checked first, so activeLocale is read only once localization is ready; any
        // locale other than "de", or no locale yet, gets the English page.
        if (LocaManager.IsInit && LocaManager.activeLocale.Equals("de"))
        {
            Application.OpenURL("http://www.studio.example/de/unternehmen/datenschutz/");
        }
        else
        {
            Application.OpenURL("http://www.studio.example/en/company/privacy-policy/");
        }
    }

    public void OnCreditsButtonClicked()
    {
        // The credits view hides the three button groups and shows the text;
        // CloseCreditsButtonClicked reverses exactly these four calls.
        buttonsGroup.SetActive(false);
        AGBButton.SetActive(false);
        creditsButton.SetActive(false);
        textParent.SetActive(true);
    }

    public void CloseCreditsButtonClicked()
    {
        buttonsGroup.SetActive(true);
        AGBButton.SetActive(true);
        creditsButton.SetActive(true);
        textParent.SetActive(false);
    }
}
