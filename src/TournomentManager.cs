/*
 * Builds the tournament screen from User.Instance.tour each time it is enabled: labels, picture,
 * loss markers and one roadmap entry per reward. Rewards already won go into _roadmapWinParent and
 * the rest into _roadmapParent. Clicking an entry hides the other entries' rewards and shows its
 * own. The match button asks the event manager for a tournament match.
 */
using Server;
using System.Collections;
using UnityEngine;

public class TournomentManager : MonoBehaviour {
    [SerializeField]
    private UILabel _nameLabel;

    [SerializeField]
    private UILabel _descriptionLabel;

    [SerializeField]
    private UISprite _picSprite;

    [SerializeField]
    private GameObject _winGo;

    [SerializeField]
    private RoadmapObject _roadmapPrefab;

    [SerializeField]
    private UIGrid _roadmapParent;

    [SerializeField]
    private UIGrid _roadmapWinParent;

    [SerializeField]
    private MainMenuUI.EventManager _eventManager;

    [SerializeField]
    private UIButton _matchBtn;

    [SerializeField]
    private UserTour _userTour;

    private void OnEnable() {
        Set();
    }

    private void Set() {
        DestroyRoadMaps();
        _userTour = User.Instance.tour;
        _nameLabel.text = Localization.Get(_userTour.tour.name);
        _descriptionLabel.text = Localization.Get(_userTour.tour.description);
        // Description text is aligned top-left for English and top-right for every other language.
        if (Localization.language == "English") {
            _descriptionLabel.pivot = UIWidget.Pivot.TopLeft;
        } else {
            _descriptionLabel.pivot = UIWidget.Pivot.TopRight;
        }
        _picSprite.spriteName = _userTour.tour.image;
        // Marks the first lose children of _winGo as lost, so _winGo must have at least that many
        // children.
        for (int i = 0; i < _userTour.lose; i++) {
            _winGo.transform.GetChild(i).GetComponent<LoseCountObject>().SetLose();
        }
        for (int i = 0; i < _userTour.tour.tourRewards.Count; i++) {
            // i <= win - 1 is the same as i < win. For example, with win 2 and five rewards,
            // rewards 0 and 1 go into the win grid with indexes 0 and 1. Rewards 2 to 4 go into
            // the other grid with indexes 0 to 2, which are their child positions there.
            bool isWinAble = i <= _userTour.win - 1;
            RoadmapObject roadmap = null;
            if (!isWinAble) {
                roadmap = NGUITools.AddChild(_roadmapParent.gameObject, _roadmapPrefab.gameObject)
                    .GetComponent<RoadmapObject>();
                // index is copied inside the loop so each callback keeps its own value.
                int index = i - _userTour.win;
                roadmap.Set(isWinAble, _userTour.tour.tourRewards[i], () => {
                    // The win grid is hidden first. DeactiveAllRewards then skips the same index
                    // in both grids, and the win-grid child it skips was already hidden by the
                    // previous call.
                    DeactiveAllRewardsWin();
                    DeactiveAllRewards(index);
                    roadmap.ShowReward();
                });

            } else {
                roadmap = NGUITools.AddChild(_roadmapWinParent.gameObject, _roadmapPrefab.gameObject)
                    .GetComponent<RoadmapObject>();
                int index = i;
                roadmap.Set(isWinAble, _userTour.tour.tourRewards[i], () => {
                    DeactiveAllRewardLose();
                    DeactiveAllRewards(index);
                    roadmap.ShowReward();
                });
            }

        }

        StartCoroutine(RepositionGrid());
        EventDelegate.Set(_matchBtn.onClick, () => {
            _eventManager.RequestTournomentMatch();
        });
    }


    /// <summary>
    /// Both grids are cleared here; Destroy takes effect at the end of the frame, so
    /// childCount does not change during the loop.
    /// </summary>
    public void DestroyRoadMaps() {
        if (_roadmapParent.transform.childCount > 0) {
            for (int i = 0; i < _roadmapParent.transform.childCount; i++) {
                Destroy(_roadmapParent.transform.GetChild(i).gameObject);

            }
        }
        for (int i = 0; i < _roadmapWinParent.transform.childCount; i++) {
            Destroy(_roadmapWinParent.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Hides every reward except the child at index, checking the same position in both grids.
    /// </summary>
    private void DeactiveAllRewards(int index) {
        for (int i = 0; i < _roadmapParent.transform.childCount; i++) {
            if (i != index) {
                _roadmapParent.transform.GetChild(i).GetComponent<RoadmapObject>().HideReward();
            }
        }
        if (_roadmapWinParent.transform.childCount > 0) {
            for (int i = 0; i < _roadmapWinParent.transform.childCount; i++) {
                if (i != index) {
                    _roadmapWinParent.transform.GetChild(i).GetComponent<RoadmapObject>().HideReward();
                }
            }
        }
    }

    private void DeactiveAllRewardsWin() {
        if (_roadmapWinParent.transform.childCount > 0) {
            for (int i = 0; i < _roadmapWinParent.transform.childCount; i++) {
                _roadmapWinParent.transform.GetChild(i).GetComponent<RoadmapObject>().HideReward();

            }
        }
    }

    private void DeactiveAllRewardLose() {
        for (int i = 0; i < _roadmapParent.transform.childCount; i++) {
            _roadmapParent.transform.GetChild(i).GetComponent<RoadmapObject>().HideReward();
        }
    }

    /// <summary>
    /// Laying out is delayed by 0.1 s, which gives the children destroyed by DestroyRoadMaps time
    /// to disappear first.
    /// </summary>
    private IEnumerator RepositionGrid() {
        yield return new WaitForSeconds(0.1f);
        _roadmapParent.Reposition();
        _roadmapWinParent.Reposition();
    }
}
