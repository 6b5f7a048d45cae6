/*
 * Drives the inbox button's animator and opens the inbox panel with the last entry of
 * MainManager.MESSAGES. On enable, an unseen last message sets the new-message animation.
 * OpenMessagePanel plays the open animation and waits one second. It then shows the panel, fills
 * it with that last message and clears the open flag.
 */
using System.Collections;
using System.Collections.Generic;
using MainMenuUI;
using UnityEngine;

public class MessageButton : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private InboxPanel _messagePanel;

    private void OnEnable()
    {
        if (MainManager.MESSAGES != null && MainManager.MESSAGES.Count > 0 &&
            MainManager.MESSAGES[MainManager.MESSAGES.Count-1].seen == false)
            SetNewMessage();
    }

    public void SetNewMessage()
    {
        _animator.SetBool("open", false);
        _animator.SetBool("newMessage", true);
    }

    public void OpenMessagePanel()
    {
        // An empty or null list has no message to show, so the panel does not open.
        if (MainManager.MESSAGES == null || MainManager.MESSAGES.Count == 0)
            return;
        _animator.SetBool("open", true);
        _animator.SetBool("newMessage", false);
        StartCoroutine(OpenPanelDelay());
    }

    private IEnumerator OpenPanelDelay()
    {
        yield return new WaitForSeconds(1f);
        MainManager.Instance.ShowGo(_messagePanel.gameObject);
        _messagePanel.Set(MainManager.MESSAGES[MainManager.MESSAGES.Count-1]);
        _animator.SetBool("open", false);
    }
}
