/*
 * A tab that turns yellow and sets the animator's select flag when selected, and turns white and
 * clears the flag on deselect.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TabObject : MonoBehaviour
{
    [SerializeField]
    private UISprite backSprite;
    public Action onClick;
    public bool selected;

    [SerializeField]
    private Animator _animator;
    public void Select()
    {
		backSprite.color = Color.yellow;
        // onClick runs before selected becomes true, so a handler still sees the old value.
        if (onClick!=null)
        {
            onClick();
        }
        selected = true;
        if (_animator!= null)
        {
            _animator.SetBool("select",true);
        }
    }
    public void Deselect()
	{
		backSprite.color = Color.white;
        selected = false;
        if (_animator != null)
        {
            _animator.SetBool("select", false);
        }
    }
}
