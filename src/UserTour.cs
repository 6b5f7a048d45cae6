/*
 * A user's entry in a tour, counting wins and losses, with a finished flag and creation time.
 */
using System;

[Serializable]
public class UserTour {
	public long ID;
	public Tour tour;
	public int user_ID;
	public int win;
	public int lose;
	public bool isFinished;
	public DateTime createTime;
}
