// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: UI components hold their state and
// draw nothing; the host delivers taps through the pointer handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public enum InputButton { Left, Right, Middle }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int pointerId;
        public int clickCount = 1;
        public bool dragging;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public InputButton button;
        public RaycastResult pointerCurrentRaycast;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector3 worldPosition;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        private void OnEnable() => current = this;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        /// <summary>
        /// Ignores the pointer id and reports only whether a tap came this frame, while Unity asks
        /// whether the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => Input.TappedThisFrame;
        public bool IsPointerOverGameObject(int pointerId) => Input.TappedThisFrame;
        /// <summary>
        /// Leaves the list empty, while Unity fills it with every hit under the pointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }

    public enum EventTriggerType { BeginDrag, EndDrag }

    /// <summary>Calls the scene's callbacks for the drag events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnBeginDrag(PointerEventData eventData) => Raise(EventTriggerType.BeginDrag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Raise(EventTriggerType.EndDrag, eventData);

        private void Raise(EventTriggerType id, BaseEventData data)
        {
            foreach (var entry in triggers)
            {
                if (entry.eventID == id) entry.callback.Invoke(data);
            }
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    /// <summary>No screen: a raycast hits nothing.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;

        public RectTransform rectTransform => transform as RectTransform;
        public virtual Material materialForRendering => material ??= new Material();
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>Fades at once: there are no frames to draw the fade in.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color = new Color(color.r, color.g, color.b, alpha);

        /// <summary>
        /// Sets color at once, alpha included, and ignores useAlpha; Unity tweens the
        /// CanvasRenderer's color over the duration and leaves color alone.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = targetColor;
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect;
        /// <summary>
        /// Does nothing, while Unity resizes the RectTransform to the sprite's size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        /// <summary>As in the engine, a CanvasGroup above that is not interactable turns the control off.</summary>
        public bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
                if (group != null && group.ignoreParentGroups) break;
            }
            return interactable && enabled;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // The pressed button is not checked, while Unity's Button reacts only to the left
            // button.
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] private float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Unlike the value setter, this skips the rounding for wholeNumbers, which Unity's
        /// SetValueWithoutNotify applies.
        /// </summary>
        public void SetValueWithoutNotify(float input) => m_Value = Mathf.Clamp(input, minValue, maxValue);
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        /// <summary>
        /// Plain fields: setting them moves no content and raises no onValueChanged, unlike Unity's
        /// ScrollRect.
        /// </summary>
        public Vector2 normalizedPosition { get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        public void StopMovement() { }
    }

}

namespace UnityEngine.Networking
{
    /// <summary>There is no network here: every request ends with a connection error.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError }

        public string url;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler = new DownloadHandler();

        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            isDone = true;
            result = Result.ConnectionError;
            error = "Cannot connect to destination host";
            var op = new UnityWebRequestAsyncOperation(this);
            op.Complete();
            return op;
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text => "";
        public byte[] data => new byte[0];
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri);
    }

    public static class DownloadHandlerAssetBundle
    {
        public static AssetBundle GetContent(UnityWebRequest www) => null;
    }
}

namespace UnityEngine
{
    /// <summary>There is no network here: the download ends at once with an error.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public string error => "Cannot connect to destination host";
        public string text => "";
        public byte[] bytes => new byte[0];
        public bool isDone => true;
        public override bool keepWaiting => false;
    }
}
