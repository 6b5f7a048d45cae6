// Namespace the game only names in a using directive (ChestPanel); nothing in it is used.
namespace Assets.NGUI.Scripts
{
}
