/*
 * Grid snapping for a plain Unity transform that also runs in the editor: on enable it finds a
 * GridNormal on the parent if none is set and pulls the local position onto the ceiling cell.
 * Start stores col and row as a checkpoint that Restart restores and UpdateLast overwrites.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapNormal : MonoBehaviour
{
    public GridNormal grid;

    public int col;
    public int row;

    public int lastCol;
    public int lastRow;

    void Start()
    {
        lastCol = col;
        lastRow = row;
    }

    public void Restart()
    {
        // Only col and row change here; the transform stays where it is until a SnapTo call moves
        // it.
        col = lastCol;
        row = lastRow;
    }

    public void UpdateLast()
    {
        lastCol = col;
        lastRow = row;
    }

    void OnEnable()
    {
        if (grid == null)
        {
            grid = transform.parent.GetComponent<GridNormal>();
        }

        SnapObject();
    }

    public void SnapTo(int c, int r)
    {
        transform.localPosition = grid.GridToWorld(c, r);

        col = c;
        row = r;
    }

    public void SnapTo(Vector3 pos)
    {
        Vector3 gridPos = grid.WorldToGrid(pos);

        col = Mathf.CeilToInt(gridPos.x);
        row = Mathf.CeilToInt(gridPos.y);

        transform.localPosition = grid.GridToWorld(Mathf.CeilToInt(gridPos.x), Mathf.CeilToInt(gridPos.y));

    }

    void SnapObject()
    {
        Vector3 gridPos = grid.WorldToGrid(transform.localPosition);

        col = Mathf.CeilToInt(gridPos.x);
        row = Mathf.CeilToInt(gridPos.y);

        transform.localPosition = grid.GridToWorld(Mathf.CeilToInt(gridPos.x), Mathf.CeilToInt(gridPos.y));
    }
}
