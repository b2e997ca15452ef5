// Stand-in for UnityEngine.UI.InputField: keeps its text and focus; the end-edit event and the validator are the game's hooks; typed keys pass the validator.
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

        // keys typed at the end of the text, each passed through the validator as Unity does (a '\0' from it drops the key)
        public void SimulateTyping(string keys)
        {
            foreach (char key in keys)
            {
                char c = onValidateInput != null ? onValidateInput(text, text.Length, key) : key;
                if (c != '\0')
                {
                    text += c;
                }
            }
        }
    }
}
