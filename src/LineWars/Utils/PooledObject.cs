/*
 * Base for objects held by Pool: it keeps the isActive flag in step with the GameObject's active
 * state through SetActive, and gives the pool hooks to call on creation, pick, prepare and reset.
 * The self-referencing T constraint lets Object return the concrete subclass type.
 */
using UnityEngine;

namespace LineWars.Utils
{
    public abstract class PooledObject<T> : MonoBehaviour where T : PooledObject<T>
    {
        bool m_isActive = true;
        public virtual bool isVisible => true;
        public bool isActive => m_isActive;

        public abstract T Object { get; }

        public virtual void Init()
        {
        }

        public virtual void Pick() => SetActive(true);

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
            m_isActive = active;
        }

        /// <summary>
        /// By default an object is ready for reuse simply when it is inactive; subclasses may
        /// override this.
        /// </summary>
        public virtual bool IsReadyToPick() => !isActive;

        public virtual void Prepare()
        {
        }

        public virtual void ResetObject() => SetActive(false);
    }
}
