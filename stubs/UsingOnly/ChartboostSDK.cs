// Stand-in for the ChartboostSDK namespace (Chartboost SDK): the game only names it in a using, so it holds just a placeholder.
namespace ChartboostSDK
{
    // Placeholder so the namespace exists; nothing in the game uses it.
    internal static class NamespacePlaceholder
    {
    }
}
