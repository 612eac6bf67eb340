// Stand-in for the BitBenderGames touch input package (not available here): written from its callers
// in this project. It turns the engine's touches into drag and pinch events.
using System;
using UnityEngine;

namespace BitBenderGames
{
    public class TouchInputController : MonoBehaviour
    {
        public static TouchInputController Instan;

        public event Action<Vector3> OnDragStart;
        public event Action<Vector3, Vector3, Vector3> OnDragUpdate;
        public event Action<Vector3, Vector3> OnDragStop;
        /// <summary>Pinch distances are in screen widths.</summary>
        public event Action<Vector3, float> OnPinchStart;
        public event Action<Vector3, float, float> OnPinchUpdate;
        public event Action OnPinchStop;
        public event Action OnFingerUp;

        private const float dragThreshold = 5;
        private bool down, dragging, pinching;
        private Vector3 dragStart, lastPosition;
        private float pinchStartDistance;

        void Awake()
        {
            Instan = this;
        }

        void Update()
        {
            if (Input.touchCount == 1 && !pinching)
            {
                Vector3 position = Input.GetTouch(0).position;
                if (!down)
                {
                    down = true;
                    dragStart = position;
                }
                else if (!dragging && (position - dragStart).magnitude > dragThreshold)
                {
                    dragging = true;
                    OnDragStart?.Invoke(dragStart);
                }
                if (dragging) OnDragUpdate?.Invoke(dragStart, position, Vector3.zero);
                lastPosition = position;
            }
            else if (Input.touchCount >= 2)
            {
                Vector3 a = Input.GetTouch(0).position, b = Input.GetTouch(1).position;
                Vector3 center = (a + b) / 2;
                float distance = (a - b).magnitude / Screen.width;
                if (dragging)
                {
                    dragging = false;
                    OnDragStop?.Invoke(lastPosition, Vector3.zero);
                }
                if (!pinching)
                {
                    pinching = down = true;
                    pinchStartDistance = distance;
                    OnPinchStart?.Invoke(center, distance);
                }
                else
                {
                    OnPinchUpdate?.Invoke(center, distance, pinchStartDistance);
                }
            }
            else if (Input.touchCount == 0 && down)
            {
                if (dragging) OnDragStop?.Invoke(lastPosition, Vector3.zero);
                if (pinching) OnPinchStop?.Invoke();
                down = dragging = pinching = false;
                OnFingerUp?.Invoke();
            }
        }
    }
}
