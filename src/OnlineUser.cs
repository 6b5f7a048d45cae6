/// <summary>
/// User id, name and level; the empty constructor leaves all fields at their defaults.
/// </summary>
public class OnlineUser {
	public uint id;
	public string name;
	public int level;

	public OnlineUser () {
	}

	public OnlineUser (uint userId, string name, int level) {
		id = userId;
		this.name = name;
		this.level = level;
	}
}
