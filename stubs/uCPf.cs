// Stand-in for the uCPf colour picker, which no registry serves: a colour with a change event, and
// UpdateUI writing each channel times 255 into the Text of its InputField_R, _G and _B children.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace uCPf
{
    public class ColorPicker : MonoBehaviour
    {
        public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();
        Color value = Color.white;

        // Setting a new colour raises onValueChanged, as a user's drag does.
        public Color color
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void UpdateUI()
        {
            ShowChannel("InputField_R", value.r);
            ShowChannel("InputField_G", value.g);
            ShowChannel("InputField_B", value.b);
        }

        void ShowChannel(string field, float channel)
        {
            transform.Find(field).Find("Text").GetComponent<Text>().text = System.Math.Round(channel * 255).ToString();
        }
    }
}
