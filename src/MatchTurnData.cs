/*
 * Turn record: turn number, id, timeout flag and the health of each army on both sides.
 */
using System.Collections.Generic;

public class MatchTurnData {
	public bool timeOut;
	public int turn;
	public string id;
	public List<JsonArmy> leftArmies;
	public List<JsonArmy> rightArmies;
}

public class JsonArmy {
	public uint id;
	public int health;
}
