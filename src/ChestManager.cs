/*
 * Places each of the user's chests into its on-screen slot, once at start and again on each call
 * to Set.
 */
using Server;
using UnityEngine;

public class ChestManager : MonoBehaviour
{
    [SerializeField] private ChestObject[] _chests;
    [SerializeField] private ChestPanel _chestPanel;
    void Start()
    {
        Set();
    }


    public void Set()
    {
        var userChests = User.Instance.chests;
        for (int i = 0; i < userChests.Count; i++)
        {
            // Slot numbers start at 1, so slot 1 fills _chests[0].
            _chests[userChests[i].slot-1].Set(userChests[i],_chestPanel);
        }
    }
}
