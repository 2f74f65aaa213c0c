// Stand-in for the WebViewObject web view plug-in: there is no browser here, so it loads and shows nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public void Init(Action<string> cb)
    {
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
    }

    public void LoadURL(string url)
    {
    }

    public void EvaluateJS(string js)
    {
    }
}
