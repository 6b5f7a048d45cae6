/*
 * Reward for a tour win: stars, medals, and a card with its amount.
 */
using UnityEngine;
using Server;

public class TourWinReward {
	public int star;
	public int medal;
	public Card card;
	public int cardAmount;
}
