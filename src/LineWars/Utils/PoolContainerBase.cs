/*
 * Non-generic base, so one list can initialise and clean up containers of any element type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LineWars.Utils
{
    public abstract class PoolContainerBase : ScriptableObject
    {
        public abstract IEnumerable<GameObject> GetObjects();

        public abstract void Init();
    }
}
