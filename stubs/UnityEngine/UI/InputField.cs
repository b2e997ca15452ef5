// Stand-in for UnityEngine.UI.InputField: keeps its text and focus; the end-edit event and the validator are the game's hooks; typed keys pass the validator, the delete key ('\b') takes the last letter.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class SubmitEvent : UnityEvent<string> { }

        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }

        public bool isFocused { get; private set; }

        public void Select() { isFocused = true; }

        // keys typed at the end of the text, each passed through the validator as Unity does (a '\0' from it drops the key);
        // the delete key takes the last letter, as Unity's field does without asking the validator
        public void SimulateTyping(string keys)
        {
            foreach (char key in keys)
            {
                if (key == '\b')
                {
                    text = text.Substring(0, Math.Max(0, text.Length - 1));
                    continue;
                }
                char c = onValidateInput != null ? onValidateInput(text, text.Length, key) : key;
                if (c != '\0')
                {
                    text += c;
                }
            }
        }
    }
}
