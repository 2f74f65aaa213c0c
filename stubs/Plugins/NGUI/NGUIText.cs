// Stand-in for NGUI's NGUIText: only the label alignment it names.
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}
