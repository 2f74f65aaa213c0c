/*
 * Packs the Texture2D entries of a texture list into one texture with Unity's PackTextures, then
 * wraps it in an NGUI atlas whose sprites take their names from the source textures. Entries that
 * are not Texture2D are dropped before packing, so sprite i, icon i and rect i all refer to the
 * same image.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI
{
    /// <summary>
    /// 로그인 때 받은 장식 아이콘들을 한 장의 텍스처에 모아 NGUI 아틀라스로 만든다.
    /// 스프라이트 이름은 아이콘 텍스처의 이름("Facility.{id}")이다.
    /// </summary>
    public static class DynamicAtlasMaker
    {
        private const int Padding = 2;
        private const int MaxSize = 2048;

        public static UIAtlas CreateDecoAtlas(List<Texture> textures)
        {
            List<Texture2D> icons = new List<Texture2D>();
            foreach (Texture texture in textures)
            {
                Texture2D icon = texture as Texture2D;
                if (icon != null)
                {
                    icons.Add(icon);
                }
            }

            Texture2D packed = new Texture2D(1, 1);
            // PackTextures enlarges the 1x1 texture, keeps 2 pixels between icons, limits the size
            // to 2048 and returns one rect per input in normalized 0..1 UV space.
            Rect[] rects = packed.PackTextures(icons.ToArray(), Padding, MaxSize);

            List<UISpriteData> sprites = new List<UISpriteData>();
            for (int i = 0; i < icons.Count; i++)
            {
                UISpriteData sprite = new UISpriteData();
                sprite.name = icons[i].name;
                sprite.x = Mathf.RoundToInt(rects[i].x * packed.width);
                // UV y starts at the bottom while NGUI sprite y starts at the top, so it is
                // flipped; for example, yMax 0.75 on a 512-high texture gives y = 0.25 * 512 =
                // 128.
                sprite.y = Mathf.RoundToInt((1f - rects[i].yMax) * packed.height);
                sprite.width = Mathf.RoundToInt(rects[i].width * packed.width);
                sprite.height = Mathf.RoundToInt(rects[i].height * packed.height);
                sprites.Add(sprite);
            }

            GameObject go = new GameObject("DecoAtlas");
            UIAtlas atlas = go.AddComponent<UIAtlas>();
            Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
            material.mainTexture = packed;
            atlas.spriteMaterial = material;
            atlas.spriteList = sprites;
            return atlas;
        }
    }
}
