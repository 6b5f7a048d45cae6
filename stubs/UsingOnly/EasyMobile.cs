// Stand-in for the EasyMobile namespace (Easy Mobile): the game only names it in a using, so it holds just a placeholder.
namespace EasyMobile
{
    // Placeholder so the namespace exists; nothing in the game uses it.
    internal static class NamespacePlaceholder
    {
    }
}
