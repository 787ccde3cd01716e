// Stand-in for the engine's UI controls (UnityEngine.UI): only the members that src/ and host/ use.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    // A disabled button takes no click; host/ checks enabled before it invokes onClick.
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();

        internal override Component CopyFor(GameObject owner)
        {
            Button b = (Button)base.CopyFor(owner);
            b.onClick = new UnityEvent();
            return b;
        }
    }

    public class Toggle : Behaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;

        // A change of value raises onValueChanged, whoever makes it.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    // Its text is shown in its child Text.
    public class InputField : Behaviour
    {
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set
            {
                this.value = value;
                transform.Find("Text").GetComponent<Text>().text = value;
            }
        }
    }

    public class Scrollbar : Behaviour
    {
        float position;

        public float value
        {
            get { return position; }
            set { position = Math.Clamp(value, 0f, 1f); }
        }
    }
}
