/*
 * A chest in one of the player's slots, with its remaining unlock time and flags that show whether
 * it is unlocking or already unlocked.
 */
using JetBrains.Annotations;
using System.Security.AccessControl;
using UnityEngine;

namespace Server
{
   public class UserChest
   {
       public long ID { get; set; }

       public Chest chest { get; set; }

       public int slot { get; set; }
        
       public long remainingUnlockingTime;

       public bool unlocking { get; set; }

       public bool unlocked { get; set; }
    }
}
