/*
 * Maps between deterministic world positions and one-based grid cells, and finds the army standing
 * on a cell. WorldToGrid and GridToWorld use the TrueSync transform in trans as the grid origin,
 * while the editor gizmos are drawn in this object's own local space. GetArmy scans this object's
 * children for a Snap whose coordinates match.
 */
using TrueSync;
using UnityEngine;

public class Grid : MonoBehaviour
{
    public float gridSize;
    public int totalCol;
    public int totalRow;
    public TSTransform trans;
    public Transform rootTransform;
    float scale;
    /// <summary>
    /// The float size is converted to FP on each access, so the cell math runs in fixed point.
    /// </summary>
    FP gridFp => gridSize;
    private void GridFrame(int col, int row)
    {
        Gizmos.DrawLine(new Vector3(0, 0, 0), new Vector3(col * gridSize, 0, 0));
        Gizmos.DrawLine(new Vector3(0, 0, 0), new Vector3(0, row * gridSize, 0));

        Gizmos.DrawLine(new Vector3(0, row * gridSize, 0), new Vector3(col * gridSize, row * gridSize, 0));
        Gizmos.DrawLine(new Vector3(col * gridSize, 0, 0), new Vector3(col * gridSize, row * gridSize, 0));
    }
    private void GridGizmo(int col,int row)
    {
        // Lines start at index 0, so the first line overlaps the frame's bottom or left edge and
        // the far edges come only from GridFrame.
        for (int i = 0; i < row; ++i)
        {
            Gizmos.DrawLine(new Vector3(0, i * gridSize, 0), new Vector3(col * gridSize, i * gridSize, 0));
        }
        for (int j = 0; j < col; ++j)
        {
            Gizmos.DrawLine(new Vector3(j * gridSize, 0, 0), new Vector3(j * gridSize, row * gridSize, 0));
        }
    }

    public void Start()
    {
        scale = 1 / rootTransform.localScale.x;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        var old = Gizmos.matrix;
        Gizmos.matrix = transform.localToWorldMatrix;

        
        GridFrame(totalCol, totalRow);
        GridGizmo(totalCol, totalRow);
    }

    public TSVector WorldToGrid(TSVector point)
    {
        // Ceiling gives one-based indices: with gridSize 2 and origin x 0, x 3 gives ceil(1.5) =
        // 2, and x 0 itself gives 0, which is outside the grid.
        return new TSVector(FP.Ceiling((point.x - trans.position.x) / gridFp), FP.Ceiling((point.y - trans.position.y) / gridFp), 0);
    }

    public TSVector GridToWorld(FP col,FP row)
    {
        // Returns the cell centre, the inverse of WorldToGrid: col 2 with gridSize 2 gives 2*2 -
        // 2/2 = 3 along x from the origin.
        return new TSVector(trans.position.x + (col * gridFp - gridFp / 2), trans.position.y + (row*gridFp - gridFp / 2), 0);
    }

    /// <summary>
    /// Returns the Army on the first child of the first matching Snap, or null when no child Snap
    /// matches.
    /// </summary>
    public Army GetArmy(int col,int row)
    {
        for(int i = 0; i < transform.childCount; ++i)
        {
            var snap = transform.GetChild(i).GetComponent<Snap>();
            if (snap != null && snap.x == col && snap.y == row)
                return snap.transform.GetChild(0).GetComponent<Army>();
        }
        return null;
    }
}

public class RowCol
{
    public int row, col;
    public override int GetHashCode()
    {
        // XOR makes (row 1, col 2) and (row 2, col 1) hash alike, and Equals then tells them
        // apart.
        return row.GetHashCode() ^ col.GetHashCode();
    }
    public override bool Equals(object obj)
    {
        // The exact type check means an instance of a subclass never equals a RowCol.
        return (obj != null
            && obj.GetType() == typeof(RowCol)
            &&((RowCol)obj).row == this.row
            &&((RowCol)obj).col == this.col);
    }
}
