using UnityEngine;

namespace LineWars.View
{
    /// <summary>
    /// An object the input system drags and then returns to OriginalPosition.
    /// </summary>
    public interface IDragable
    {
        Transform transform { get; }
        GameObject gameObject { get; }
        Vector3 OriginalPosition { get; set; }
    }
}
