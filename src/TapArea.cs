/*
 * Splits the touch area into side zones and a middle zone from a fraction of screen width, kept
 * under "Area", with the first value based on screen shape.
 */
using UnityEngine;
using InControl;
using UnityEngine.UI;

public class TapArea : MonoBehaviour
{
    RectTransform RT;
    public TouchButtonControl cRight;
    public TouchButtonControl cLeft;
    public TouchButtonControl specialAttack;
    public Slider slider;

    private float area;

    void Start()
    {
        RT = GetComponent<RectTransform>();
        area = PlayerPrefs.GetFloat("Area", InitalSize());
        SetNewArea(area);
        slider.value = area;
    }

    /// <summary>
    /// With area 0.25 this rect spans 0.25–0.75 of the width. Each side button gets size 25 and an
    /// offset of ±37.5, and the special button gets width 50.
    /// </summary>
    public void SetNewArea(float area)
    {
        RT.anchorMin = new Vector2(area, 0);
        RT.anchorMax = new Vector2(1 - area, 1);
        cRight.Offset = new Vector2((1 - area) * 50, 0);
        cRight.button.Size = new Vector2(area * 100, 100);
        cLeft.Offset = new Vector2(-(1 - area) * 50, 0);
        cLeft.button.Size = new Vector2(area * 100, 100);
        specialAttack.button.Size = new Vector2((1 - (area * 2)) * 100, 100);
        PlayerPrefs.SetFloat("Area", area);
    }

    private static float InitalSize()
    {
        // Portrait-like screens get 0.2: 1080x1920 gives a ratio of 1.78, while 1920x1080 gives
        // 0.5625 and so gets 0.25.
        return ((float)Screen.height / Screen.width) > 0.7f ? 0.2f : 0.25f;
    }
}
