// Stand-in for NGUI's UIToggle: a checkbox or tab that flips its value on a click and runs onChange when it changes.
// Toggles of one group other than 0 are tabs: turning one on turns the others of its group off, and a click leaves the one that is on as it is.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int group;

    [SerializeField] bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set { if (group == 0 || value) Set(value); }
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        if (group != 0 && state)
            foreach (UIToggle other in list.ToArray())
                if (other != this && other != null && other.group == group) other.Set(false);
        mIsActive = state;
        EventDelegate.Execute(onChange);
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void OnClick()
    {
        if (enabled) value = !value;
    }
}
