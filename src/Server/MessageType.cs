// Kind of an inbox message, sent by the server as a number (Text=0, GoToUrl=1, Claim=2, GoToGameArea=3).
namespace Server
{
    public enum MessageType
    {
        Text,
        GoToUrl,
        Claim,
        GoToGameArea
    }
}
