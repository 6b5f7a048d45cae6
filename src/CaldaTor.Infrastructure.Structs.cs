// Namespace the game only names in a using directive (OpenChestManager); nothing in it is used.
namespace CaldaTor.Infrastructure.Structs
{
}
