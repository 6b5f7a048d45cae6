/*
 * One tour reward: its type, its amount and its place in the order.
 */
using UnityEngine;

public class TourReward {
	public TourRewardType type;
	public int amount;
	public int order;
}
