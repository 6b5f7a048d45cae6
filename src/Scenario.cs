/*
 * Scenario record: name, description and image, the star cost to enter, rewards for a win, loss
 * and draw in normal and premium form, a minimum trophy count and a sort order.
 */
using Newtonsoft.Json;

public class Scenario {
	public uint ID;
	public string name;
	public string description;
	public string image;
	public int entrance_star;
	public int winner_reward;
	public int losser_reward;
	public int draw_reward;
	public int premium_winner_reward;
	public int premium_losser_reward;
	public int premium_draw_reward;
	public int minimum_trophy;
	public int order;
}
