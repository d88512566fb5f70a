// Stand-in for Unity UI (UnityEngine.UI) and its event system (UnityEngine.EventSystems): the
// components hold their values and buttons invoke their onClick; nothing is drawn or laid out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Holds control state as plain fields; only Button acts, invoking onClick on click or submit
	/// while active and interactable.
	/// </summary>
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite;
	}

	/// <summary>Interactable while its own flag and every CanvasGroup above it allow it.</summary>
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Image image;
		public SpriteState spriteState;

		public bool IsInteractable ()
		{
			return interactable && gameObject.GetComponentsInParent<CanvasGroup> ().All (g => g.interactable);
		}

		public void Select ()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject (gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent ();

		public void OnPointerClick (PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable ()) onClick.Invoke ();
		}
		public void OnSubmit (BaseEventData eventData) { OnPointerClick (null); }
		bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class Toggle : Selectable
	{
		/// <summary>
		/// Setting isOn raises nothing, unlike Unity's Toggle, which fires onValueChanged.
		/// </summary>
		public bool isOn;
	}

	public class Slider : Selectable
	{
		public float minValue, maxValue = 1f;
		/// <summary>
		/// Not clamped to minValue and maxValue and raises no event, unlike Unity's Slider.value.
		/// </summary>
		public float value;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData (EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit (PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit (BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel (BaseEventData eventData); }

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable () { current = this; }
		/// <summary>
		/// Only stores it; Unity also sends deselect and select events.
		/// </summary>
		public void SetSelectedGameObject (GameObject selected) { currentSelectedGameObject = selected; }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Submit, Cancel }

	public class EventTrigger : MonoBehaviour
	{
		public class Entry
		{
			public EventTriggerType eventID;
		}
		public List<Entry> triggers = new List<Entry> ();
	}
}
