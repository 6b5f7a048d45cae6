/*
 * Lets a card be dragged out as its army preview. During the drag, the preview is moved three
 * parents up and follows the pointer in world space. On release, the handler gets the drop
 * position, and the preview is hidden and put back under the card.
 */
using System;
using UnityEngine;

public class DragAndDropCard : UIDragDropItem
{
    [SerializeField] private ArmyStrategyObject armyObject;
    public Action<Vector3> onDragEnd;
    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
        armyObject.gameObject.SetActive(true);
    }

    protected override void OnDrag(Vector2 delta)
    {
        // While the scroll-view drag component is enabled, the drag scrolls the list and the
        // preview is not moved.
        if (GetComponent<UIDragScrollView>().enabled)
        {
            return;
        }
        armyObject.gameObject.SetActive(true);
        armyObject.transform.SetParent(transform.parent.parent.parent);

        armyObject.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

    }

    protected override void OnDragEnd()
    {
        base.OnDragEnd();
       
        // onDragEnd must be assigned before the first drag ends.
        onDragEnd(armyObject.transform.position);
        armyObject.gameObject.SetActive(false);
        armyObject.transform.SetParent(transform);
    }
}
