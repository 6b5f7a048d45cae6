/*
 * Handles re-dropping a placed army or trench on the strategy grid. A drag start records the local
 * position and turns snapping off. On release the piece is checked against the grid bounds, trench
 * cells and any other piece in the target cell. It then either stays where it snaps, swaps with
 * that piece by sending it to this piece's old position, returns through Restart, or is handed to
 * onDragEnd with its world position. Trenches and armies follow different rules about neighbouring
 * rows. In tutorial mode every drop is reported and returned, and tutorial hand hints run at drag
 * start and end.
 */
using System;
using UnityEngine;

public class DragAndDropSnap : UIDragDropItem
{
    private Vector3 lastPos;
 
    private SnapNormal snap;
    public Action<Vector3> onDragEnd;

    // Use this for initialization
    void Start()
    {
        // The starting parent becomes the drag root.
        snap = GetComponent<SnapNormal>();
        manualRoot = transform.parent;
        UpdateLast();
    }

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();

        snap.enabled = false;
        // lastPos is the pre-drag local position; Restart and every swap send a piece back to it.
        lastPos = transform.localPosition;
        
        UpdateLast();

        TutorialDragStart();
    }

    public void TutorialDragStart()
    {
        if (GameConstants.TutorialMode)
            TutorialsManager.Instance.HandDragStart();
    }
    public void TutorialDragEnd()
    {
        if (GameConstants.TutorialMode)
            TutorialsManager.Instance.HandDragEnd();
    }
    /// <summary>
    /// Puts the piece back at lastPos, resets the snap component and ends the tutorial hint.
    /// </summary>
    public void Restart()
    {
        transform.localPosition = lastPos;
        snap.Restart();
        TutorialDragEnd();
    }

    public void UpdateLast()
    {
        snap.UpdateLast();
    }

    /// <summary>
    /// Uses the cell snapped before the drag. It is true only for rows up to 6 whose cell above the
    /// grid reports as empty; EmptyUpNow asks the same of the current cell.
    /// </summary>
    public bool EmptyUp {
        get {
            if (snap.lastRow <= 6 && snap.grid.CheckUpEmpty(snap.lastCol,snap.lastRow))
            {
                return true;
            }
            return false;
        }
    }

    public bool EmptyUpNow
    {
        get
        {
            if (snap.row <= 6 && snap.grid.CheckUpEmpty(snap.col, snap.row))
            {
                return true;
            }
            return false;
        }
    }

    protected override void OnDragEnd()
    {
        TutorialDragEnd();
        
        // In tutorial mode the drop is reported and the piece returned before the checks below,
        // which then only end in further Restart calls.
        if (!GameConstants.TutorialMode)
        {
            snap.enabled = true;
        }
        else
        {
            onDragEnd(transform.position);
            Restart();
        }
        if (!GetComponent<ArmyStrategyObject>().isTrench)
        {
            // An army dropped outside the grid is handed to the owner through onDragEnd.
            if (!snap.grid.IsInsideGridBounds(snap.col, snap.row))
            {
                
                if (!GameConstants.TutorialMode)
                    onDragEnd(transform.position);
                else
                {
                    Restart();
                }
            }
            else if (!snap.grid.IsTrench(snap.col, snap.row)) //Not Snapped
            {
                // Gets another piece occupying the target cell, excluding this one, or null for an
                // empty cell.
                var go = snap.grid.IsArmy(snap.col, snap.row, gameObject);
                if (go != null)
                {
                    if (go.GetComponent<ArmyStrategyObject>().isTrench)
                    {
                        // The trench sits in row lastRow + 1. In the army's own column that is the
                        // army's own trench, so the army goes back. In another column, the trench
                        // swaps in only if the army's old column has no army at lastRow + 1.
                        if (go.GetComponent<SnapNormal>().row == gameObject.GetComponent<SnapNormal>().lastRow + 1)
                        {
                            if (go.GetComponent<SnapNormal>().col == gameObject.GetComponent<SnapNormal>().lastCol)
                            {
                                Restart(); 
                            }
                            else if (!snap.grid.HasArmy(snap.lastCol, snap.lastRow + 1))
                            {

                                if (!GameConstants.TutorialMode)
                                    go.GetComponent<SnapNormal>().SnapTo(lastPos);
                                else
                                {
                                    Restart();
                                }
                            }
                            else
                            {
                                Restart();
                            }
                        }
                        else if (gameObject.GetComponent<SnapNormal>().lastRow != 7)
                        {
                            if (!snap.grid.HasArmy(snap.lastCol, snap.lastRow + 1))
                            {

                                if (!GameConstants.TutorialMode)
                                    go.GetComponent<SnapNormal>().SnapTo(lastPos);
                                else
                                {
                                    Restart();
                                }
                            }
                            else
                            {
                                Restart();
                            }
                        }
                        else
                        {
                            Restart();
                        }


                    }
                    else
                    {
                        // An occupying army simply swaps into this one's old position.
                        if (!GameConstants.TutorialMode)
                            go.GetComponent<SnapNormal>().SnapTo(lastPos);
                        else
                        {
                            Restart();
                           
                        }
                    }
                }

                // The current spot becomes the new return point. After a Restart this is the old
                // spot again.
                lastPos = transform.localPosition;
            }
            else
            {
                Restart();
            }
        }
        else if (!GameConstants.TutorialMode)
        {
            // A trench uses the 7 by 6 bounds, and dropping outside them hands it to the owner.
            if (!snap.grid.IsInsideGridBounds(snap.col,snap.row,7,6))
            {
                onDragEnd(transform.position);
            }

            else if (snap.grid.CheckUpEmpty(snap.col,snap.row))
            {
                if(!snap.grid.IsTrench(snap.col,snap.row))
                {
                    var go = snap.grid.IsArmy(snap.col, snap.row, gameObject);
                    if (go != null)
                    {
                        // An army in row lastRow - 1 of the same column is this trench's own army,
                        // so the trench goes back; any other army swaps.
                        if (go.GetComponent<SnapNormal>().row == gameObject.GetComponent<SnapNormal>().lastRow - 1)
                        {
                            if (go.GetComponent<SnapNormal>().col == gameObject.GetComponent<SnapNormal>().lastCol)
                            {
                                Restart();
                            }
                            else
                            {
                                go.GetComponent<SnapNormal>().SnapTo(lastPos);
                            }
                        }
                        else
                        {
                            go.GetComponent<SnapNormal>().SnapTo(lastPos);
                        }
                    }
                    lastPos = transform.localPosition;
                    UpdateLast();
                }
                else
                {
                    onDragEnd(transform.position);
                }
                
            }
            else
            {
                onDragEnd(transform.position);
            }
        }


        // The base drag end runs last, after the piece has been placed or returned.
        base.OnDragEnd();
    }
}
