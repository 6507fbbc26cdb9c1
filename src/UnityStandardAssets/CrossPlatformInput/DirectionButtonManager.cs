using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class DirectionButtonManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler // A controller gameobject (visible or invisible) is required for the crossplatforminput to read input from this control
    {

        public string horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input

        CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;

        /// <summary>
        /// The axis is registered on every enable and removed on disable, so it exists only while
        /// the object is active.
        /// </summary>
        void OnEnable()
        {
            CreateVirtualAxes();
        }

        void CreateVirtualAxes()
        {
            m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
        }

        void OnDisable()
        {
            m_HorizontalVirtualAxis.Remove();
        }

        /// <summary>
        /// Sets the axis value directly; it stays until the next call or disable.
        /// </summary>
        public void UpdateHorizontalAxes(float value)
        {
            m_HorizontalVirtualAxis.Update(value);
        }

        /// <summary>
        /// Pointer events change nothing; the axis moves only through UpdateHorizontalAxes.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
        }


        public void OnPointerUp(PointerEventData data)
        {
        }

        public void OnPointerDown(PointerEventData data) { }

    }
}
