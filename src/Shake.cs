/*
 * Provides one shared shake service for a transform or a UI rect, with a mode saved under "Shake"
 * and shown by three toggles: 0 off, 1 medium, anything else normal. ShakeMode changes the mode
 * and previews it on the Settings panel. Shaker fills zero arguments from the inspector defaults,
 * weakens them in medium mode and starts the tween. Every shake uses tween id 0, so
 * DOTween.Kill(0, true) completes any running shake before the next starts, and ShakeKill does the
 * same on demand.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Shake : MonoBehaviour
{

    public static Shake Instance;
    public float duration = 1f;
    public float strength = 100f;
    public int vibrato = 10;
    public float randomness = 90f;

    public bool testCam;
    public bool testUI;
    public Toggle normal;
    public Toggle medium;
    public Toggle off;
    public RectTransform UI;
    public RectTransform Settings;
    private int shakeMode = 2;

    void Awake()
    {
        if (Shake.Instance == null)
        {
            Shake.Instance = this;
        }
        else if (Shake.Instance != this)
        {
            // Destroy this, this enforces our singleton pattern so there can only be one instance of Shake.
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        shakeMode = PlayerPrefs.GetInt("Shake", 2);
        // Any stored value other than 0 or 1 shows the normal toggle.
        switch (shakeMode)
        {
            case 0:
                off.isOn = true;
                break;
            case 1:
                medium.isOn = true;
                break;
            default:
                normal.isOn = true;
                break;
        }
    }

    public void ShakeMode(int value)
    {
        // Choosing the current mode again does nothing; mode 0 saves but shows no preview.
        if (value != shakeMode)
        {
            shakeMode = value;
            PlayerPrefs.SetInt("Shake", shakeMode);
            if (shakeMode > 0)
            {
                // Completes the previous preview (id 0) so it is back in place before the next one.
                DOTween.Kill(0, true);
                if (shakeMode == 1)
                {
                    // Medium keeps 66% of the strength.
                    Settings.DOShakeAnchorPos(duration, strength * 0.66f, vibrato, randomness, false, true).SetId(0);
                }
                else {
                    Settings.DOShakeAnchorPos(duration, strength, vibrato, randomness, false, true).SetId(0);
                }
            }
        }
    }

    /// <summary>
    /// A zero argument means "use the default", so an explicit zero duration, strength, vibrato or
    /// randomness cannot be requested.
    /// </summary>
    public void Shaker(bool shakeUI = false, float duration = 0f, float strength = 0f, int vibrato = 0, float randomness = 0f, float direction = 1f, bool rotate = false)
    {
        // Mode 0 returns before killing, so a running shake is left to finish.
        if (shakeMode == 0)
        {
            return;
        }
        DOTween.Kill(0, true);

        //If Override
        if (duration == 0f)
        {
            duration = this.duration;
        }
        if (strength == 0f)
        {
            strength = this.strength;
        }
        if (vibrato == 0)
        {
            vibrato = this.vibrato;
        }
        if (randomness == 0f)
        {
            randomness = this.randomness;
        }

        if (shakeMode == 1)
        {
            strength *= 0.66f;
            // The integer division truncates before rounding: vibrato 10 becomes 5 and 7 becomes
            // 3.
            vibrato = Mathf.RoundToInt(vibrato / 2);
            randomness *= 0.5f;
        }

        //Tween Shake
        if (shakeUI == false)
        {
            if (!rotate)
            {
                // Strength is scaled to world units: 100 gives 1.25 on x and 0.625 on y. Only the
                // sign of direction matters, and Mathf.Sign(0) is 1. SetUpdate(true) runs the
                // shake on unscaled time.
                transform.DOShakePosition(duration, new Vector3(strength * 0.0125f * Mathf.Sign(direction), strength * 0.00625f), vibrato, randomness, false, true).SetUpdate(true).OnKill(() => { transform.localPosition = Vector3.zero; }).SetId(0);
            }
            else
            {
                // Strength is used directly as degrees about z, mirrored by the sign of direction.
                transform.DOShakeRotation(duration, new Vector3(0f, 0f, strength * Mathf.Sign(direction)), vibrato, randomness, true).SetUpdate(true).OnKill(() => { transform.localPosition = Vector3.zero; }).SetId(0);
            }
        }
        else
        {
            UI.DOShakeAnchorPos(duration, strength, vibrato, randomness, false, true).SetId(0);
        }
    }

    public void ShakeKill()
    {
        DOTween.Kill(0, true);
    }
}
