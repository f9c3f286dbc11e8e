/*
 * Makes an image blink endlessly while enabled: it starts fully transparent, then alternates
 * half-second cross-fades to opaque and back, unaffected by time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    [RequireComponent(typeof(Image))]
    public class AlphaBlinker : MonoBehaviour
    {
        private Image _img;

        private bool _faded;
        
        private void OnEnable()
        {
            _img = GetComponent<Image>();
            _faded = true;
            
            _img.CrossFadeAlpha(0f,0f, true);
            StartCoroutine(Fading());
        }

        private IEnumerator Fading()
        {
            _img.CrossFadeAlpha(_faded ? 1 : 0,0.5f, true);
            yield return new WaitForSecondsRealtime(0.5f);
            _faded = !_faded;
            StartCoroutine(Fading());
        }
    }
}
