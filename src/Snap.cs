/*
 * Keeps a TrueSync-driven object locked to the cells of an assigned or parent Grid, snapping its
 * position to the ceiling of its grid coordinates at start and on every fixed step. Start and
 * SnapTo both remember the position before the snap, move the root, then shift every other
 * TSTransform underneath by the same amount so children keep their offsets. SnapTo may run before
 * Start, so it fetches the transform and grid itself.
 */
using TrueSync;
using UnityEngine;

[RequireComponent(typeof(TSTransform))]
public class Snap : MonoBehaviour
{
    public Grid grid;

    TSTransform trans;

    TSTransform[] tsTrans;
    TSVector lastTsVector;

    public int x;
    public int y;

    void Start()
    {
        trans = GetComponent<TSTransform>();
        // Captured before SnapObject moves the root, so the loop below can measure each child's
        // offset from the old position.
        lastTsVector = trans.position;

        if (grid == null)
        {
            grid = transform.parent.GetComponent<Grid>();
        }

        SnapObject();

        tsTrans = GetComponentsInChildren<TSTransform>();
        // Index 0 is this object's own TSTransform, which GetComponentsInChildren returns first
        // and RequireComponent guarantees, so only descendants are shifted.
        for (int i = 1; i < tsTrans.Length; i++)
        {
            TSTransform tr = tsTrans[i];
            FP xf = tr.position.x - lastTsVector.x;
            FP yf = tr.position.y - lastTsVector.y;
            FP zf = tr.position.z - lastTsVector.z;

            tr.position = trans.position;
            tr.position = new TSVector(tr.position.x + xf, tr.position.y + yf, tr.position.z + zf);
        }
    }

    void FixedUpdate()
    {
        SnapObject();
    }

    void SnapObject()
    {
        TSVector gridPos = grid.WorldToGrid(trans.position);
        // Ceiling rounds up: grid coordinate 2.3 lands in cell 3, and -1.5 in cell -1.
        trans.position = grid.GridToWorld(FP.Ceiling(gridPos.x), FP.Ceiling(gridPos.y));

        x = (int)(long) gridPos.x;
        y = (int)(long) gridPos.y;
    }
    
    public void SnapTo(int col, int row)
    {
        x = col;
        y = row;

        trans = GetComponent<TSTransform>();
        lastTsVector = trans.position;
        if (grid == null)
        {
            grid = transform.parent.GetComponent<Grid>();
        }

        trans.position = grid.GridToWorld(FP.Ceiling(col), FP.Ceiling(row));

        tsTrans = GetComponentsInChildren<TSTransform>();
        for (int i = 1; i < tsTrans.Length; i++)
        {
            TSTransform tr = tsTrans[i];
            FP xf = tr.position.x - lastTsVector.x;
            FP yf = tr.position.y - lastTsVector.y;
            FP zf = tr.position.z - lastTsVector.z;

            tr.position = trans.position;
            tr.position = new TSVector(tr.position.x + xf, tr.position.y + yf, tr.position.z + zf);
        }
        
    }
}
