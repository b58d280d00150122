/*
 * Makes a UI element follow the pointer by adding each drag event's delta to its anchored
 * position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SoftMasking.Samples
{
    [RequireComponent(typeof(RectTransform))]
    public class Draggable : UIBehaviour, IDragHandler
    {
        /// <summary>
        /// Cached in Awake; RequireComponent guarantees one exists.
        /// </summary>
        private RectTransform _rectTransform;
        
        protected override void Awake()
        {
            base.Awake();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void OnDrag(PointerEventData eventData)
        {
            _rectTransform.anchoredPosition += eventData.delta;
        }
    }
}
