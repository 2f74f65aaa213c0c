// Stand-in for NGUI's UIRoot: the top of the UI hierarchy, with the virtual screen size it scales to.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualWidth = 1280;
}
