// The game's HTTP verb for RequestManager.Send.
public enum RequestMethod
{
    GET,
    POST,
    PUT
}
