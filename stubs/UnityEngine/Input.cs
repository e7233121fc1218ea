// Stand-in for Unity's UnityEngine.Input and KeyCode. There is no device: the host or a test
// presses keys and mouse buttons through PressKey, SetMouseButton and mousePosition. A press or
// release made between frames is seen as "down"/"up" during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Printable keys carry their character code (so (KeyCode)10 is line feed); the others sit
    /// above 255.
    /// </summary>
    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        JoystickButton0 = 330
    }

    public static class Input
    {
        private const int k_Buttons = 3;

        private static readonly object m_Lock = new object();
        private static HashSet<KeyCode> m_KeysPressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> m_KeysDown = new HashSet<KeyCode>();
        private static bool[] m_Held = new bool[k_Buttons];
        private static bool[] m_Pressed = new bool[k_Buttons];
        private static bool[] m_Released = new bool[k_Buttons];
        private static bool[] m_Down = new bool[k_Buttons];
        private static bool[] m_Up = new bool[k_Buttons];
        private static bool[] m_HeldThisFrame = new bool[k_Buttons];

        /// <summary>
        /// Screen pixels, origin at the bottom left; set by the host.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return m_KeysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return m_Down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return m_Up[button];
        }

        public static bool GetMouseButton(int button)
        {
            return m_HeldThisFrame[button];
        }

        /// <summary>
        /// Host side: the key goes down (and up again) in the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            lock (m_Lock)
            {
                m_KeysPressed.Add(key);
            }
        }

        /// <summary>
        /// Host side: holds (true) or releases (false) a mouse button; 0 is the left one.
        /// </summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            lock (m_Lock)
            {
                if (m_Held[button] == pressed)
                {
                    return;
                }
                m_Held[button] = pressed;
                if (pressed)
                {
                    m_Pressed[button] = true;
                }
                else
                {
                    m_Released[button] = true;
                }
            }
        }

        internal static void BeginFrame()
        {
            lock (m_Lock)
            {
                m_KeysDown = m_KeysPressed;
                m_KeysPressed = new HashSet<KeyCode>();
                for (int i = 0; i < k_Buttons; i++)
                {
                    m_Down[i] = m_Pressed[i];
                    m_Up[i] = m_Released[i];
                    m_HeldThisFrame[i] = m_Held[i];
                    m_Pressed[i] = false;
                    m_Released[i] = false;
                }
            }
        }

        internal static void EndFrame()
        {
            m_KeysDown.Clear();
            for (int i = 0; i < k_Buttons; i++)
            {
                m_Down[i] = false;
                m_Up[i] = false;
            }
        }

        internal static void Reset()
        {
            lock (m_Lock)
            {
                m_KeysPressed.Clear();
                for (int i = 0; i < k_Buttons; i++)
                {
                    m_Held[i] = false;
                    m_Pressed[i] = false;
                    m_Released[i] = false;
                    m_HeldThisFrame[i] = false;
                }
                EndFrame();
                mousePosition = default(Vector3);
            }
        }
    }
}
