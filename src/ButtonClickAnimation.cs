/*
 * Gives a UI element a press effect: pointer down shrinks the target to a fraction of the scale
 * captured in Awake, and pointer up or leaving the element plays a bounce curve back to that
 * scale. The _pressed flag links the three pointer handlers, so a bounce starts only after a press
 * that began on this element.
 */
using System.Collections;
using LineWars.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField]
    Transform _animatedTransform;

    [SerializeField]
    float _scaleDownFactor = 0.9f;

    [SerializeField]
    CurveContainer _bounceCurve;

    Vector3 _originalScale;
    bool _pressed;

    void OnValidate()
    {
        if (_animatedTransform == null)
            _animatedTransform = transform;
    }

    void Awake()
    {
        // Captured once, so every shrink and bounce works from the startup scale rather than from
        // a value caught mid-animation.
        _originalScale = _animatedTransform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A bounce still running would overwrite the pressed scale.
        StopAllCoroutines();
        _animatedTransform.localScale = _originalScale * _scaleDownFactor;
        _pressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_pressed)
            return;
        StartCoroutine(BounceBack());
        _pressed = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_pressed)
            return;
        StartCoroutine(BounceBack());
        _pressed = false;
    }

    void OnDisable()
    {
        if (_animatedTransform)
            _animatedTransform.localScale = _originalScale;
    }

    IEnumerator BounceBack()
    {
        var t = 0f;
        while (t <= 1f)
        {
            _animatedTransform.localScale = _originalScale * _bounceCurve.Evaluate(t);
            // Dividing by 0.2 makes t reach 1 after about 0.2 seconds of real time, whatever
            // Time.timeScale is.
            t += Time.unscaledDeltaTime / 0.2f;
            yield return null;
        }

        // The last sampled t can fall short of 1, so the exact original scale is set once the loop
        // ends.
        _animatedTransform.localScale = _originalScale;
    }
}
