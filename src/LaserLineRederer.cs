/*
 * Draws the laser trail as a polyline whose last point follows _target each frame. AddLine pins
 * the current end as a vertex and starts a new segment; LaserBullet's Reflection calls it on each
 * bounce. 0.02 seconds later, the pinned vertex moves to where the target is then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserLineRederer : MonoBehaviour
{
    [SerializeField] private GameObject _target;
    [SerializeField] private LineRenderer _line;
    private int posCount;
    private void OnEnable()
    {
        posCount = 2;
        _line.positionCount = posCount;
        _line.SetPosition(0, _target.transform.position);
        _line.SetPosition(1, _target.transform.position);
    }

    // Update is called once per frame
    private void Update()
    {
        _line.SetPosition(posCount-1,_target.transform.position);
    }

    public void AddLine()
    {
        posCount++;
        _line.positionCount = posCount;
        _line.SetPosition(posCount-1, _target.transform.position);
        StartCoroutine(FixLastPosition());
    }

    private IEnumerator FixLastPosition()
    {
        yield return new WaitForSeconds(0.02f);
        _line.SetPosition(posCount-2, _target.transform.position);
    }
}
