/*
 * Links a user card to its current health and its position in the deck.
 */
using Server;

public class MatchCard {
	public UserCard card;
	public int health;
	public DeckPosition deckPosition;
}
