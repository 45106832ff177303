/*
 * Makes a vertical ScrollRect snap to evenly spaced children. Start lays the children out once and
 * records, for each child, the container position equal to that child's negated offset. Starting a
 * drag cancels any snap. Ending one picks the recorded position nearest the container, and Update
 * eases toward it each frame. The child count is read only in Start, so children added later are
 * neither laid out nor snap targets.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public int _currentitem;
    private ScrollRect _scrollRectComponent;
    private RectTransform _scrollRectRect;
    private RectTransform _container;
    private int _itemCount;
    private bool _lerp;
    private Vector2 _lerpTo;
    private List<Vector2> _itemPositions = new List<Vector2>();
    private Vector2 _startPosition;

    private float decelerationRate = 10f;

    void Start()
    {
        _scrollRectComponent = GetComponent<ScrollRect>();
        _scrollRectRect = GetComponent<RectTransform>();
        _container = _scrollRectComponent.content;
        _itemCount = _container.childCount;
        _lerp = false;
        SetitemPositions();
    }

    void Update()
    {
        if (_lerp)
        {

            // The factor is 10 times the frame time, capped at 1, so at 60 fps each frame covers
            // about 17% of the remaining distance. Below a squared distance of 0.25 (half a unit)
            // it lands exactly and zeroes the ScrollRect velocity so inertia does not carry it on.
            float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
            _container.anchoredPosition = Vector2.Lerp(_container.anchoredPosition, _lerpTo, decelerate);
            if (Vector2.SqrMagnitude(_container.anchoredPosition - _lerpTo) < 0.25f)
            {
                _container.anchoredPosition = _lerpTo;
                _lerp = false;
                _scrollRectComponent.velocity = Vector2.zero;
            }
        }
    }

    void SetitemPositions()
    {
        int offsetx = 0;
        int offsetx2 = 0;
        int size = 0;

        // Spacing is a quarter of the viewport height, truncated to int before dividing. Example:
        // height 800 gives offsetx 200 and offsetx2 400; with 5 items, size is 200*5 + 600 = 1600,
        // and the container starts at y 800.
        offsetx = (int)_scrollRectRect.rect.height / 4;
        offsetx2 = offsetx * 2;
        size = (offsetx * _itemCount + (offsetx2 + offsetx));
        Vector2 newSize = new Vector2(0, size);

        _container.sizeDelta = newSize;

        Vector2 newPosition = new Vector2(0, size / 2);

        _container.anchoredPosition = newPosition;
        _itemPositions.Clear();

        for (int i = 0; i < _itemCount; i++)
        {
            RectTransform child = _container.GetChild(i).GetComponent<RectTransform>();
            // With the numbers above, children sit at i*200 - 800 + 400, giving -400, -200, 0, 200
            // and 400. The stored snap targets are the negations.
            Vector2 childPosition = new Vector2(0, i * offsetx - (size / 2) + offsetx2);
            child.anchoredPosition = childPosition;
            _itemPositions.Add(-childPosition);
        }
    }

    void Setitem(int aitemIndex)
    {
        // Jumps without easing; clamping turns any out-of-range index into the first or last item.
        aitemIndex = Mathf.Clamp(aitemIndex, 0, _itemCount - 1);
        _container.anchoredPosition = _itemPositions[aitemIndex];
        _currentitem = aitemIndex;
    }

    void LerpToitem(int aitemIndex)
    {
        aitemIndex = Mathf.Clamp(aitemIndex, 0, _itemCount - 1);
        _lerpTo = _itemPositions[aitemIndex];

        _lerp = true;
        _currentitem = aitemIndex;
    }

    int GetNearestitem()
    {
        Vector2 currentPosition = _container.anchoredPosition;

        float distance = float.MaxValue;
        // Starts from the current item, so it is returned when the list is empty. On a tie the
        // lower index wins, since only a strictly smaller distance replaces it.
        int nearestitem = _currentitem;

        for (int i = 0; i < _itemPositions.Count; i++)
        {
            float testDist = Vector2.SqrMagnitude(currentPosition - _itemPositions[i]);
            if (testDist < distance)
            {
                distance = testDist;
                nearestitem = i;
            }
        }
        return nearestitem;
    }

    public void OnBeginDrag(PointerEventData aEventData)
    {
        _lerp = false;
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        LerpToitem(GetNearestitem());
    }

    public void OnDrag(PointerEventData aEventData)
    {
        _startPosition = _container.anchoredPosition;
    }
}
