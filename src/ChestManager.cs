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
        var _userChests = User.Instance.chests;
        for (int i = 0; i < _userChests.Count; i++)
        {
            // Slots are numbered from 1, so slot 1 goes to element 0 of _chests.
            _chests[_userChests[i].slot-1].Set(_userChests[i],_chestPanel);
        }
    }
}
