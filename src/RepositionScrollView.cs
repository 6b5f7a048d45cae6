/*
 * On Awake, resets a scroll view's position, taking the view from this object when it is
 * unassigned.
 */
using UnityEngine;

public class RepositionScrollView : MonoBehaviour
{
    [SerializeField]
    private UIScrollView _scrollView;

    private void Awake()
    {
        if (_scrollView == null)
        {
            _scrollView = GetComponent<UIScrollView>();
        }
        _scrollView.ResetPosition();
    }
}
