// Stand-in for the Unity engine: UI components and the event system.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Button : Behaviour
    {
        /// <summary>The handler the scene wires to the button.</summary>
        public Action onClick;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        /// <summary>The scene's event system.</summary>
        public static EventSystem current => FindObjectOfType<EventSystem>();

        /// <summary>Whether the host's pointer is over UI.</summary>
        public bool IsPointerOverGameObject() => Engine.PointerOverUI;
    }
}
