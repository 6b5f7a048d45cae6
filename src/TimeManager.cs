/*
 * Keeps countdowns, in seconds, for unlocking chests (by chest ID), the free chest, the war chest
 * and the shop offer. StartTimeManager and SetOfferRemaining copy the starting values from User
 * and the shop data. Start starts a thread that creates a System.Timers.Timer firing every 1000
 * ms. Each tick queues the decrement through UnityThread.executeInFixedUpdate, so the counters
 * change in Unity's fixed update and not on the timer thread.
 */
using Server;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using UnityEngine;

public class TimeManager : MonoBehaviour {
    private static TimeManager _instance;
    private Dictionary<long, double> _chestRemainingTime = new Dictionary<long, double>();
    private double _freeChestRemainingTime;
    private double _warChestRemainingTime;
    private double _offerRemainingTime;
    public static TimeManager Instance {
        get {
            if (_instance == null) {
                // The scene's TimeManager assigns itself in its constructor and in Start; failing
                // that, it is looked up among the active objects.
                _instance = FindObjectOfType<TimeManager>();
            }

            return _instance;
        }
    }

    private TimeManager() {
        _instance = this;
    }

    public double FreeChestRemainingTime {
        get { return _freeChestRemainingTime; }
        set { _freeChestRemainingTime = value; }
    }

    public double WarChestRemainingTime {
        get { return _warChestRemainingTime; }
        set { _warChestRemainingTime = value; }
    }

    public Dictionary<long, double> ChestRemainingTime {
        get { return _chestRemainingTime; }
        set { _chestRemainingTime = value; }
    }

    public void StartTimeManager() {
        SetChestRemainingTime();
        SetFreeChestRemainingTime();
        SetWarChestRemainingTime();
    }

    public void SetOfferRemaining() {
        // The offer countdown runs only after this call sets setOfferShop.
        _offerRemainingTime = MainMenuUI.MainManager.USERSHOP.remainingTime;
        setOfferShop = true;
    }



    /// <summary>
    /// Replaces the whole dictionary with the chests that are unlocking, so chests that have
    /// finished or are not yet unlocking drop out.
    /// </summary>
    public void SetChestRemainingTime() {
        _chestRemainingTime = new Dictionary<long, double>();
        List<UserChest> chests = User.Instance.chests;
        if (chests.Count > 0) {
            foreach (UserChest chest in chests) {
                if (chest.unlocking) {
                    _chestRemainingTime.Add(chest.ID, (double) chest.remainingUnlockingTime);
                }
            }
        }
    }

    public void SetFreeChestRemainingTime() {
        _freeChestRemainingTime = User.Instance.remainingTimeToFreeChest;
    }

    public void SetWarChestRemainingTime() {
        _warChestRemainingTime = User.Instance.remainingTimeToWarChest;
    }

    void Start () {
        Thread thread = new Thread(StartTimer);
        thread.Start();
        _instance = this;
    }

    private void StartTimer() {
        System.Timers.Timer aTimer = new System.Timers.Timer();
        aTimer.Interval = 1000;
        aTimer.Start();
        aTimer.Elapsed +=
            delegate(object o, ElapsedEventArgs e) {
                UpdateThread();
            };
    }

    private bool setOfferShop;
    private void UpdateThread() {
        // Chest times have no lower limit and keep going below zero. The free-chest and war-chest
        // times stop once they are no longer above zero.
        UnityThread.executeInFixedUpdate(() => {

            if (_chestRemainingTime.Count > 0) {
                // The keys are copied first, because assigning through the indexer while
                // enumerating Keys would invalidate the enumerator.
                foreach (long key in _chestRemainingTime.Keys.ToArray()) {
                    _chestRemainingTime[key] = _chestRemainingTime[key] - 1;
                }
            }
            if (_freeChestRemainingTime > 0)
                _freeChestRemainingTime = _freeChestRemainingTime - 1;
            if (_warChestRemainingTime > 0)
                _warChestRemainingTime = _warChestRemainingTime - 1;

            if (setOfferShop) {
                // The offer keeps counting to -30 before the shop is requested again. For example,
                // starting at 10 it reaches -30 after 40 ticks, and the 41st tick resets it to 0
                // and calls GetUserShop.
                if (_offerRemainingTime > -30) {
                    _offerRemainingTime = _offerRemainingTime - 1;
                } else {
                    setOfferShop = false;
                    _offerRemainingTime = 0;
                    MainMenuUI.MainManager.Instance.GetUserShop();
                }
            }
        });
    }
}
