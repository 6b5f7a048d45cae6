// What the pre-match intro shows of one player: name, trophies, team colour, and whether they start.
using UnityEngine;

public class UserTinyData
{
    public string name;
    public int trophy;
    public bool isFirst;
    public Color color;
}
