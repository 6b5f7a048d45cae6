// Stand-in for the RTLTMPro namespace (RTL TextMeshPro): the game only names it in a using, so it holds just a placeholder.
namespace RTLTMPro
{
    // Placeholder so the namespace exists; nothing in the game uses it.
    internal static class NamespacePlaceholder
    {
    }
}
