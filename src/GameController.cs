/*
 * Sets up the main menu. On Android or Fire TV devices it hides touch-only buttons and moves the
 * remaining two. On start it loads the saved control mode, blood, haptic and vibration settings
 * from PlayerPrefs into the toggles and into public static fields that other scripts read. Toggle
 * handlers write each change to both the static field and PlayerPrefs. The outsideMenu flag, set
 * through tvOSMenuMode, decides in Update whether controller Command or Escape closes open panels
 * or, for Escape, quits the application.
 */
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// These static settings are shared with other scripts; Start loads them and the setters below
    /// change them.
    /// </summary>
    public static bool haptic = false;
    public static bool vibration = false;
    public static bool blood = true;
    public Toggle Blood;
    public Toggle Haptic;
    public Toggle Vibrate;
    public Toggle iCade;
    public GameObject GDPRMain;
    public GameObject rateButton;
    public GameObject supportButton;
    public GameObject pauseButton;
    public GameObject photoButton;
    public Text version;
    [SerializeField] private bool highFPS;
    public GameObject[] swipeControls;
    public GameObject[] buttonControls;
    public Toggle swipeToggle;
    public Toggle tapToggle;
    public GameObject tapInfo;
    public GameObject swipeInfo;
    public GameObject tapInfoTV;
    public GameObject swipeInfoTV;
    /// <summary>
    /// True means swipe controls and false means tap buttons, mirroring the "Control" PlayerPrefs
    /// key.
    /// </summary>
    public static bool controlMode;
    public Button infoClose;
    public Button langClose;
    public Button setClose;
    public Button repClose;
    public Button GDPRClose;
    public RectTransform restoreButton;
    public RectTransform languageButton;
    /// <summary>
    /// Holds the info panel that Start activated; ControlMode does not update it.
    /// </summary>
    public static GameObject currentControls;
    public CanvasGroup mainUI;

    /// <summary>
    /// False while a menu panel is open; tvOSMenuMode sets it and Update reads it to route Command
    /// and Escape.
    /// </summary>
    private bool outsideMenu = true;

    void OnEnable()
    {
        // The close buttons are hidden here, but Update can still invoke their onClick through
        // Command or Escape.
        if (AndroidTvChecker.IsAndroidOrFireTv())
        {
            GDPRMain.SetActive(false);
            rateButton.SetActive(false);
            supportButton.SetActive(false);
            pauseButton.SetActive(false);
            photoButton.SetActive(false);
            infoClose.gameObject.SetActive(false);
            langClose.gameObject.SetActive(false);
            setClose.gameObject.SetActive(false);
            repClose.gameObject.SetActive(false);
            // The two remaining buttons are mirrored 70 units either side of their anchors at the
            // same height, and the language button is resized to 130 by 40.
            restoreButton.anchoredPosition = new Vector2(70,34);
            languageButton.anchoredPosition = new Vector2(-70,34);
            languageButton.sizeDelta = new Vector2(130,40);
        }
    }

    void Awake()
    {
        // Unity logging stays on only in development builds.
        Debug.unityLogger.logEnabled = Debug.isDebugBuild;
        if (highFPS)
        {
            // Applies only when highFPS is set in the inspector; otherwise the platform's default
            // frame rate is kept.
            Application.targetFrameRate = 60;
        }

        if (version != null)
        {
            version.text = Application.version;
        }
    }

    void Start()
    {
        // A missing key reads as 0, so a first launch starts in tap mode; any stored value above 0
        // selects swipe.
        controlMode = PlayerPrefs.GetInt("Control") > 0;
        if (controlMode)
        {
            swipeToggle.isOn = true;
            swipeInfo.SetActive(true);
            currentControls = swipeInfo;

            // Exactly one of the two control sets ends up active, and ControlMode repeats the same
            // switching when the player changes mode.
            for (int i = 0; i < buttonControls.Length; i++)
            {
                buttonControls[i].SetActive(false);
            }
            for (int j = 0; j < swipeControls.Length; j++)
            {
                swipeControls[j].SetActive(true);
            }
        }
        else
        {
            tapToggle.isOn = true;
            tapInfo.SetActive(true);
            currentControls = tapInfo;

            for (int i = 0; i < buttonControls.Length; i++)
            {
                buttonControls[i].SetActive(true);
            }
            for (int j = 0; j < swipeControls.Length; j++)
            {
                swipeControls[j].SetActive(false);
            }
        }

        // The default of 1 keeps blood on until the player turns it off.
        blood = PlayerPrefs.GetInt("Blood", 1) > 0;
        Blood.isOn = blood;

        if (IsVibrationSupported())
        {
            Vibrate.interactable = true;
        }

        // Haptic feedback takes priority: when it is available only the Haptic setting is loaded,
        // and the vibration setting is read only if the Vibrate toggle is interactable, which the
        // check above may have enabled.
        if(AndroidManager.HapticFeedback()){
            Haptic.interactable = true;
            haptic = PlayerPrefs.GetInt("Haptic", 1) > 0;
            Haptic.isOn = haptic;
        }else if(Vibrate.interactable){
            vibration = PlayerPrefs.GetInt("Vibration", 1) > 0;
            Vibrate.isOn = vibration;
        }
    }

    private static bool IsHapticSupported()
    {
        return false;
    }

    private static bool IsVibrationSupported()
    {
        return false;
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL("http://www.studio.example/privacy/");
    }

    public void Support()
    {
        // The body is pre-encoded with %20 and %0D%0A; the operating-system and device-model strings
        // are escaped at runtime, while the version and platform are inserted as they are.
        Application.OpenURL("mailto:support@studio.example?subject=Hordes%20Of%20Enemies%20Feedback&body=%0D%0A%0D%0A----Please%20Do%20Not%20Delete%20The%20Information%20Below----%0D%0AGame%20Version:%20" + Application.version + "%0D%0APlatform:%20" + Application.platform + "%0D%0AOperating%20System:%20" + WWW.EscapeURL(SystemInfo.operatingSystem) + "%0D%0ADevice%20Model:%20" + WWW.EscapeURL(SystemInfo.deviceModel));
    }

    public void Review()
    {
        Application.OpenURL("market://details?id=com.studio.hordes");
    }

    public void ControlMode(bool swipe)
    {
        // Saved at once so the next Start restores this mode; the toggles and currentControls are
        // left unchanged.
        PlayerPrefs.SetInt("Control", swipe ? 1 : 0);
        controlMode = swipe;
        if (controlMode)
        {
            swipeInfo.SetActive(true);
            tapInfo.SetActive(false);

            for (int i = 0; i < buttonControls.Length; i++)
            {
                buttonControls[i].SetActive(false);
            }
            for (int j = 0; j < swipeControls.Length; j++)
            {
                swipeControls[j].SetActive(true);
            }
        }
        else
        {
            tapInfo.SetActive(true);
            swipeInfo.SetActive(false);

            for (int i = 0; i < buttonControls.Length; i++)
            {
                buttonControls[i].SetActive(true);
            }
            for (int j = 0; j < swipeControls.Length; j++)
            {
                swipeControls[j].SetActive(false);
            }
        }
    }

    public void SetiCade(bool value)
    {
    }

    /// <summary>
    /// Each setter updates the static field other code reads and stores 1 or 0, matching the
    /// greater-than-zero reads in Start.
    /// </summary>
    public void SetBlood(bool value)
    {
        blood = value;
        PlayerPrefs.SetInt("Blood", value ? 1 : 0);
    }

    public void SetHaptic(bool value)
    {
        haptic = value;
        PlayerPrefs.SetInt("Haptic", value ? 1 : 0);
    }

    public void SetVibrate(bool value)
    {
        vibration = value;
        PlayerPrefs.SetInt("Vibration", value ? 1 : 0);
    }

    public void tvOSMenuMode(bool inMenu)
    {
        // Clears the EventSystem selection before switching, so no button stays selected across
        // the change.
        EventSystem.current.SetSelectedGameObject(null);
        outsideMenu = !inMenu;
    }

    void Update()
    {
        // While a menu is open, the controller's Command button clicks each of the five close
        // buttons that is interactable.
        if (!outsideMenu && InputManager.ActiveDevice.CommandWasPressed)
        {
            if (infoClose.IsInteractable()) infoClose.onClick.Invoke();
            if (langClose.IsInteractable()) langClose.onClick.Invoke();
            if (setClose.IsInteractable()) setClose.onClick.Invoke();
            if (repClose.IsInteractable()) repClose.onClick.Invoke();
            if (GDPRClose.IsInteractable()) GDPRClose.onClick.Invoke();
        }

        // Escape, which Unity also raises for the Android back button, acts only while the main UI
        // blocks raycasts; inside a menu it closes panels as Command does, and outside it quits.
        if (Input.GetKeyDown(KeyCode.Escape) && mainUI.blocksRaycasts)
        {
            if (!outsideMenu)
            {
                if (infoClose.IsInteractable()) infoClose.onClick.Invoke();
                if (langClose.IsInteractable()) langClose.onClick.Invoke();
                if (setClose.IsInteractable()) setClose.onClick.Invoke();
                if (repClose.IsInteractable()) repClose.onClick.Invoke();
                if (GDPRClose.IsInteractable()) GDPRClose.onClick.Invoke();
            }
            else
            {
                Application.Quit();
            }
        }
    }
}
