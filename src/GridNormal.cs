/*
 * Float-based grid that maps world points to one-based cells and answers cell queries over this
 * object's children. Each child is treated as a placed object: its SnapNormal row and col give its
 * cell, and its ArmyStrategyObject marks trenches. The queries read the Objects list, which is
 * rebuilt from the children on every access, so they reflect the current hierarchy but allocate on
 * each call. Cells run from 1 to totalCol and 1 to totalRow, matching WorldToGrid's ceiling
 * rounding.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridNormal : MonoBehaviour
{
    public float gridSize;
    public int totalCol;
    public int totalRow;

    private void GridFrame(int col, int row)
    {
        Gizmos.DrawLine(new Vector3(0, 0, 0), new Vector3(col * gridSize, 0, 0));
        Gizmos.DrawLine(new Vector3(0, 0, 0), new Vector3(0, row * gridSize, 0));

        Gizmos.DrawLine(new Vector3(0, row * gridSize, 0), new Vector3(col * gridSize, row * gridSize, 0));
        Gizmos.DrawLine(new Vector3(col * gridSize, 0, 0), new Vector3(col * gridSize, row * gridSize, 0));
    }
    private void GridGizmo(int col, int row)
    {
        for (int i = 0; i < row; ++i)
        {
            Gizmos.DrawLine(new Vector3(0, i * gridSize, 0), new Vector3(col * gridSize, i * gridSize, 0));
        }
        for (int j = 0; j < col; ++j)
        {
            Gizmos.DrawLine(new Vector3(j * gridSize, 0, 0), new Vector3(j * gridSize, row * gridSize, 0));
        }
    }

    /// <summary>
    /// Builds a new list on each get, and the loop-based queries below call it once per query.
    /// </summary>
    public List<GameObject> Objects
    {
        get
        {
            var list = new List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
            {
                list.Add(transform.GetChild(i).gameObject);
            }
            return list;
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        var old = Gizmos.matrix;
        Gizmos.matrix = transform.localToWorldMatrix;


        GridFrame(totalCol, totalRow);
        GridGizmo(totalCol, totalRow);
    }

    public Vector3 WorldToGrid(Vector3 point)
    {
        // Same ceiling rule as the fixed-point grid: with gridSize 1 and origin 0, x 2.3 maps to
        // column 3.
        return new Vector3(Mathf.CeilToInt((point.x - transform.position.x) / gridSize), Mathf.CeilToInt((point.y - transform.position.y) / gridSize), 0);
    }

    public Vector3 GridToWorld(int col, int row)
    {
        return new Vector3(transform.position.x + (col * gridSize - gridSize / 2), transform.position.y + (row * gridSize - gridSize / 2), 0);
    }

    /// <summary>
    /// Edges are inclusive, so a point exactly on the far border counts as inside even though
    /// WorldToGrid would give column totalCol.
    /// </summary>
    public bool IsInsideGridBounds(Vector3 point)
    {
        float minX = transform.position.x;
        float maxX = minX + totalCol * gridSize;
        float minY = transform.position.y;
        float maxY = minY + totalRow * gridSize;

        return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;

    }
    /// <summary>
    /// Valid indices are one-based, so column 0 is outside.
    /// </summary>
    public bool IsInsideGridBounds(int col,int row)
    {
        return col >= 1 && col <= totalCol && row >= 1 && row <= totalRow;
    }
    /// <summary>
    /// Same test against caller-supplied totals instead of this grid's size.
    /// </summary>
    public bool IsInsideGridBounds(int col, int row,int totalC,int totalR)
    {
        return col >= 1 && col <= totalC && row >= 1 && row <= totalR;
    }

    /// <summary>
    /// True when no child occupies the cell directly above (row + 1) in the same column; every
    /// child is expected to carry a SnapNormal.
    /// </summary>
    public bool CheckUpEmpty(int col,int row)
    {
        foreach(GameObject gameObject in Objects)
        {
            if(gameObject.GetComponent<SnapNormal>().row == row + 1 && gameObject.GetComponent<SnapNormal>().col == col)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Looks one row below; only a child there whose ArmyStrategyObject has isTrench set returns
    /// true.
    /// </summary>
    public bool IsTrench(int col,int row)
    {
        foreach(GameObject gameObject in Objects)
        {
            if (gameObject.GetComponent<SnapNormal>().row == row - 1 && gameObject.GetComponent<SnapNormal>().col == col && gameObject.GetComponent<ArmyStrategyObject>().isTrench)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first other child on the cell, skipping the object passed in so a unit does not
    /// find itself, or null.
    /// </summary>
    public GameObject IsArmy(int col,int row,GameObject gameObject)
    {
        foreach (GameObject go in Objects)
        {
            if (go.GetComponent<SnapNormal>().row == row && go.GetComponent<SnapNormal>().col == col && gameObject != go)
            {
                return go;
            }
        }
        return null;
    }

    public bool HasArmy(int col, int row)
    {
        foreach (GameObject go in Objects)
        {
            if (go.GetComponent<SnapNormal>().row == row && go.GetComponent<SnapNormal>().col == col)
            {
                return true;
            }
        }
        return false;
    }
}
