// Namespace Server.MagicNode and its class Authentication, only named in MatchMakingManager's using directives; nothing in them is used.
namespace Server.MagicNode
{
    public static class Authentication
    {
    }
}
