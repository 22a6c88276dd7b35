/*
 * Singleton helper over Unity touch input. It reports the position of the first touch, and reports
 * the Began, Moved and Ended phases only when exactly one finger is down.
 */
using UnityEngine;

namespace App.Common
{
    public sealed class MouseTouchController : Singleton<MouseTouchController>
    {
        public Vector3 GetTouchPosition()
        {
            return Input.GetTouch(0).position;
        }

        public bool GetTouchDown()
        {
            if(Input.touchCount == 1)
                return Input.GetTouch(0).phase == TouchPhase.Began;
            return false;
        }

        public bool GetTouchMoved()
        {
            if(Input.touchCount == 1)
                return Input.GetTouch(0).phase == TouchPhase.Moved;
            return false;
        }

        public bool GetTouchUp()
        {
            if(Input.touchCount == 1)
                return Input.GetTouch(0).phase == TouchPhase.Ended;
            return false;
        }

        int touchCounter;

        // DoubleTouchDown() DoubleTouch検知
        public void DoubleTouchDown()
        {
            // Adds one to touchCounter whenever GetTouchDown reports a single-finger Began at the
            // time of the call.
            if (GetTouchDown())
            {
                touchCounter++;
            }
        }
    }
}
