/*
 * Plays MasterAudio sounds for UI input on the required Selectable: pointer down and submit play
 * SFXName, and pointer up plays SFXUp. Cancel plays SFXName only when an EventTrigger whose first
 * entry is a Cancel trigger is present, and no sound plays while the Selectable is not
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(Selectable))]
public class ButtonClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, ISubmitHandler, ICancelHandler {

    public string SFXName;
    public string SFXUp;

    Selectable bt;
    EventTrigger ev;

	/// <summary>
	/// Every handler reads bt without a null check, so it relies on Start having run first; ev
	/// stays null when the object has no EventTrigger.
	/// </summary>
	void Start () {
        bt = GetComponent<Selectable>();
        ev = GetComponent<EventTrigger>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SFXName != null && bt.IsInteractable())
        {
            MasterAudio.PlaySoundAndForget(SFXName);
        }
    }

    //Do this code on mouse up...
    public void OnPointerUp(PointerEventData eventData)
    {
        if ( SFXUp != null && bt.IsInteractable()){
            MasterAudio.PlaySoundAndForget(SFXUp);
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (SFXName != null && bt.IsInteractable())
        {
            MasterAudio.PlaySoundAndForget(SFXName);
        }
    }

    public void OnCancel(BaseEventData eventData)
    {
        // Only triggers[0] is compared, so a Cancel entry at any other index does not enable the
        // sound.
        if (SFXName != null && ev != null && ev.triggers[0].eventID == EventTriggerType.Cancel && bt.IsInteractable())
        {
            MasterAudio.PlaySoundAndForget(SFXName);
        }
    }
}
