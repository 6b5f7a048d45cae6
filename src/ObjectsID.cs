// Namespace the game only names in a using directive (AlbumManager); nothing in it is used.
namespace ObjectsID
{
}
