/*
 * Plays the clip assigned to the Animation component on the same GameObject each time Click is
 * called.
 */
using UnityEngine;

namespace LineWars.Meta
{
    public class Finger : MonoBehaviour
    {
        private Animation _anim;

        private void Awake()
        {
            _anim = GetComponent<Animation>();
        }

        public void Click()
        {
            _anim.Play(_anim.clip.name);
        }
    }
}
