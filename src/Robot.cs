// Namespace the game only names in a using directive (ArmyTutorial); nothing in it is used.
namespace Robot
{
}
