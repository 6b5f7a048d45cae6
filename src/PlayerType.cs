// Side of a unit or turn: Player is this device's side, Opponent the rival or bot, Other a draw.
public enum PlayerType
{
    Player,
    Opponent,
    Other
}
