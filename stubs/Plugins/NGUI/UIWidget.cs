// Stand-in for NGUI's UIWidget: the base of every drawn element; it keeps its color, size, depth and pivot.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected Material mMat;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public bool autoResizeBoxCollider;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public virtual Material material { get { return mMat; } set { mMat = value; } }
    /// The texture drawn: the material's, unless the widget keeps one of its own.
    public virtual Texture mainTexture
    {
        get { return mMat != null ? mMat.mainTexture : null; }
        set { if (mMat != null) mMat.mainTexture = value; }
    }

    /// Where the widget's own position sits in its rectangle: (0,0) bottom left, (1,1) top right.
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    /// Snaps the widget's position to whole pixels.
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
    }
}
