/*
 * Runs the main menu: stepping through the playable levels, locking levels 1 and 2 behind a total
 * score, and swapping additive scenes under a fade. Levels are build indexes currentScene + 2.
 * Loading build index 0 starts the additive load of index 1, the menu that HomeScene returns to.
 * SceneSelect and SceneSet change currentScene, save it under "Current", raise OnSceneSelected and
 * call UnlockInfo, which sets UNLOCKED and picks the visible play button. PlayScene then either
 * loads the level or falls back to HomeScene. LoadAsyncScene fades out, unloads the second loaded
 * scene, loads the new one additively, restores UI and music and fades back in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;
using Lean.Localization;
using CloudOnce;
using EasyMobile;
using DarkTonic.MasterAudio;

public class SceneLoader : MonoBehaviour
{

    /// <summary>
    /// Raised with the previous and new level index by SceneSelect and SceneSet, before the unlock
    /// state is refreshed.
    /// </summary>
    public delegate void OnSceneSelectHandler(int oldScene, int newScene);
    public static event OnSceneSelectHandler OnSceneSelected;

    //Temp
    public static int currentScene;

    //Range
    private int oldScene;
    /// <summary>
    /// Number of selectable levels, used as the wrap range in SceneSelect.
    /// </summary>
    private int sceneCount;

    //UI
    public Image fadeMask;
    public Slider loadingIndicator;
    public CanvasGroup mainUI;
    public CanvasGroup gameUI;
    public DOTweenAnimation PlayText;
    public string[] phrase;
    public LeanLocalizedText title;
    public CanvasGroup CG;

    //Locals
    private bool sceneLoading;
    public string[] stingers;
    public GameManager GM;
    public Slider musicValue;
    private Tween myTween;

    //Unlock
    public Button startButton;
    public CanvasGroup unlockInfo;
    public Text unlockInfoText;
    public Text scoreText;
    public int[] UnlockScore;
    public CanvasGroup[] playButtons;
    /// <summary>
    /// Persisted under "ZSUL" and "HSUL" and set by unlockScene; they unlock levels 1 and 2
    /// whatever the total score is.
    /// </summary>
    private bool zsul;
    private bool hsul;
    public DOTweenAnimation mainMenu;

    /// <summary>
    /// Written only by UnlockInfo and read by PlayScene to decide between loading the level and
    /// going home.
    /// </summary>
    private bool UNLOCKED = false;
    /// <summary>
    /// Cleared the first time LoadAsyncScene unloads a scene, so Cloud.Initialize runs only after a
    /// menu load that unloaded nothing.
    /// </summary>
    private bool cloudInit = true;

    private void OnEnable()
    {
        // Tell our 'OnSceneFinishedLoading' function to start listening for a scene change as soon as this script is enabled.
        SceneManager.sceneLoaded += OnSceneFinishedLoading;
        // Refreshes the texts when the language changes, because they are built from translated
        // format strings.
        LeanLocalization.OnLocalizationChanged += UpdateUnlockText;
    }
    private void OnDisable()
    {
        // Tell our 'OnSceneFinishedLoading' function to stop listening for a scene change as soon as this script is disabled. Remember to always have an unsubscription for every delegate you subscribe to!
        SceneManager.sceneLoaded -= OnSceneFinishedLoading;
        LeanLocalization.OnLocalizationChanged -= UpdateUnlockText;
    }

    void Awake()
    {
        // Build indexes 0 and 1 are not levels, so with five scenes in the build there are three
        // levels, 0 to 2.
        sceneCount = SceneManager.sceneCountInBuildSettings - 2;
    }

    void Start()
    {
        zsul = (PlayerPrefs.GetInt("ZSUL", 0)) > 0;
        hsul = (PlayerPrefs.GetInt("HSUL", 0)) > 0;

        // The stored index is used directly into phrase, stingers and UnlockScore, so these arrays
        // need an entry per level.
        currentScene = PlayerPrefs.GetInt("Current", 0);
        title.PhraseName = phrase[currentScene];
        UnlockInfo(currentScene);
        UpdateUnlockText();
    }

    public void SceneSelect(bool rightClick)
    {
        oldScene = currentScene;
        if (rightClick) { 
            // Mathf.Repeat wraps the index: with three levels, 2 + 1 becomes 0 and 0 - 1 becomes
            // 2.
            currentScene = (int)Mathf.Repeat(currentScene + 1, sceneCount);
        } else {
            currentScene = (int)Mathf.Repeat(currentScene - 1, sceneCount);
        }
        title.PhraseName = phrase[currentScene];
        scoreText.text = LeanLocalization.GetTranslationText("TotalScore") + " " + CloudVariables.totalScore + " - " + LeanLocalization.GetTranslationText("Highscore") + " " + cloudHighScore;
        PlayerPrefs.SetInt("Current", currentScene);
        // Stops the stinger of the previous level so the new one does not overlap it.
        MasterAudio.StopBus("Stingers");
        MasterAudio.PlaySoundAndForget(stingers[currentScene], 1f, null, 0.25f);
        if (OnSceneSelected != null)
        {
            OnSceneSelected( oldScene, currentScene);
        }
        UnlockInfo(currentScene);
    }

    /// <summary>
    /// Picks the cloud high score of the current level; any index above 2 yields 0.
    /// </summary>
    private int cloudHighScore {
        get { 
                switch (currentScene)
                {
                    case 0: return CloudVariables.highScore0;
                    case 1: return CloudVariables.highScore1;
                    case 2: return CloudVariables.highScore2;
                }
                return 0;
        }
    }

    public void UpdateUnlockText()
    {
        // Translations can be null before localization has data, so each text is written only when
        // its phrases exist; UnlockText is a format string whose {0} receives the required score.
        if (LeanLocalization.GetTranslationText("UnlockText") != null){
            unlockInfoText.text = string.Format(LeanLocalization.GetTranslationText("UnlockText"), UnlockScore[currentScene]);
        }

        if (LeanLocalization.GetTranslationText("TotalScore") != null && LeanLocalization.GetTranslationText("Highscore") != null)
        {
            scoreText.text = LeanLocalization.GetTranslationText("TotalScore") + " " + CloudVariables.totalScore + " - " + LeanLocalization.GetTranslationText("Highscore") + " " + cloudHighScore;
        }
    }

    /// <summary>
    /// Levels 1 and 2 are locked while totalScore is below UnlockScore for that level and its
    /// unlock flag is false. When locked, the unlock info shows and the play button with the
    /// level's own index replaces playButtons[0]. For example, with UnlockScore[2] = 5000,
    /// totalScore 3000 and hsul false, level 2 is locked and playButtons[2] shows. Level 0 and any
    /// other index are always unlocked.
    /// </summary>
    private void UnlockInfo(int scene)
    {
        if (scene == 2)
        {
            if (CloudVariables.totalScore < UnlockScore[scene] && !hsul)
            {
                unlockInfo.alpha = 1f;
                if (LeanLocalization.GetTranslationText("UnlockText") != null)
                    unlockInfoText.text = string.Format(LeanLocalization.GetTranslationText("UnlockText"), UnlockScore[scene]);
                UNLOCKED = false;
                setButton(playButtons[0], false);
                setButton(playButtons[1], false);
                setButton(playButtons[2], true);
            }
            else
            {
                unlockInfo.alpha = 0f;
                UNLOCKED = true;
                setButton(playButtons[0], true);
                setButton(playButtons[1], false);
                setButton(playButtons[2], false);
            }
        }
        else if (scene == 1)
        {
            if (CloudVariables.totalScore < UnlockScore[scene] && !zsul)
            {
                unlockInfo.alpha = 1f;
                if (LeanLocalization.GetTranslationText("UnlockText") != null)
                    unlockInfoText.text = string.Format(LeanLocalization.GetTranslationText("UnlockText"), UnlockScore[scene]);
                UNLOCKED = false;
                setButton(playButtons[0], false);
                setButton(playButtons[1], true);
                setButton(playButtons[2], false);
            }
            else
            {
                unlockInfo.alpha = 0f;
                UNLOCKED = true;
                setButton(playButtons[0], true);
                setButton(playButtons[1], false);
                setButton(playButtons[2], false);
            }
        }
        else {
            unlockInfo.alpha = 0f;
            UNLOCKED = true;
            setButton(playButtons[0], true);
            setButton(playButtons[1], false);
            setButton(playButtons[2], false);
        }
    }

    private void setButton(CanvasGroup cg, bool enable)
    {
            if (enable)
            {
                cg.alpha = 1f;
            }
            else
            {
                cg.alpha = 0f;
            }

            // Hidden buttons also stop taking input and raycasts, so an invisible button cannot be
            // pressed.
            cg.interactable = enable;
            cg.blocksRaycasts = enable;
    }

    public void unlockScene(int sceneid)
    {
        // Ids other than 1 and 2 save nothing, but the current level's unlock state is still
        // refreshed.
        switch (sceneid)
        {
            case 1:
                PlayerPrefs.SetInt("ZSUL", 1);
                this.zsul = true;
                break;
            case 2:
                PlayerPrefs.SetInt("HSUL", 1);
                this.hsul = true;
                break;

        }
        UnlockInfo(currentScene);
    }

    public void SceneSet(int setScene)
    {
        // && binds before ||, so this passes when only one scene is loaded, when the menu is the
        // second loaded scene, or when a different level is requested. Asking for the level
        // already being played does nothing.
        if (SceneManager.sceneCount == 1 || (SceneManager.sceneCount > 1 && SceneManager.GetSceneAt(1).buildIndex == 1 || setScene != SceneLoader.currentScene)){
            oldScene = SceneLoader.currentScene;
            currentScene = setScene;
            title.PhraseName = phrase[currentScene];
            PlayerPrefs.SetInt("Current", currentScene);
            if (OnSceneSelected != null)
            {
                OnSceneSelected(oldScene, currentScene);
            }
            UnlockInfo(currentScene);
            StartCoroutine(delayedLoad());
        }
    }

    /// <summary>
    /// Polls each frame until no load or fade is running, because PlayScene silently ignores calls
    /// made during one.
    /// </summary>
    IEnumerator delayedLoad()
    {
        while (sceneLoading || fadeMask.enabled)
        {
            yield return null;
        }
        PlayScene();
    }

    public void PlayScene()
    {
        if (UNLOCKED){
            if (!sceneLoading && !fadeMask.enabled)
            {
                // Music and stingers fade only when leaving the menu; GetSceneAt(1) needs a second
                // loaded scene.
                if (SceneManager.GetSceneAt(1).buildIndex == 1)
                {
                    DarkTonic.MasterAudio.MasterAudio.OnlyPlaylistController.FadeToVolume(0f, 0.5f);
                    DarkTonic.MasterAudio.MasterAudio.FadeBusToVolume("Stingers", 0f, 0.4f);
                }
                StartCoroutine(LoadAsyncScene(currentScene + 2));
            }
        }
        else
        {
            // A locked level sends the player home; HomeScene does nothing when the menu is
            // already loaded.
            HomeScene();
        }
    }

    public void HomeScene()
    {
        if (!sceneLoading && !fadeMask.enabled)
        {
            if (SceneManager.GetSceneAt(1).buildIndex != 1)
            {
                DarkTonic.MasterAudio.MasterAudio.OnlyPlaylistController.FadeToVolume(0f, 0.5f);
                StartCoroutine(LoadAsyncScene(1, true));
            }
        }
    }

    void OnSceneFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // sceneLoading drops as soon as Unity reports the load, before LoadAsyncScene finishes;
        // fadeMask.enabled keeps the guards closed until the fade-in ends.
        sceneLoading = false;
        if (scene.buildIndex == 0){
            // Loading build index 0 immediately chains the additive load of the menu.
            StartCoroutine(LoadAsyncScene(1));
        }
        Resources.UnloadUnusedAssets();
    }

    IEnumerator LoadAsyncScene(int scn, bool toHome = false)
    {
        sceneLoading = true;
        // Input is blocked first on the UI being left: the main menu when entering a level, the
        // game UI otherwise.
        if (scn > 1)
        {
            mainUI.blocksRaycasts = false;
        }
        else
        {
            gameUI.blocksRaycasts = false;
        }
        fadeMask.enabled = true;

        //Unload Main if Started
        if (SceneManager.sceneCount > 1) {
            // The fade and loading indicator run only when a scene besides the first is loaded.
            // SetUpdate(true) lets the fade run on unscaled time whatever Time.timeScale is.
            myTween = fadeMask.DOFade(1f, 0.5f).SetUpdate(true);
            yield return myTween.WaitForCompletion();
            loadingIndicator.value = 0f;
            loadingIndicator.gameObject.SetActive(true);
        }

        if (scn > 1)
        {
            mainUI.alpha = 0f;
            mainUI.interactable = false;
            PlayText.DOPause();
        }
        else
        {
            gameUI.alpha = 0f;
            gameUI.interactable = false;
        }

        if (SceneManager.sceneCount > 1) {
            cloudInit = false;
            // Unloads the second scene in the loaded list, which is the menu or the current level.
            AsyncOperation asyncunLoad = SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(1).buildIndex);
            while (!asyncunLoad.isDone)
            {
                yield return null;
            }
        }

        //start level
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scn, LoadSceneMode.Additive);
        while (!asyncLoad.isDone)
        {
            loadingIndicator.value = asyncLoad.progress;
            yield return null;
        }
        // Resets time scale so the new scene runs at normal speed whatever it was before.
        Time.timeScale = 1f;

        DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = musicValue.value;
        DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();

        if (scn > 1)
        {
            gameUI.alpha = 1f;
            gameUI.interactable = true;
            gameUI.blocksRaycasts = true;
            CG.alpha = 0f;
            // GameManager receives the build index, not the level index.
            GM.initScene(scn);
            startButton.Select();
        }
        else {
            if (!toHome)
            {
                // Only the path that did not come from a level waits two seconds before showing
                // the menu.
                yield return new WaitForSeconds(2);
            }

            loadingIndicator.value = 1f;
            mainUI.interactable = true;
            mainUI.alpha = 1f;
            PlayText.DORestart(false);
            CG.alpha = 1f;
            if (toHome)
            {
                UpdateUnlockText();
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Hordes_Menu_Cymbal");
            DarkTonic.MasterAudio.MasterAudio.OnlyPlaylistController.PlaylistVolume = 1;
            // The playlist starts 0.36 s after the cymbal; the final true makes the delay ignore
            // time scale.
            DOVirtual.DelayedCall(0.36f, () => { DarkTonic.MasterAudio.MasterAudio.StartPlaylist("MainMenu"); }, true);
        }

        loadingIndicator.gameObject.SetActive(false);
        myTween = fadeMask.DOFade(0f, 0.5f);
        yield return myTween.WaitForCompletion();
        // Disabling the mask here reopens PlayScene, HomeScene and delayedLoad.
        fadeMask.enabled = false;
        if (scn == 1)
        {
            mainUI.blocksRaycasts = true;
            if (toHome) {
                ButtonSelect();
            }
            if (!toHome)
            {
                mainMenu.DOPlay();
            }   
            if (cloudInit)
            {
                Debug.Log("Cloud.Initialize");
                // Reached only while cloudInit is still true, that is, on a menu load where no
                // scene had been unloaded.
                Cloud.Initialize(true, true, true);
            }
        }
    }

    public void ButtonSelect()
    {
        // playButtons[0] is interactable when the level is unlocked. Otherwise the locked level's
        // own button is selected, the one UnlockInfo enabled at the currentScene index.
        if (playButtons[0].interactable)
        {
            playButtons[0].GetComponent<Button>().Select();
        }
        else
        {
            playButtons[currentScene].GetComponent<Button>().Select();
        }
    }
}
