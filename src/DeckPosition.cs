/*
 * Pair of integer x and y coordinates giving a card's place in a deck.
 */
using Newtonsoft.Json;

public class DeckPosition {
	public int x;
	public int y;
}
