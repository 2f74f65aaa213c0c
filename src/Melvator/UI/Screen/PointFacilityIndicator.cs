/*
 * Places a bouncing pointer icon over a facility and destroys it at the next press of the primary
 * mouse button or touch. ShowInUI points at a facility's item in a scrolling shop list. Init
 * follows a world object on screen while the camera moves, then bounces in place. Show bounces
 * relative to a given transform. Each entry point starts DestroyIndicator, and every bounce runs
 * 25 units above and below the local position where the pointer finally settles.
 */
using UnityEngine;
using System.Collections;

namespace Melvator.UI.Screen
{
  public class PointFacilityIndicator : MonoBehaviour
  {
    public GameObject Icon;

    private GameObject target;
    private TweenPosition tween;
    /// <summary>
    /// World-space lifts above the target: normal targets get 1.7 and field targets get 1.2. The UI
    /// offset is added to a list item's position instead.
    /// </summary>
    private Vector3 normalPositionOffset = new Vector3(0.0f, 1.7f, 0.0f);
    private Vector3 uiPositionOffset = new Vector3(0.0f, 0.5f, 0.0f);
    private Vector3 fieldPositionOffset = new Vector3(0.0f, 1.2f, 0.0f);
    private Vector3 positionOffset = Vector3.zero;
    private float cameraMoveDuration;
    /// <summary>
    /// Seconds spent following the target; Init's tracking ends once it reaches cameraMoveDuration.
    /// </summary>
    private float waitCamera;

    public void Awake()
    {
      this.tween = GetComponent<TweenPosition>();
      // Icon stays hidden until a mode has placed the pointer, so it never flashes at a stale
      // position.
      this.Icon.SetActive(false);
    }

    public void ShowInUI(string facilityId, ScrollList list)
    {
      StartCoroutine(ShowInUICoroutine(facilityId, list));
    }
    private IEnumerator ShowInUICoroutine(string facilityId, ScrollList list)
    {
      FarmBottomUI bottom = FarmUI.Instance.bottom;
      // The facility's position in the shop's item list is also its index in the scroll list and
      // in the item's object name.
      int index = bottom.shop.items.IndexOf(facilityId);
      list.MoveToIndex(index);
      list.scrollView.UpdatePosition();
      // Gives the scroll view 0.3 seconds to settle before the item's position is read.
      yield return new WaitForSeconds(0.3f);

      Icon.SetActive(true);

      Transform target = list.scrollView.transform.Find(string.Format("item index:{0}", index));

      this.transform.position = target.position + uiPositionOffset;
      // Bounce bounds are taken after positioning, so the tween runs around the item rather than
      // the old spot.
      tween.from = new Vector3(this.transform.localPosition.x, (this.transform.localPosition.y + 25f), this.transform.localPosition.z);
      tween.to = new Vector3(this.transform.localPosition.x, (this.transform.localPosition.y - 25f), this.transform.localPosition.z);
      tween.PlayForward();

      StartCoroutine(this.DestroyIndicator());
    }

    public void Init(GameObject target, float cameraMoveDuration, bool isField)
    {
      this.target = target;
      this.cameraMoveDuration = cameraMoveDuration;
      this.positionOffset = (isField) ? fieldPositionOffset : normalPositionOffset;

      StartCoroutine(this.DestroyIndicator());
      StartCoroutine(this.SetIndicator());
    }

    private IEnumerator SetIndicator()
    {
      while (true)
      {
        // If the tracked object is destroyed or hidden, the pointer removes itself instead of
        // pointing at nothing.
        if (null == target || !target.activeSelf)
        {
          GameObject.Destroy(this.gameObject);
          yield break;
        }
        Vector3 pos = target.transform.position + this.positionOffset;
        // Projects the offset world position into UI space each frame, so the pointer follows the
        // target while the camera moves.
        pos = UnityUtils.MainCamera.Instance.WorldToUIPoint(pos);
        this.transform.position = pos;
        waitCamera += Time.deltaTime;

        if (waitCamera < cameraMoveDuration)
          yield return null;
        else
          break;
      }

      // The bounce starts only after tracking ends and is anchored at the last tracked position.
      Icon.SetActive(true);

      tween.from = new Vector3(this.transform.localPosition.x, (this.transform.localPosition.y + 25f), this.transform.localPosition.z);
      tween.to = new Vector3(this.transform.localPosition.x, (this.transform.localPosition.y - 25f), this.transform.localPosition.z);
      tween.PlayForward();
    }

    /// <summary>
    /// Polls every frame and destroys the pointer on the first frame the primary button is held.
    /// </summary>
    private IEnumerator DestroyIndicator()
    {
      while (true)
      {
        if (Input.GetMouseButton(0))
          break;

        yield return null;
      }

      GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// from and to are offsets added to the target's local position rather than absolute positions.
    /// </summary>
    public void Show(Transform target, Vector3 from, Vector3 to)
    {
      StartCoroutine(this.DestroyIndicator());
      Icon.SetActive(true);
      tween.from = target.localPosition + from;
      tween.to = target.localPosition + to;
      tween.PlayForward();
    }
  }
}
