// Namespace the game only names in a using directive (MatchUIManager); nothing in it is used.
namespace TrueSyncExample
{
}
