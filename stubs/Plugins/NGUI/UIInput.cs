// Stand-in for NGUI's UIInput: a text field that keeps its value, writes it on its label and runs onChange when it changes, and onSubmit when it is submitted.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    /// Longest text the field takes; 0 for no limit.
    public int characterLimit;
    /// The label that shows the text.
    public UILabel label;

    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";

    /// The text shown while the field is empty.
    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; } }

    public string value
    {
        get { return mValue; }
        set
        {
            string text = value ?? "";
            if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
            if (mValue == text) return;
            mValue = text;
            if (label != null) label.text = text;
            EventDelegate.Execute(onChange);
        }
    }

    /// Submits the current text, as the Return key does.
    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
