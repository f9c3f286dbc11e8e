// Stand-in for the engine's attributes and its rendering, audio-less and physics components: they
// hold their state and draw nothing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] Types;
        public RequireComponent(Type type) { Types = new[] {type}; }
        public RequireComponent(Type type, Type type2) { Types = new[] {type, type2}; }
    }

    /// <summary>Blank art: a sprite is only its name.</summary>
    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _values = new System.Collections.Generic.Dictionary<string, float>();

        public Material(Material source) { if (source != null) _values = new System.Collections.Generic.Dictionary<string, float>(source._values); }
        public Material() { }
        public Color color { get; set; } = Color.white;
        public void SetInt(string name, int value) => _values[name] = value;
        public int GetInt(string name) => _values.TryGetValue(name, out var v) ? (int)v : 0;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out var v) ? v : 0f;
    }

    public class TextAsset : Object
    {
        public string text = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public void Clear() { }
    }

    /// <summary>Sorting layers by name; each new name gets the next id.</summary>
    public static class SortingLayer
    {
        private static readonly System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string> {"Default"};

        public static int NameToID(string name)
        {
            // An unknown name is added here with the next id. In Unity, sorting layers come only
            // from the project settings, and NameToID adds none.
            if (!Names.Contains(name)) Names.Add(name);
            return Names.IndexOf(name);
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class Collider2D : Behaviour { }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>
        /// Parameters and states are ignored in this stub; Unity's Animator drives its controller
        /// with them.
        /// </summary>
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
        public void Play(string stateName) { }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool isPlaying => false;
        /// <summary>
        /// Here Play does nothing and still returns true, and isPlaying stays false. In Unity, Play
        /// starts the clip and returns false when there is no clip to play.
        /// </summary>
        public bool Play() => true;
        public bool Play(string animation) => true;
        public void Stop() { }
    }

    /// <summary>No particles are drawn; Play and Stop only track the state.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float aspect => (float)Screen.width / Screen.height;
        public Color backgroundColor;

        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// These return the point unchanged, whereas Unity converts between screen, viewport and
        /// world space through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ViewportToWorldPoint(Vector3 p) => p;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public int sortingLayerID;
        public bool overrideSorting;
        public RenderMode renderMode;
        public Camera worldCamera;
        public float scaleFactor = 1f;
        public string sortingLayerName = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>No bundles are downloaded here.</summary>
    public class AssetBundle : Object
    {
        /// <summary>
        /// Always null in this stub; Unity returns the named asset from the bundle.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
