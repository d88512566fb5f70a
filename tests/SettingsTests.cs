/*
 * Tests menu settings, feedback and platform behaviour through the Fresh helpers. Many tests
 * change a setting, call Boot again and then check that the UI reads back the kept value, so they
 * depend on the preferences written between boots. Others check side effects by searching the
 * captured text output for platform calls, or by stepping frames by hand. The last test serves one
 * HTTP reply from a local socket.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Fresh
{
	[Fact]
	public void ControlsBloodAndFeedbackSettingsAreKept ()
	{
		Boot ();
		// By default the touch buttons are shown and the swipe area is hidden.
		Assert.Equal ((true, false), (Find<TouchButtonControl> ("ButtonLeft").gameObject.activeSelf, Engine.Objects.First (o => o.name == "SwipeArea").activeSelf));
		Run ("call GameController ControlMode true", "call GameController SetBlood false", "call GameController SetHaptic true", "call GameController SetVibrate true");
		// Booting again shows that control mode, blood, haptic and vibration settings survived the
		// reload.
		Boot ();
		Assert.Equal ((false, true, true), (Find<TouchButtonControl> ("ButtonLeft").gameObject.activeSelf, Find<Toggle> ("Swipe").isOn, GameController.controlMode));
		Assert.False (Find<Toggle> ("Blood").isOn);
		Run ("call SceneLoader SceneSet 0", "wait 2", "click StartButton", "wait 0.5");
		// Turns both feedback flags on directly before the strike.
		GameController.haptic = GameController.vibration = true;
		UnityEngine.Object.FindObjectOfType<EnemyManager> ().enemyPool [0].Spawn (new Vector3 (0.8f, -0.848f), Quaternion.identity, null);
		// The agent stands at x 0.8, so a right strike reaches it. That scores 1 and spawns no
		// blood, because blood was turned off.
		var output = Run ("wait 0.1", "press Right", "wait 0.1");
		Assert.Contains ("[Taptic] impact Light", output);
		Assert.Equal ((1, 0), (GameManager.score, Find<Lean.Pool.LeanGameObjectPool> ("BloodPool").Spawned));
		// Captures only the output of this direct call, which must produce a heavy tap and a
		// vibration.
		output = Capture (() => PlayerHealth.Instance.TakeDamage (1));
		Assert.Contains ("[Taptic] impact Heavy", output);
		Assert.Contains ("[Handheld] Vibrate", output);
	}

	[Fact]
	public void ShakeModeIsPreviewedKeptAndScalesTheShake ()
	{
		Boot ();
		// Changing the shake mode previews it by moving the settings dialog off its rest position.
		Run ("call Shake ShakeMode 1", "wait 0.1");
		Assert.NotEqual (Vector2.zero, ((RectTransform)Find<Transform> ("SettingsDialog")).anchoredPosition);
		Boot ();
		Assert.True (Find<Toggle> ("ShakeMedium").isOn);
		var camera = Camera.main.transform;
		float Peak (string mode)
		{
			// Sets the mode, waits, then triggers a shake and steps 70 frames. It records the
			// largest sideways camera offset, and the camera must be back at zero at the end.
			Run ("call Shake ShakeMode " + mode, "wait 1", "call Shake Shaker");
			float peak = 0f;
			for (int i = 0; i < 70; i++) {
				Engine.Step ();
				peak = Math.Max (peak, Math.Abs (camera.localPosition.x));
			}
			Assert.Equal (Vector3.zero, camera.localPosition);
			return peak;
		}
		float normal = Peak ("2"), medium = Peak ("1");
		Assert.InRange (normal, 0.5f, 1.25f);
		// The medium mode stays within 0.66 of the largest normal peak, and mode 0 produces no
		// shake at all.
		Assert.InRange (medium, 0.1f, 0.66f * 1.25f);
		Assert.Equal (0f, Peak ("0"));
	}

	[Fact]
	public void TapAreaWidthsFollowTheSettingOrTheScreen ()
	{
		Boot ();
		Assert.Equal (new Vector2 (25, 100), Find<TouchButtonControl> ("ButtonLeft").button.Size);
		Run ("call TapArea SetNewArea 0.3");
		Boot ();
		// A setting of 0.3 yields rounded widths of 30 for Right and 40 for Special, with a Right
		// offset of 35.
		Assert.Equal ((30, 40, 35), (Mathf.RoundToInt (Find<TouchButtonControl> ("ButtonRight").button.Size.x), Mathf.RoundToInt (Find<TouchButtonControl> ("ButtonSpecial").button.Size.x), Mathf.RoundToInt (Find<TouchButtonControl> ("ButtonRight").Offset.x)));
		UnityEngine.Screen.width = 1024;
		UnityEngine.Screen.height = 768;
		// Deleting the saved preferences makes the default come from the screen size; at 1024x768
		// that gives 0.2.
		System.IO.File.Delete (System.IO.Path.Combine (Data, "PlayerPrefs.txt"));
		Boot ();
		Assert.Equal (0.2f, Find<Slider> ("AreaSlider").value);
	}

	[Fact]
	public void MusicSliderSetsThePlaylistVolumeOnTheNextLoad ()
	{
		Boot ();
		Find<Slider> ("MusicVolume").value = 0.4f;
		// The slider value is applied to the playlist only once the next scene has loaded.
		Run ("call SceneLoader SceneSet 0", "wait 2");
		Assert.Equal (0.4f, DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume);
	}

	[Fact]
	public void MenuModeClosesDialogsAndOtherwiseEscapeQuits ()
	{
		Boot ();
		// In menu mode, Escape closes the open dialogs instead of quitting.
		Run ("click OpenSettingsDialog", "click OpenInfoDialog", "wait 0.6", "call GameController tvOSMenuMode true", "key Escape", "wait 0.6");
		Assert.Equal ((0f, 0f), (Find<CanvasGroup> ("SettingsDialog").alpha, Find<CanvasGroup> ("InfoDialog").alpha));
		// The Command press on an attached device closes a dialog the same way.
		Run ("click OpenLanguageDialog", "wait 0.6", "attach", "press Command", "wait 0.6");
		Assert.Equal (0f, Find<CanvasGroup> ("LanguageDialog").alpha);
		Assert.False (Engine.QuitRequested);
		Run ("call GameController tvOSMenuMode false", "key Escape");
		Assert.True (Engine.QuitRequested);
	}

	[Fact]
	public void TvLayoutHidesTouchButtonsAndMovesTheOthers ()
	{
		AndroidTvChecker.isTv = true;
		Boot ();
		Assert.All (new[] { "OpenGDPRDialog", "Rate", "Support", "PauseButton", "Share", "InfoDialogClose" }, n => Assert.False (Engine.Objects.First (o => o.name == n).activeSelf));
		Assert.Equal ((new Vector2 (70, 34), new Vector2 (130, 40)), (((RectTransform)Find<Transform> ("Restore")).anchoredPosition, ((RectTransform)Find<Transform> ("Language")).sizeDelta));
	}

	[Fact]
	public void LinksOpenThePolicySupportMailAndStore ()
	{
		Boot ();
		var output = Run ("call GameController PrivacyPolicy", "call GameController Support", "call GameController Review");
		Assert.Contains ("OpenURL http://www.studio.example/privacy/", output);
		// The support mail body carries the game version, platform, OS and device model, each
		// URL-escaped.
		Assert.Contains ("Game%20Version:%201.0%0D%0APlatform:%20LinuxPlayer%0D%0AOperating%20System:%20" + WWW.EscapeURL (SystemInfo.operatingSystem) + "%0D%0ADevice%20Model:%20" + WWW.EscapeURL (SystemInfo.deviceModel), output);
		Assert.Contains ("OpenURL market://details?id=com.studio.hordes", output);
	}

	[Fact]
	public void ButtonsSoundWhileInteractableAndTheirLabelFollowsThePress ()
	{
		Boot ();
		Assert.Contains ("sound UI_Click_Down\n[MasterAudio] sound UI_Click_Up", Run ("click Rate").Replace ("\r", ""));
		var button = Find<Button> ("Rate");
		var label = Find<Transform> ("RateLabel");
		((IPointerDownHandler)button.GetComponent<ButtonFollow> ()).OnPointerDown (null);
		Assert.Equal (-1f, label.localPosition.y);
		((IPointerUpHandler)button.GetComponent<ButtonFollow> ()).OnPointerUp (null);
		Assert.Equal (0f, label.localPosition.y);
		((ISubmitHandler)button.GetComponent<ButtonFollow> ()).OnSubmit (null);
		// With time stopped, the submit animation still lowers and then restores the label, so it
		// runs on unscaled time.
		Time.timeScale = 0f;
		Run ("wait 0.05");
		Assert.Equal (-1f, label.localPosition.y);
		Run ("wait 0.1");
		Assert.Equal (0f, label.localPosition.y);
		button.interactable = false;
		// A non-interactable button plays no click sounds.
		Assert.DoesNotContain ("UI_Click", Run ("click Rate"));
	}

	[Fact]
	public async Task NetworkTimeReadsALocalServerOrFallsBackToTheClock ()
	{
		// Port 0 lets the system pick a free port, which is then read back for the server address.
		var listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		// Accepts a single client, reads its request and answers with a Date header and an empty
		// body.
		var serve = Task.Run (() => {
			using (var client = listener.AcceptTcpClient ()) {
				var stream = client.GetStream ();
				stream.Read (new byte[4096], 0, 4096);
				var reply = Encoding.ASCII.GetBytes ("HTTP/1.1 200 OK\r\nDate: Tue, 01 Jun 2021 12:00:00 GMT\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				stream.Write (reply, 0, reply.Length);
			}
		});
		DateTimeNist.server = "http://127.0.0.1:" + port + "/";
		// The server's GMT Date is returned converted to local time.
		Assert.Equal (new DateTime (2021, 6, 1, 12, 0, 0, DateTimeKind.Utc).ToLocalTime (), DateTimeNist.Now);
		await serve;
		listener.Stop ();
		// Once the listener is stopped, Now falls back to the local clock, within 5 s.
		Assert.True (Math.Abs ((DateTimeNist.Now - DateTime.Now).TotalSeconds) < 5);
	}
}
