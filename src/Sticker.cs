/// <summary>
/// Sticker with its id and name, linked to a StickerDB entry that carries id, name, sku and order.
/// </summary>
public class Sticker {
	public long ID;
	public string name;
	public StickerDB stickerDB;
}

public class StickerDB {
	public int ID {
		get;
		set;
	}
	public string name {
		get;
		set;
	}
	public string sku {
		get;
		set;
	}
	public int order {
		get;
		set;
	}
}
