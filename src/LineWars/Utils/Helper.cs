using UnityEngine;
using UnityEngine.EventSystems;

namespace LineWars.Utils
{
    public static class Helper
    {
        /// <summary>
        /// Maps value from the range from1..to1 onto from2..to2, e.g. 5 of 0..10 onto 0..100 gives
        /// 50. Values outside the first range map outside the second.
        /// </summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }

        /// <summary>
        /// A string hash that is the same in every process, unlike string.GetHashCode, so ids
        /// made from it can be saved and sent.
        /// </summary>
        public static int StableHash(this string text)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in text) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>
        /// True while the mouse pointer is over a UI object.
        /// </summary>
        public static bool isPointerOverGUI => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();

        public static bool IsPointerOverGUI(int fingerId)
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(fingerId);
        }

        public static bool IsPointerOverGUI()
        {
            return Input.touchCount > 0 && IsPointerOverGUI(Input.GetTouch(0).fingerId);
        }

        /// <summary>
        /// The same hue and saturation at the given HSV value (brightness); alpha is kept.
        /// </summary>
        public static Color SetValue(this Color color, float value)
        {
            Color.RGBToHSV(color, out var h, out var s, out _);
            var result = Color.HSVToRGB(h, s, value);
            result.a = color.a;
            return result;
        }

        public static void LogError(this string message)
        {
            Debug.LogError(message);
        }

        public static Vector3 SetZ(this Vector3 v, float z)
        {
            v.z = z;
            return v;
        }
    }
}
