// Stand-in for NGUI's UIToggledObjects: the objects it activates show while the toggle beside it is on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();

    void Awake()
    {
        var toggle = GetComponent<UIToggle>();
        EventDelegate.Add(toggle.onChange, () => { foreach (var go in activate) go.SetActive(toggle.value); });
    }
}
