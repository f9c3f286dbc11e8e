/*
 * Keeps one instance of each window type, looked up in the active scene on first request and
 * cached from then on. Show activates the window, runs Init before anything else on the first show
 * only, brings the window to the front of its siblings, and then runs OnShow and the OnWindowShown
 * listeners. Hide deactivates the window, runs OnHide and then shows any fallback given to
 * ShowWithFallback. Subclasses supply GetWindowType, which is the key they are cached under.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every window. A window is found in the scene by its type, also while it is hidden, and
/// is initialised once, when it is first shown and its children are active.
/// </summary>
public abstract class Window : MonoBehaviour
{
    /// <summary>
    /// Keyed by GetWindowType, which can differ from the T that Get was asked for.
    /// </summary>
    private static readonly Dictionary<Type, Window> Windows = new Dictionary<Type, Window>();

    public UnityEvent OnWindowShown = new UnityEvent();

    private bool _initialized;
    private Window _fallback;

    public bool IsShown { get; private set; }

    public static T Get<T>() where T : Window
    {
        // A cached window that has been destroyed compares equal to null in Unity, so it is
        // searched for again.
        if (!Windows.TryGetValue(typeof(T), out var window) || window == null)
        {
            window = null;
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                // Passing true also finds windows whose objects are inactive, which is how hidden
                // windows are found.
                window = root.GetComponentInChildren<T>(true);
                if (window != null) break;
            }

            if (window == null)
            {
                Debug.LogError("Window " + typeof(T).Name + " is not in the scene");
                return null;
            }

            Windows[window.GetWindowType()] = window;
        }

        return (T)window;
    }

    public static T Show<T>() where T : Window
    {
        var window = Get<T>();
        window.Show();
        return window;
    }

    public static T Show<T>(RectTransform container) where T : Window
    {
        var window = Get<T>();
        window.MoveToContainer(container);
        window.Show();
        return window;
    }

    public static void Hide<T>() where T : Window
    {
        var window = Get<T>();
        if (window != null && window.IsShown)
        {
            window.Hide();
        }
    }

    public virtual void Show()
    {
        // The object is activated before Init, so Init sees active children; SetAsLastSibling then
        // draws the window above its siblings.
        gameObject.SetActive(true);
        EnsureInit();
        transform.SetAsLastSibling();
        IsShown = true;
        OnShow();
        OnWindowShown.Invoke();
    }

    /// <summary>
    /// Shows this window; the fallback is shown again when this one is hidden.
    /// </summary>
    public void ShowWithFallback(Window fallback)
    {
        _fallback = fallback;
        Show();
    }

    public virtual void Hide()
    {
        IsShown = false;
        gameObject.SetActive(false);
        OnHide();

        // The fallback is taken and cleared before it is shown, so it is shown only once; a later
        // Hide after a plain Show shows no fallback.
        var fallback = _fallback;
        _fallback = null;
        if (fallback != null)
        {
            fallback.Show();
        }
    }

    public void MoveToContainer(RectTransform container)
    {
        // Passing false keeps the window's local layout instead of its world position.
        transform.SetParent(container, false);
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected abstract Type GetWindowType();

    /// <summary>
    /// Guards Init so that it runs only once per window instance, however often the window is
    /// shown.
    /// </summary>
    private void EnsureInit()
    {
        if (_initialized) return;
        _initialized = true;
        Init();
    }
}
