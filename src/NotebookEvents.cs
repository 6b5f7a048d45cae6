/*
 * Controls one notebook Animator through static methods: SetPage and NextAlone store a callback
 * and start a page change or the showGame state, and AnimationEnd later runs that callback. Awake
 * must run before any of these, and the instance awakened last owns the shared animator.
 */
using UnityEngine;

public class NotebookEvents : MonoBehaviour
{
    static System.Action _showUiAction = () => { };
    private static Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void AnimationEnd()
    {
        _showUiAction();
    }

    public static void SetPage(System.Action action, PageType type)
    {
        _showUiAction = action;
        ChangePage(type);
    }

    /// <summary>
    /// Run keeps whatever callback was stored before.
    /// </summary>
    public static void Run()
    {
        ChangePage(PageType.START);
    }

    public static void NextAlone(System.Action action)
    {
        _showUiAction = action;
        _animator.Play("showGame", 0, 0f);
    }

    /// <summary>
    /// BACK, NEXT and INFO each leave exactly one of their three bools true; START only sets run
    /// and leaves those three unchanged.
    /// </summary>
    private static void ChangePage(PageType pageType)
    {
        switch (pageType)
        {
            case PageType.BACK:
                _animator.SetBool("back", true);
                _animator.SetBool("next", false);
                _animator.SetBool("info", false);
                break;
            case PageType.NEXT:
                _animator.SetBool("next", true);
                _animator.SetBool("back", false);
                _animator.SetBool("info", false);
                break;
            case PageType.INFO:
                _animator.SetBool("next", false);
                _animator.SetBool("back", false);
                _animator.SetBool("info", true);
                break;
            case PageType.START:
                _animator.SetBool("run", true);
                break;
        }
    }
}
