// Stand-in game server: one registered player as the server keeps it (ids into the seed's catalogues).
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Player
    {
        public long ID;
        public string Name;
        public string Email;
        public string Country;
        public int MarketType;
        public int Star;
        public int Medal;
        public int Wins;
        public int Loses;
        public int Trophy;
        public int WarChest;
        public int ChestOpened;
        public int Tut;
        public bool IsPremium;
        public List<OwnedCard> Cards = new List<OwnedCard>();
        public List<DeckSlot> Grids = new List<DeckSlot>();
        public Dictionary<string, Progress> Achievements = new Dictionary<string, Progress>();
        public List<OwnedChest> Chests = new List<OwnedChest>();
        public List<OwnedSticker> Stickers = new List<OwnedSticker>();
        public OwnedTour Tour;
        public DateTime NextFreeChest;
        public DateTime NextWarChest;
        public HashSet<string> UsedCodes = new HashSet<string>();
        public HashSet<long> SeenMessages = new HashSet<long>();
        public HashSet<long> ClaimedMessages = new HashSet<long>();
        // Opened chests (user chest id -> chest id) whose video bonus may still be asked for once.
        public Dictionary<long, int> VideoBonusOpen = new Dictionary<long, int>();
        public DateTime ShopDay;
        public HashSet<long> BoughtShopCards = new HashSet<long>();
        public HashSet<long> BoughtShopItems = new HashSet<long>();

        public class OwnedCard
        {
            public uint ID;
            public uint CardId;
            public int Degree = 1;
            public int Number;
        }

        public class DeckSlot
        {
            public uint UserCardId;
            public int X;
            public int Y;
        }

        public class Progress
        {
            public int Value;
            public bool Claimed;
        }

        public class OwnedChest
        {
            public long ID;
            public int ChestId;
            public int Slot;
            public bool Unlocked;
            public DateTime? UnlockEndsAt;
        }

        public class OwnedSticker
        {
            public long ID;
            public int StickerId;
        }

        public class OwnedTour
        {
            public long ID;
            public int TourId;
            public int Win;
            public int Lose;
            public bool IsFinished;
            public DateTime CreateTime;
        }
    }
}
