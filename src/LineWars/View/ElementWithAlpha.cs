/*
 * Wraps a colour setter so that alpha and brightness can be changed separately, with each change
 * pushed through the callback.
 */
using UnityEngine;
using System;

namespace LineWars.View
{
    public class ElementWithAlpha
    {
        private readonly Action<Color> _callback;
        private Color _color;
        public readonly Color Color;

        public ElementWithAlpha(Color color, Action<Color> callback)
        {
            _callback = callback;
            Color = color;
            _color = color;
        }

        public void SetAlpha(float a)
        {
            _color.a = a;
            _callback(_color);
        }

        public void SetValue(float value)
        {
            float h, s, v;
            // Hue and saturation always come from the original Color and alpha from the current
            // one: red (1,0,0) at value 0.5 gives (0.5,0,0) with its alpha kept.
            Color.RGBToHSV(Color, out h, out s, out v);

            v = value;

            var alpha = _color.a;
            _color = Color.HSVToRGB(h, s, v);
            _color.a = alpha;
            _callback(_color);
        }
    }
}
