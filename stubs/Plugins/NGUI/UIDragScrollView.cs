// Stand-in for NGUI's UIDragScrollView: lets drags on its object scroll the view it lies in; there are no drags here.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
