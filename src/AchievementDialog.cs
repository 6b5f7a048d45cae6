/*
 * Shows queued achievement texts one at a time. Job waits for compeleteJob, shows the head of
 * ShowList and hands over to RemoveDialog, which closes the label, drops the head and calls
 * ShowDialog again, so the queue drains itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementDialog : MonoBehaviour
{
    [SerializeField] private UILabel _label;
    [SerializeField]private Animator _labelAnimator;
    [SerializeField] private Animator _spriteAnimator;
    [SerializeField]private List<string> _showList = new List<string>();
    
    public List<string> ShowList
    {
        get { return _showList; }
        set { _showList = value; }
    }

    /// <summary>
    /// True while no text is on screen; Job sets it false before showing one, and RemoveDialog sets
    /// it back.
    /// </summary>
    [SerializeField]private bool compeleteJob = true;

    private static object jobLock = new object();
    
    public void ShowDialog()
    {
            StartCoroutine(Job());
    }

    IEnumerator Job()
    {
         yield return new WaitUntil(() => compeleteJob == true);
         if (_showList.Count > 0)
         {
             compeleteJob = false;
             _labelAnimator.SetBool("close", false);
             _spriteAnimator.SetBool("close", false);
             NGUITools.SetActive(_spriteAnimator.gameObject, true);
             NGUITools.SetActive(_labelAnimator.gameObject, true);
             _label.text = ShowList[0];
             StartCoroutine(RemoveDialog());
         }
         else
         {
             // Reached once the list is empty, so the sprite closes only after the last text.
             _spriteAnimator.SetBool("close",true);
         }
    }

    IEnumerator RemoveDialog()
    {
        // Each text stays 1.5 seconds and then gets 0.5 seconds to close, so two queued texts take
        // about four seconds.
        yield return new WaitForSeconds(1.5f);
        _labelAnimator.SetBool("close", true);
        if(_showList.Count>0)
            _showList.RemoveAt(0);
        yield return new WaitForSeconds(0.5f);
        compeleteJob = true;
        ShowDialog();
    }
}
