// Stand-in for the Unity engine: RectTransform, Canvas and the UI components (UnityEngine.UI).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A UI rectangle inside its parent's; with centred anchors and parent pivot, anchoredPosition is localPosition x/y.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>The pivot's place relative to the anchors' reference point in the parent rectangle.</summary>
        public Vector2 anchoredPosition
        {
            get { Vector2 a = AnchorPoint(); return new Vector2(localPosition.x - a.x, localPosition.y - a.y); }
            set { Vector2 a = AnchorPoint(); localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }
        Vector2 AnchorPoint()
        {
            if (parent is not RectTransform p) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
        }

        /// <summary>Size from the anchors' span of the parent rectangle plus sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parent is RectTransform p ? Size(p.rect) : Vector2.zero;
                float w = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        static Vector2 Size(Rect r) => new Vector2(r.width, r.height);

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>Lays out every active layout group now.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (UI.LayoutGroup g in FindObjectsOfType<UI.LayoutGroup>()) g.Arrange();
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string value = string.Empty;
        public string text { get => value; set => this.value = value ?? string.Empty; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>The host clicks a button by invoking onClick.</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string value = string.Empty;

        /// <summary>A new value raises onValueChanged, as typing does.</summary>
        public string text
        {
            get => value;
            set
            {
                value ??= string.Empty;
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>Drags move the content; when let go it eases back inside the view. Content anchored at the top: anchoredPosition.y 0 shows its top.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic }
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public Vector2 velocity;
        bool dragging;

        Vector2 Overflow()
        {
            Rect view = ((RectTransform)transform).rect, c = content.rect;
            return new Vector2(Mathf.Max(0, c.width - view.width), Mathf.Max(0, c.height - view.height));
        }

        /// <summary>1 shows the top of the content (anchoredPosition.y 0), 0 its bottom.</summary>
        public float verticalNormalizedPosition
        {
            get { float o = Overflow().y; return o > 0 ? 1 - content.anchoredPosition.y / o : 1; }
            set => content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Overflow().y);
        }

        public void OnBeginDrag(PointerEventData eventData) { dragging = true; }
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 d = eventData.delta;
            // The raw pointer delta moves the content here; Unity first converts pointer positions
            // into the view's local space, so the canvas scale counts.
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
            velocity = d / Time.deltaTime;
        }
        public void OnEndDrag(PointerEventData eventData) { dragging = false; }

        void LateUpdate()
        {
            if (dragging || content == null || movementType == MovementType.Unrestricted) return;
            Vector2 o = Overflow(), p = content.anchoredPosition;
            var inside = new Vector2(Mathf.Clamp(p.x, -o.x, 0), Mathf.Clamp(p.y, 0, o.y));
            // The content eases back by a fixed share per frame and snaps within half a unit here;
            // Unity uses SmoothDamp with the scroll rect's elasticity.
            Vector2 next = Vector2.Lerp(p, inside, 10 * Time.deltaTime);
            content.anchoredPosition = (next - inside).sqrMagnitude < 0.25f ? inside : next;
            // Velocity is dropped here, so the content never glides after release; Unity's
            // ScrollRect, with inertia on by default, keeps it moving and slows it down.
            velocity = Vector2.zero;
        }
    }

    /// <summary>Places the active children in a column, a row or rows of a grid from the top-left corner, and sizes itself to them along its axis.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour
    {
        internal abstract bool Horizontal { get; }
        internal virtual bool Wraps => false;

        internal void Arrange()
        {
            var self = (RectTransform)transform;
            var items = self.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf && !c.destroyed).ToList();
            float limit = self.rect.width, x = 0, y = 0, row = 0, right = 0;
            var places = new Vector2[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                // Children keep their own sizes and sit edge to edge here, with no padding,
                // spacing or alignment; a Unity GridLayoutGroup also sizes each child to its
                // cellSize.
                Rect r = items[i].rect;
                if (!Horizontal && x > 0 && (!Wraps || x + r.width > limit)) { x = 0; y += row; row = 0; }
                places[i] = new Vector2(x, y);
                x += r.width; row = Mathf.Max(row, r.height); right = Mathf.Max(right, x);
            }
            Rect now = self.rect;
            // The group resizes itself to fit its children here; in Unity a layout group does that
            // only with a ContentSizeFitter.
            self.sizeDelta += Horizontal ? new Vector2(right - now.width, 0) : new Vector2(0, y + row - now.height);
            Rect box = self.rect;
            for (int i = 0; i < items.Count; i++)
            {
                Rect r = items[i].rect;
                items[i].localPosition = new Vector3(box.x + places[i].x - r.x, box.y + box.height - places[i].y - (r.y + r.height), items[i].localPosition.z);
            }
        }

        void LateUpdate() => Arrange();
    }

    public class VerticalLayoutGroup : LayoutGroup { internal override bool Horizontal => false; }
    public class HorizontalLayoutGroup : LayoutGroup { internal override bool Horizontal => true; }
    public class GridLayoutGroup : LayoutGroup
    {
        internal override bool Horizontal => false;
        internal override bool Wraps => true;
    }
}
