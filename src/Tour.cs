/*
 * Tour record with an entry medal cost, its rewards list, start date and availability flag;
 * [Serializable] marks it for serialization.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class Tour {
	public int ID;
	public string name;
	public string description;
	public string image;
	public string mode;
	public int entrance_medal;
	public List<TourReward> tourRewards;
	public DateTime startDate;
	public bool isAvailable;
}
