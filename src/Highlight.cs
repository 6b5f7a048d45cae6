/*
 * Loops a highlight object around the edges of a rectangle of size _rect centred on this
 * transform, one side per pass. GenerateTarget picks the corner that ends the current side and a
 * tween duration. MoveToTarget then snaps the highlight to the corner that starts that side, sets
 * its rotation and starts a fade-in and a position tween. Update waits until the highlight is
 * within 0.2 of the target, fades it out, and once alpha is zero moves on to the side from
 * GetNextDirection. The sides are walked clockwise when _clockRound is set and counter-clockwise
 * otherwise.
 */
using System;
using UnityEngine;

public class Highlight : MonoBehaviour
{
    [SerializeField] private GameObject _highlightGo;
    [SerializeField] private GameObject _starGo;
    [SerializeField] private bool _showStar;
    /// <summary>
    /// Full width and height of the rectangle; each corner lies half of these values from the
    /// transform position.
    /// </summary>
    [SerializeField] private Vector2 _rect;
    [SerializeField] private DirectionType _directionType;
    [SerializeField] private DirectionType _starPosition;
    [SerializeField] private bool _clockRound;
    /// <summary>
    /// World position of the corner that ends the current side, recomputed by GenerateTarget and
    /// drawn by the gizmo.
    /// </summary>
    [SerializeField] private Vector2 _target;
    /// <summary>
    /// Base tween duration in seconds; each fade takes a quarter of it.
    /// </summary>
    [SerializeField] private float _speedTime;
    /// <summary>
    /// Duration of the position tween for the current side, stretched when that side is the longer
    /// one.
    /// </summary>
    private float _dynamicSpeed;

    /// <summary>
    /// True from the start of a fade-out until Update sees alpha reach zero; it switches Update
    /// between watching position and watching alpha.
    /// </summary>
    private bool _waitForTweenAlpha;

    /// <summary>
    /// Editor drawing of the rectangle outline and the current target corner.
    /// </summary>
    private void OnDrawGizmos()
    {
        //Draw Target
        Gizmos.DrawWireCube(transform.position,_rect);
        Gizmos.DrawSphere(_target, 0.05f);
    }

    /// <summary>
    /// Each enable restarts the loop from the serialized direction and clears any pending fade.
    /// </summary>
    private void OnEnable()
    {
        _waitForTweenAlpha = false;
        GenerateTarget(_directionType);
    }

    /// <summary>
    /// Stores the side, sets _target to that side's end corner and sets _dynamicSpeed, then starts
    /// the move itself through MoveToTarget.
    /// </summary>
    private void GenerateTarget(DirectionType directionType)
    {
        _directionType = directionType;
        if (!_clockRound)
        {
            switch (_directionType)
            {
                case DirectionType.TOP:
                    _target = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    // Horizontal sides stretch the duration by width over height when wider than
                    // tall: _rect (4, 2) and _speedTime 1 give 2 seconds on TOP and DOWN and 1
                    // second on LEFT and RIGHT, so both moves cover 2 units per second.
                    if (_rect.x > _rect.y)
                        _dynamicSpeed = _speedTime * _rect.x / _rect.y;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
                case DirectionType.RIGHT:
                    _target = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    if (_rect.y > _rect.x)
                        _dynamicSpeed = _speedTime * _rect.y / _rect.x;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
                case DirectionType.DOWN:
                    _target = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    if (_rect.x > _rect.y)
                        _dynamicSpeed = _speedTime * _rect.x / _rect.y;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
                case DirectionType.LEFT:
                    _target = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    if (_rect.y > _rect.x)
                        _dynamicSpeed = _speedTime * _rect.y / _rect.x;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
            }
        }
        else
        {
           // Each clockwise end corner is the corner where the counter-clockwise walk starts the
           // same side.
           switch (_directionType)
            {
                case DirectionType.TOP:
                    _target = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    if (_rect.x > _rect.y)
                        _dynamicSpeed = _speedTime * _rect.x / _rect.y;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
                case DirectionType.RIGHT:
                    _target = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    if (_rect.y > _rect.x)
                        _dynamicSpeed = _speedTime * _rect.y / _rect.x;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
                case DirectionType.DOWN:
                    _target = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    if (_rect.x > _rect.y)
                        _dynamicSpeed = _speedTime * _rect.x / _rect.y;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
                case DirectionType.LEFT:
                    _target = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    if (_rect.y > _rect.x)
                        _dynamicSpeed = _speedTime * _rect.y / _rect.x;
                    else
                        _dynamicSpeed = _speedTime;
                    
                    break;
            }
        }

        MoveToTarget();
    }

    private void Update()
    {
        // Fade-out begins 0.2 short of the target while the position tween is still finishing.
        if (!_waitForTweenAlpha)
        {
            if (Math.Abs(_highlightGo.transform.position.x - _target.x) < 0.2f &&
            Math.Abs(_highlightGo.transform.position.y - _target.y) < 0.2f)
            {
                TweenAlphaToZero();
            }
        }
        else if (_highlightGo.GetComponent<UITexture>().color.a == 0)
        {
            // Reached only when alpha is exactly zero, that is once the fade-out has hit its end
            // value; the next side then starts from this corner.
            _highlightGo.transform.position = _target;
            GenerateTarget(GetNextDirection);
            _waitForTweenAlpha = false;
        }
    }
    
    /// <summary>
    /// Fades out over a quarter of _speedTime, and places the star at the reached corner only when
    /// stars are on, a star object is set and the side just finished equals _starPosition.
    /// </summary>
    private void TweenAlphaToZero()
    {
        TweenAlpha.Begin(_highlightGo, _speedTime/4, 0);
        _waitForTweenAlpha = true;

        if (!_showStar) return;
        if (_starGo == null) return;
        if (_directionType != _starPosition) return;
        _starGo.transform.position = _target;
        NGUITools.SetActive(_starGo, true);
    }

    /// <summary>
    /// Walking order is TOP, RIGHT, DOWN, LEFT when clockwise and TOP, LEFT, DOWN, RIGHT otherwise,
    /// wrapping around.
    /// </summary>
    private DirectionType GetNextDirection
    {
        get
        {
            if (_clockRound)
            {
                switch (_directionType)
                {
                    case DirectionType.TOP:
                        return DirectionType.RIGHT;
                    case DirectionType.RIGHT:
                        return DirectionType.DOWN;
                    case DirectionType.DOWN:
                        return DirectionType.LEFT;
                    case DirectionType.LEFT:
                        return DirectionType.TOP;
                }
            }
            else
            {
                switch (_directionType)
                {
                    case DirectionType.TOP:
                        return DirectionType.LEFT;
                    case DirectionType.LEFT:
                        return DirectionType.DOWN;
                    case DirectionType.DOWN:
                        return DirectionType.RIGHT;
                    case DirectionType.RIGHT:
                        return DirectionType.TOP;
                }
            }

            // A value outside the four sides keeps the current direction.
            return _directionType;
        }
    }

    /// <summary>
    /// Starts the highlight at the current side's start corner, which is the previous side's end
    /// corner, so passes join up.
    /// </summary>
    private void MoveToTarget()
    {
        if (_clockRound)
        {
          switch (_directionType)
            {
                case DirectionType.TOP:
                    _highlightGo.transform.position = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    // The rotation depends only on the side, not on the walking direction.
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,90);
                    break;
                case DirectionType.RIGHT:
                    _highlightGo.transform.position = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,0);
                    break;
                case DirectionType.DOWN:
                    _highlightGo.transform.position = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,-90);
                    break;
                case DirectionType.LEFT:
                    _highlightGo.transform.position = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,-180);
                    break;
            }
        }
        else
        {
            switch (_directionType)
            {
                case DirectionType.TOP:
                    _highlightGo.transform.position = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,90);
                    break;
                case DirectionType.RIGHT:
                    _highlightGo.transform.position = new Vector2(transform.position.x + (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,0);
                    break;
                case DirectionType.DOWN:
                    _highlightGo.transform.position = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y - (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,-90);
                    break;
                case DirectionType.LEFT:
                    _highlightGo.transform.position = new Vector2(transform.position.x - (_rect.x / 2), transform.position.y + (_rect.y / 2));
                    _highlightGo.transform.localRotation = Quaternion.Euler(0,0,-180);
                    break;
            }
        }
     
        // Fade-in and move run together; the move uses _dynamicSpeed, so GenerateTarget must have
        // set it first.
        TweenAlpha.Begin(_highlightGo, _speedTime/4, 1);
        TweenPosition.Begin(_highlightGo, _dynamicSpeed,  _target, true);
    }
}
