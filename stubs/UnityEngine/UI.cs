// Stand-in for the game engine's UI toolkit (Text, Image, Button, ColorBlock, Dropdown) and its
// events (UnityEvent): state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        // No listener is wired here: the scenes that would wire them are not written.
        public void Invoke() { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
    }

    public class Image : Behaviour
    {
        public float fillAmount { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
        }

        public List<OptionData> options { get; } = new List<OptionData>();
        public int value { get; set; }
    }
}
