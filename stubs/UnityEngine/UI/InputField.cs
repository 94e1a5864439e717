// Stand-in for Unity's UnityEngine.UI.InputField (engine not available here).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Its text, cut to characterLimit; setting a different text calls onValueChanged and shows it in
    /// textComponent. The host's type command sets the text and then calls onEndEdit.
    /// </summary>
    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public Graphic placeholder { get; set; }
        public Text textComponent { get; set; }
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set { Set(value, true); }
        }

        public void SetTextWithoutNotify(string input) { Set(input, false); }

        private void Set(string value, bool notify)
        {
            value = value ?? "";
            // Only characterLimit is applied. Unity also drops characters that the contentType
            // does not allow, such as letters in an IntegerNumber field.
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', value.Length) : value;
            if (placeholder != null) placeholder.enabled = value.Length == 0;
            if (notify) m_OnValueChanged.Invoke(m_Text);
        }

        public void ActivateInputField() { isFocused = IsActive() && IsInteractable(); }
        public void DeactivateInputField() { isFocused = false; }
        public override void Select() { ActivateInputField(); }
    }
}
