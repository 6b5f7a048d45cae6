/*
 * Data for one message sent to users: its title and text, a redirect target, a time window from
 * fromTime to toTime, its type and sender, and an amount that can be claimed with the given claim
 * type.
 */
using System;
using Newtonsoft.Json;

namespace Server
{
    public class Message
    {
        public long id { get; set; }

        public string title { get; set; }

        public string message { get; set; }
        
        public string redirectTo { get; set; }

        public DateTime fromTime { get; set; }      

        public DateTime toTime { get; set; }

        public MessageType type { get; set; }
        
        public int claimAmunt { get; set; }
        
        public MessageClaimType claimType { get; set; }
        
        public SenderType senderType { get; set; }

        public bool available { get; set; }

        
    }
}
