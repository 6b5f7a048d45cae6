// Namespace the game only names in a using directive (StikerManager, PreloadManager, OfflineBack); nothing in it is used.
namespace MainMenuApiRequests
{
}
