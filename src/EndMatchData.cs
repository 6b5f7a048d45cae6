/*
 * Match result record: winner and loser names, a draw flag and the match id.
 */
using UnityEngine;
using Newtonsoft.Json;

public class EndMatchData {
	public string winner;
	public string looser;
	public bool is_draw;
	public string match_id;
}
