// Stand-in for NGUI's UISpriteData: where one sprite lies on its atlas's texture, in pixels.
public class UISpriteData
{
    public string name;
    public int x;
    public int y;
    public int width;
    public int height;
}
