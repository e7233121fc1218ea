// Stand-in for the EasyTouch input library (HedgehogTeam.EasyTouch): one touch, read from the
// stand-in Input's left mouse button once a frame by the engine loop. On_TouchStart fires in the
// frame the button goes down, On_TouchDown in the following frames while it is held, On_TouchUp
// in the frame it is released.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        /// <summary>
        /// Screen position of the touch, in pixels.
        /// </summary>
        public Vector2 position;
    }

    public class QuickBase : MonoBehaviour
    {
    }

    public static class EasyTouch
    {
        public delegate void TouchHandler(Gesture gesture);

        public static event TouchHandler On_TouchStart;
        public static event TouchHandler On_TouchDown;
        public static event TouchHandler On_TouchUp;

        internal static void Raise()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Send(On_TouchStart);
            }
            else if (Input.GetMouseButton(0))
            {
                Send(On_TouchDown);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Send(On_TouchUp);
            }
        }

        private static void Send(TouchHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            Gesture gesture = new Gesture();
            gesture.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            foreach (TouchHandler call in handler.GetInvocationList())
            {
                try
                {
                    call(gesture);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }
            }
        }
    }
}
