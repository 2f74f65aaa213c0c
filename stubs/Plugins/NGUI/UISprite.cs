// Stand-in for NGUI's UISprite: a widget that shows a sprite of an atlas by name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    // The atlas is an asset that the art supplies, not a child to fill in, so it is not serialized here.
    UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}
