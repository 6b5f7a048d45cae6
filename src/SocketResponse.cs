// The acknowledgement of an emitted socket event; the game reads none of its contents.
public class SocketResponse
{
}
