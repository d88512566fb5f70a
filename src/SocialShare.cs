/*
 * Builds a score card from a dedicated camera and shares it with localized text.
 * CaptureRenderTexture fills the score and rank labels, renders the camera and marks the capture
 * as fresh. ShareScreenShot runs only once the Android storage-write permission is granted. It
 * writes a fresh capture to "screenshot.png" in persistent data once, then shares that file. If no
 * new capture was made, the file written earlier is shared again.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using EasyMobile;
using System.IO;
using CloudOnce;
using UnityEngine.Analytics;

public class SocialShare : MonoBehaviour {

	public Camera attachedCam;
	public Text Score;
	public Text Rank;
	public Image appstoreBadge;
	public Image googleplayBadge;
	private string filepath;
	private bool updated;
	[SerializeField]
	private Color RankHighlight;
	private Texture2D screenShot;
    private string shareLink;
	public string[] phrase;
	private string sharetxt;
	private void Start(){
		filepath = Path.Combine( Application.persistentDataPath, "screenshot.png" );
		attachedCam.gameObject.SetActive(true);
        // Inserted as {3} after the hashtag in the share text.
        shareLink = "https://play.google.com/store/apps/details?id=com.pelbetec.hordes";

		appstoreBadge.enabled = false;
		googleplayBadge.enabled = true;
	}

    public void CaptureRenderTexture()
    {
        Score.text = GameManager.score.ToString();
		// Russian rank numbers of two characters get a space between the digits, for example "12"
		// becomes "1 2"; Japanese joins number and label with no space.
		if (LeanLocalization.CurrentLanguage == "Russian" && GameManager.rankNo.Length == 2) {
			Rank.text = GameManager.rankNo[0] + " " + GameManager.rankNo[1] + " " + LeanLocalization.GetTranslationText (GameManager.rankLabel);
		} else if (LeanLocalization.CurrentLanguage == "Japanese"){
			Rank.text = GameManager.rankNo + LeanLocalization.GetTranslationText (GameManager.rankLabel);
		} else {
			Rank.text = GameManager.rankNo + " " + LeanLocalization.GetTranslationText (GameManager.rankLabel);
		}
        attachedCam.Render();
        updated = true;
	}

	public void ShareScreenShot(){
		AndroidRuntimePermissions.Permission writeStorage = AndroidRuntimePermissions.RequestPermission ("android.permission.WRITE_EXTERNAL_STORAGE");
		if(writeStorage == AndroidRuntimePermissions.Permission.Granted){
			if (updated)
			{
				updated = false;
				// ReadPixels copies from the active render texture, so the camera's target is made
				// active, read into an RGB24 texture and deactivated again.
				RenderTexture.active = attachedCam.targetTexture;
				screenShot = new Texture2D (RenderTexture.active.width, RenderTexture.active.height, TextureFormat.RGB24, false);
				screenShot.ReadPixels (new Rect (0, 0, RenderTexture.active.width, RenderTexture.active.height), 0, 0);
				screenShot.Apply ();
 				RenderTexture.active.DiscardContents ();
 				RenderTexture.active = null;

				byte[] bytes = screenShot.EncodeToPNG();
				// The texture is destroyed once encoded, leaving only the PNG bytes to write.
				Destroy(screenShot);
				screenShot = null;

				File.WriteAllBytes( filepath, bytes );

				bytes = null;
			}
			// Format arguments: {0} score, {1} localized level name, {2} that level's high score,
			// {3} the store page.
			sharetxt = string.Format(LeanLocalization.GetTranslationText( "ShareText" ) + " #HordesOfEnemies {3}", GameManager.score, LeanLocalization.GetTranslationText( phrase[GameManager.currentScene] ), cloudHighScore, shareLink);
			Sharing.ShareImage(filepath, sharetxt, "Hordes of Enemies");
            Debug.Log(sharetxt);
            Achievements.sharing.Unlock();
			AnalyticsEvent.SocialShare( ShareType.Image, SocialNetwork.None, LeanLocalization.CurrentLanguage, null, null );
		}
	}
	/// <summary>
	/// Same level-to-high-score mapping as the menu, but keyed on GameManager.currentScene; levels
	/// above 2 give 0.
	/// </summary>
	private int cloudHighScore
	{
		get { 
			switch (GameManager.currentScene)
			{
			case 0: return CloudVariables.highScore0;
			case 1: return CloudVariables.highScore1;
			case 2: return CloudVariables.highScore2;
			}
			return 0;
		}
	}
}
