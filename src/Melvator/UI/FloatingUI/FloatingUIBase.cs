using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 농장 오브젝트 위에 떠 있는 UI 의 기본. 대상 오브젝트의 화면 위치를 UI 카메라 좌표로 옮겨 따라다닌다.
    /// </summary>
    public class FloatingUIBase : MonoBehaviour
    {
        /// <summary>
        /// 대상 위치에서 UI 좌표로 더하는 거리.
        /// </summary>
        protected Vector3 _posOffset;
        protected bool _isActive;
        protected GameObject _currentObject;
        private bool _updatePosition = true;

        public bool IsActive()
        {
            return _isActive;
        }

        public virtual void Show(GameObject obj)
        {
            _currentObject = obj;
            _isActive = true;
            gameObject.SetActive(true);
            UpdatePosition();
        }

        /// <summary>
        /// 대상이 차지한 칸의 윗변 위에 띄운다. 돌려 놓인 경우 가로 세로를 바꿔 센다.
        /// </summary>
        public void ShowByTopGrid(GameObject obj, int col, int row, bool isRotate)
        {
            int depth = isRotate ? col : row;
            _posOffset.y = 0.05f * (depth + 1);
            _currentObject = obj;
            _isActive = true;
            gameObject.SetActive(true);
            UpdatePosition();
        }

        public virtual void Hide()
        {
            OnHide();
            _isActive = false;
            gameObject.SetActive(false);
        }

        public virtual void OnHide()
        {
        }

        public void SetActivateUpdatePosition(bool flag)
        {
            _updatePosition = flag;
        }

        protected virtual void LateUpdate()
        {
            if (_isActive)
                UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (!_updatePosition || _currentObject == null || UnityUtils.MainCamera.Instance == null)
                return;

            transform.position = UnityUtils.MainCamera.Instance.WorldToUIPoint(_currentObject.transform.position) + _posOffset;
        }
    }
}
