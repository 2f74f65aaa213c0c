// Stand-in for NGUI's UILabel: a widget that keeps its text and the look it is drawn with.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    [SerializeField] string mText = "";

    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public int fontSize = 16;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public Font trueTypeFont;

    public string text { get { return mText; } set { mText = value ?? ""; } }
}
