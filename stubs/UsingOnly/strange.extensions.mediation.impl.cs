// Stand-in for the strange.extensions.mediation.impl namespace (StrangeIoC): the game only names it in a using, so it holds just a placeholder.
namespace strange.extensions.mediation.impl
{
    // Placeholder so the namespace exists; nothing in the game uses it.
    internal static class NamespacePlaceholder
    {
    }
}
