// Stand-in for NGUI's UIBasicSprite: the base of sprites and textures, with their flip.
public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Flip flip = Flip.Nothing;
}
