// Stand-in for UnityEngine.UI.InputField: keeps its text and focus; the end-edit event and the validator are the game's hooks.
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
    }
}
