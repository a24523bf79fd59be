// Stand-in of the Unity engine (not the engine): the UI controls the scripts read and write. Their change
// events are not raised; the host calls the scripts' handlers itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class InputField : Component
    {
        public string text = string.Empty;
        public bool isFocused { get; private set; }
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;
    }

    // The value is kept within the options and the caption shows the chosen one.
    public class Dropdown : Component
    {
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();
        public Text captionText = new Text();
        int current;

        public int value
        {
            get => current;
            set
            {
                current = Math.Max(0, Math.Min(value, options.Count - 1));
                if (options.Count > 0) captionText.text = options[current].text;
            }
        }
    }
}
