/*
 * A deck, held as a list of match cards.
 */
using System.Collections.Generic;

public class MatchDeck  {
	public List<MatchCard> cards;
}
