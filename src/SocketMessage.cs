// A realtime server message ("serverMessage" event): its event name and payload.
public class SocketMessage
{
    public string eventName;
    public object data;
}
