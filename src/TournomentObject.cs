/*
 * Displays one tournament entry and handles entering it. Set stores the tour and a callback that
 * opens the tournament panel, and it marks lost rounds. It then shows a paid entrance with its
 * medal cost, a free entrance, or an enter button for a running tour. EntranceToTournoment reopens
 * the panel for a running tour and otherwise calls SendEnter, which pays through the server or
 * offers the shop.
 */
using System;
using UnityEngine;
using Server;

public class TournomentObject : MonoBehaviour
{
    [SerializeField]
    private Tour _tour;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UISprite _picSprite;
    [SerializeField]
    private UILabel _entranceLabel;
    [SerializeField]
    private GameObject _entranceGo;
    [SerializeField]
    private GameObject _enterGo;
    [SerializeField]
    private GameObject _freeEntranceGo;
    [SerializeField]
    private GameObject _winCountGo;
    private Action _showTournomentPanel;
    public Tour Tour
    {
        get{ return _tour; }
    }

    public void Set(Tour tour,Action showPanel)
    {
        _showTournomentPanel = showPanel;
        _tour = tour;
        _nameLabel.text = Localization.Get(_tour.name);
        _picSprite.spriteName = _tour.image;
        if (User.Instance.tour != null)
        {
            // One child of _winCountGo is marked lost per loss, so it needs at least as many
            // children as the loss count; with 3 losses, children 0, 1 and 2 are marked.
            for (int i = 0; i < User.Instance.tour.lose; i++)
            {
                _winCountGo.transform.GetChild(i).GetComponent<LoseCountObject>().SetLose();
            }
            // Three losses are treated like a finished tour: the entrance cost shows, and a click
            // pays for a new entry.
            if (User.Instance.tour.lose==3)
            {
                NGUITools.SetActive(_entranceGo, true);
                NGUITools.SetActive(_enterGo, false);
                NGUITools.SetActive(_freeEntranceGo, false);
                _entranceLabel.text = string.Format(Localization.Get("entranceTournoment"), _tour.entrance_medal);
            }
            else if (!User.Instance.tour.isFinished)
            {
                NGUITools.SetActive(_entranceGo, false);
                NGUITools.SetActive(_freeEntranceGo, false);
                NGUITools.SetActive(_enterGo, true);
            }
            else
            {
                NGUITools.SetActive(_entranceGo, true);
                NGUITools.SetActive(_enterGo, false);
                NGUITools.SetActive(_freeEntranceGo, false);
                _entranceLabel.text = string.Format(Localization.Get("entranceTournoment"), _tour.entrance_medal);
            }
            
        }
        else
        {
            // Without a current tour, a medal cost of zero shows the free entrance object instead
            // of a price.
            if (_tour.entrance_medal == 0)
            {
                NGUITools.SetActive(_entranceGo, false);
                NGUITools.SetActive(_freeEntranceGo, true);
                NGUITools.SetActive(_enterGo, false);
            }
            else
            {
                NGUITools.SetActive(_entranceGo, true);
                NGUITools.SetActive(_enterGo, false);
                NGUITools.SetActive(_freeEntranceGo, false);
                _entranceLabel.text = string.Format(Localization.Get("entranceTournoment"), _tour.entrance_medal);
            }
          
        }
    }

    public void EntranceToTournoment()
    {
        if (User.Instance.tour!=null)
        {
            // Uses the same order of checks as Set: only an unfinished tour whose loss count is
            // not three reopens the panel without a server call.
            if (User.Instance.tour.lose ==3)
            {
                SendEnter();
            }
            else if (!User.Instance.tour.isFinished)
            {
                _showTournomentPanel();
            }
            else
            {
                SendEnter();
            }
        }
        else
        {
            SendEnter();
        }
        
    }

    private void SendEnter()
    {
        // The medal check is local. On success the server's medal count and tour are stored before
        // the panel opens, so the panel sees the new tour.
        if (_tour.entrance_medal <= User.Instance.medal)
        {
            ServerManager.Instance.EnterTour(result =>
            {
                User.Instance.SetMedal(result.medal);
                User.Instance.tour = result.tour;
                _showTournomentPanel();
                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Finance")
                .SetEventAction("Sink Medal Enter to Tournoment: " + this._tour.entrance_medal));
            });
        }
        else
        {
            // With too few medals, the yes choice closes all pages, shows the shop on tab "1" and
            // closes the dialog; the other choice only closes it.
            DialogBox.Instance.ShowYesDialog(Localization.Get("lowMedalQ"), () =>
            {
                MainMenuUI.MainManager.Instance.CloseAllAndShowPage(MainMenuUI.MainManager.Instance.ShopPanel);
                MainMenuUI.MainManager.Instance.ShopPanel.GetComponent<MainMenuUI.ShopManager>().SetTab("1");
                DialogBox.Instance.Close();
            }, DialogBox.Instance.Close);
        }
    }

}
