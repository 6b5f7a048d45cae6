/*
 * Each time the marker's owner is enabled, it shows the marker if any of the user's cards is below
 * its top degree and holds at least the count its current degree needs.
 */
using System.Linq;
using Server;
using UnityEngine;

public class CheckUpgradableArmies : MonoBehaviour
{
    [SerializeField] private GameObject _upgradeAvailableGo;
    private void OnEnable()
    {
        if (User.Instance.cards.Any(t => t.degree != t.card.max_degree && t.number >= t.card.upgradeNumber[t.degree - 1 ]))
        {
            NGUITools.SetActive(_upgradeAvailableGo,true);
        }
        else
        {
            NGUITools.SetActive(_upgradeAvailableGo,false);
        }
    }
}
