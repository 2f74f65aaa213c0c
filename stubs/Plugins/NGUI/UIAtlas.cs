// Stand-in for NGUI's UIAtlas: a set of sprites on one texture; the art is not here, so it only stands for the atlas that sprites name.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}
