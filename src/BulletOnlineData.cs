/*
 * A data record that holds a string id, a card number and a data string.
 */
using UnityEngine;

public class BulletOnlineData {
    public string id;
    public uint cardId;
    public string data;
}
