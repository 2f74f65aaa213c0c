/*
 * A radial menu button that the player drags from the floating menu onto farm objects. Pressing it
 * holds the camera, marks it selected, and either plays its tweens with an optional material
 * tooltip or, when disabled, shows the required user level. While dragging, the button follows the
 * pointer and a raycast picks the object under it, first from floating UI slots and then from the
 * world by WorldHitPriority. The target receives OnMenuDragOver, OnMenuDragOut and OnMenuDragEnd
 * messages carrying ItemId, and releasing frees the camera.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UnityUtils;

namespace Melvator.UI.FloatingUI {
    public class FloatingMenuItem : MonoBehaviour {
        public UISprite icon;
        public UISprite arrow;
        public UILabel labelCount;
        public bool useTooltip;
        public bool showCount;
        public int requiredUserLevel;

        /// <summary>
        /// The object last reported as hovered, cleared on press; it decides when drag-out and
        /// drag-end messages are sent.
        /// </summary>
        private GameObject _prevObject;
        private bool _isEnable;
        private string objectId;
        private UITweener[] tweens;
        private string itemId;

        /// <summary>
        /// A disabled button is tinted gray and its arrow hidden, and OnDrag and OnDragEnd do
        /// nothing for it.
        /// </summary>
        public bool IsEnable {
            get {
                return _isEnable;
            }
            set {
                _isEnable = value;

                if (value)
                    icon.color = Color.white;
                else
                    icon.color = Color.gray;

                arrow.gameObject.SetActive(value);
            }
        }

        public string ItemId {
            get {
                return itemId;
            }
            set {
                // Setting the id also swaps the icon and refreshes the count label, so it must be
                // set after the labels are wired.
                UIHelper.SetItemIcon(icon, value, 0.9f, false);
                itemId = value;
                RefreshCount();
            }
        }

        /// <summary>
        /// Lowers the shown count by one by parsing the current label text, without asking the user
        /// data.
        /// </summary>
        public void DecreaseCount() {
            var count = int.Parse(labelCount.text);
            labelCount.text = (count - 1).ToString();
        }

        /// <summary>
        /// A count is shown only for vegetables, livestock feed and logging items and only when
        /// showCount is set; an unknown id hides the label.
        /// </summary>
        public void RefreshCount() {
            ItemData item;
            ConstData.Instance.Item.TryGetValue(ItemId, out item);

            if (item != null) {
                var isCountable = item.Type == Types.ItemType.Vegetable ||
                    item.Type == Types.ItemType.LivestockFeed ||
                    item.Type == Types.ItemType.Logging;

                labelCount.gameObject.SetActive(isCountable && showCount);
                if (isCountable && showCount)
                    labelCount.text = User.Instance.GetItemCount(ItemId).ToString();
            } else {
                labelCount.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rewinds and stops every child tween; tweens is filled in Awake, which must have run
        /// first.
        /// </summary>
        public void Init() {
            foreach (var tween in tweens) {
                tween.ResetToBeginning();
                tween.enabled = false;
            }
        }

        private void Awake() {
            // Passing true includes inactive children, so tweens on hidden parts are reset too.
            tweens = GetComponentsInChildren<UITweener>(true);
        }

        private void OnPress(bool state) {
            if (state) {
                _prevObject = null;
                arrow.gameObject.SetActive(false);
                // The camera is held on press and released on release, so the map does not pan
                // while the button is dragged.
                MainCamera.Instance.Hold();

                if (IsEnable) {
                    FloatingUI.Instance.menu.OnItemSelected(gameObject);

                    if (useTooltip)
                        FloatingUI.Instance.tooltip.ShowMaterials(gameObject, ItemId, objectId);

                    foreach (var tween in tweens) {
                        tween.ResetToBeginning();
                        tween.PlayForward();
                    }
                } else if (requiredUserLevel > 0) {
                    // A disabled button shows the level requirement only when requiredUserLevel is
                    // above zero.
                    var desc = L.Format("Tooltip.RequireUserLevel", requiredUserLevel);
                    FloatingUI.Instance.tooltip.ShowText(gameObject, string.Empty, desc);
                }

                FloatingUI.Instance.progress.Hide();
            } else {
                MainCamera.Instance.Release();
                arrow.gameObject.SetActive(IsEnable);

                // On release the whole menu comes back while a floating slot is active; otherwise
                // an enabled button closes the menu.
                if (FloatingUI.Instance.slot.IsActive())
                    FloatingUI.Instance.menu.ShowAllItems();
                else if (IsEnable)
                    FloatingUI.Instance.menu.Hide();
            }
        }

        private void OnDrag(Vector2 delta) {
            if (!IsEnable)
                return;

            // The button is moved to the pointer through the UI camera that is handling the
            // current event.
            transform.position = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);

            var hoverObject = GetHoverObject();
            // The previous target gets a drag-out message when the pointer leaves it.
            // Over-messages are sent only when the target changes, not on every frame.
            if (_prevObject != null && _prevObject != hoverObject)
                _prevObject.SendMessage("OnMenuDragOut", ItemId, SendMessageOptions.DontRequireReceiver);

            if (_prevObject == hoverObject)
                return;

            _prevObject = hoverObject;

            if (hoverObject == null)
                return;

            hoverObject.SendMessage("OnMenuDragOver", ItemId, SendMessageOptions.DontRequireReceiver);
        }

        private void OnDragEnd() {
            if (!IsEnable)
                return;

            // Releasing over nothing sends no message.
            if (_prevObject == null)
                return;

            _prevObject.SendMessage("OnMenuDragEnd", ItemId, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// UI hits come first: any hit inside a FloatingSlot yields that slot's owner, and a later
        /// hit replaces an earlier one. Only when none is found are world objects hit through the
        /// main camera.
        /// </summary>
        private GameObject GetHoverObject() {
            GameObject hoverObject = null;

            var hits = Physics.RaycastAll(UICamera.currentCamera.ScreenPointToRay(Input.mousePosition));
            foreach (var hit in hits) {
                if (hit.collider == null)
                    continue;

                var floatingSlot = hit.collider.gameObject.GetComponentInParent<FloatingSlot>();
                if (null != floatingSlot)
                    hoverObject = floatingSlot.GetOwner();
            }

            if (null == hoverObject) {
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                hits = Physics.RaycastAll(ray);

                if (hits.Length > 0) {
                    for (var i = 0; i < hits.Length; i++) {
                        var hitObject = hits[i].collider.gameObject;

                        // The first world hit starts as the target. A later hit replaces it only
                        // when both objects have WorldHitPriority and the later value is higher;
                        // hits without the component never replace it.
                        if (i == 0) {
                            hoverObject = hitObject;
                        } else {
                            var currentPriority = hoverObject.GetComponent<WorldHitPriority>();
                            var hitPriority = hitObject.GetComponent<WorldHitPriority>();

                            if (null != currentPriority && null != hitPriority && currentPriority.value < hitPriority.value)
                                hoverObject = hitObject;
                        }
                    }
                }
            }

            return hoverObject;
        }

        /// <summary>
        /// Stored for the material tooltip, which is shown with this id on press.
        /// </summary>
        public void SetObjectId(string objectId) {
            this.objectId = objectId;
        }

        /// <summary>
        /// Sets the count label's tween start offset for radial positions 0 to 4; any other index
        /// leaves the previous offset.
        /// </summary>
        public void ItemCountLabel(int index) {
            var tweenPosition = labelCount.GetComponent<TweenPosition>();

            switch (index) {
            case 0:
                tweenPosition.from.x = -33f;
                tweenPosition.from.y = -46f;
                break;
            case 1:
                tweenPosition.from.x = -44f;
                tweenPosition.from.y = -20f;
                break;
            case 2:
                tweenPosition.from.x = -37f;
                tweenPosition.from.y = 20f;
                break;
            case 3:
                tweenPosition.from.x = -42f;
                tweenPosition.from.y = 37f;
                break;
            case 4:
                tweenPosition.from.x = -10f;
                tweenPosition.from.y = 57f;
                break;
            }
        }
    }
}
