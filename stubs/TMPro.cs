// Stand-in for the TextMesh Pro package (TMPro): text, input field and dropdown classes holding their
// state, no rendering. Value setters fire onValueChanged only when the value really changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string textField = "";
        public virtual string text { get => textField; set => textField = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string textField = "";
        ContentType type;
        OnChangeEvent changed = new();

        /// <summary>The label that shows the text (asterisks for Password and Pin).</summary>
        public TMP_Text textComponent { get; set; }

        /// <summary>Setting a different text updates the label and fires onValueChanged.</summary>
        public string text { get => textField; set => SetText(value, true); }
        void SetText(string input, bool notify)
        {
            input ??= "";
            if (textField == input) return;
            textField = input;
            ForceLabelUpdate();
            if (notify) changed.Invoke(textField);
        }

        public ContentType contentType { get => type; set => type = value; }

        public void ForceLabelUpdate()
        {
            if (textComponent == null) return;
            bool hidden = type == ContentType.Password || type == ContentType.Pin;
            textComponent.text = hidden ? new string('*', textField.Length) : textField;
        }
    }

    /// <summary>The text-mesh dropdown: the same options, value and event as the UI dropdown.</summary>
    public class TMP_Dropdown : UnityEngine.UI.Dropdown { }
}
