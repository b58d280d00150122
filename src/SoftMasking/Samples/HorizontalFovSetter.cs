/*
 * Holds a camera to a fixed horizontal field of view by recomputing the vertical one every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SoftMasking.Samples
{
    [RequireComponent(typeof(Camera))]
    public class HorizontalFovSetter : MonoBehaviour
    {
        public float horizontalFov;
        private Camera _camera;

        public void Awake()
        {
            _camera = GetComponent<Camera>();
        }

        public void Update()
        {
            // For example, 90 at a 16:9 aspect gives about 50.6.
            _camera.fieldOfView = horizontalFov / _camera.aspect;
        }
    }
}
