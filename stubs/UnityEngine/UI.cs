// Stand-in for the Unity engine (no renderer, no sound output, no physical response):
// the UI components and the event system's selection.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class Text : Behaviour
	{
		public string text = "";
		public int fontSize = 14;
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
	}

	public class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition;
	}

	public class CanvasGroup : Component
	{
	}

	// A switch; the scene wires what it calls when flipped.
	public class Toggle : Behaviour
	{
		public bool isOn;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem ();

		// The button that was pressed.
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// Only stores the object; Unity also sends deselect and select events.
		/// </summary>
		public void SetSelectedGameObject (GameObject selected) { currentSelectedGameObject = selected; }
	}
}
