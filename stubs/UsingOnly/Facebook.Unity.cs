// Stand-in for the Facebook.Unity namespace (Facebook SDK for Unity): the game only names it in a using, so it holds just a placeholder.
namespace Facebook.Unity
{
    // Placeholder so the namespace exists; nothing in the game uses it.
    internal static class NamespacePlaceholder
    {
    }
}
