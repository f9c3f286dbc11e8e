/*
 * Base asset for effects that need Init and can play at a position, optionally rotated and
 * flipped.
 */
using UnityEngine;

namespace LineWars.View
{
    public abstract class Effect : ScriptableObject
    {
        public abstract void Init();
        public abstract void Play(Vector3 position, bool flip = false);
        public abstract void Play(Vector3 position, Vector3 euler, bool flip = false);
    }
}
