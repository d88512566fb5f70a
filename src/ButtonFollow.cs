/*
 * Makes a UI element's child graphic sink by dist units while it is pressed and spring back on
 * release. Pointer down and up move the target only when the Selectable is interactable, and they
 * set the pressed flag. Enter and exit reuse that flag, so dragging off and back on lifts and
 * re-sinks the graphic. Submit from a keyboard or controller plays a short timed press through a
 * coroutine and, for a Toggle, briefly shows its pressed sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class ButtonFollow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler {

    public RectTransform target;
    public float dist = 1f;

    private bool pressed;
    private Vector3 startPos;
    private Toggle  toggle;
    private SpriteState tss;
    private Sprite  mySprite;

    private Selectable bt;

    void Start() {
        if (target == null) {
            // Index 1 skips the object's own RectTransform, which GetComponentsInChildren returns
            // first; with no child this throws.
            target = gameObject.GetComponentsInChildren<RectTransform>()[1];
        }

        // Rest position that every handler offsets from or returns to.
        startPos = target.localPosition;
        toggle = gameObject.GetComponent<Toggle>();

        if (toggle) {
            mySprite = toggle.image.sprite;
        }

        bt = GetComponent<Selectable>();
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        if (bt.IsInteractable()) {
            target.localPosition = startPos + Vector3.down * dist;
            pressed = true;
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        if (bt.IsInteractable()) {
            target.localPosition = startPos;
            pressed = false;
        }
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
        if (pressed) {
            target.localPosition = startPos + Vector3.down * dist;
        }
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
        if (pressed) {
            target.localPosition = startPos;
        }
    }

    void ISubmitHandler.OnSubmit(BaseEventData eventData) {
        StartCoroutine(_Push());

        // Objects tagged SelectClear drop selection after submitting.
        if (CompareTag("SelectClear")) {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    private IEnumerator _Push() {
        target.localPosition = startPos + Vector3.down * dist;

        if (toggle)
        {
            tss = toggle.spriteState;
            SpriteState sts = tss;
            // Clearing the highlight on a copy stops it covering the pressed sprite, and tss keeps
            // the original for restoring.
            sts.highlightedSprite = null;
            toggle.spriteState = sts;

            toggle.image.sprite = toggle.spriteState.pressedSprite;
        }

        // Realtime wait, so the push still ends when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.1f);

        if (toggle)
        {
            toggle.spriteState = tss;
            toggle.image.sprite = mySprite;
        }

        target.localPosition = startPos;
    }
}
