// Stand-in for NGUI's UIDragDropItem: an item dragged by the OnDragStart/OnDrag/OnDragEnd messages of a touch.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public Transform manualRoot;

    private bool mDragging;
    private UIDragScrollView mDragScrollView;

    // Message sent when a drag begins on this object.
    protected void OnDragStart()
    {
        OnDragDropStart();
    }

    // The list stops scrolling while the item itself is dragged.
    protected virtual void OnDragDropStart()
    {
        mDragging = true;
        mDragScrollView = GetComponent<UIDragScrollView>();
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = false;
        }
    }

    // Moves the item by the drag delta, in its parent's units.
    protected virtual void OnDrag(Vector2 delta)
    {
        if (mDragging)
        {
            transform.localPosition += new Vector3(delta.x, delta.y, 0f);
        }
    }

    protected virtual void OnDragEnd()
    {
        mDragging = false;
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = true;
            mDragScrollView = null;
        }
    }
}
