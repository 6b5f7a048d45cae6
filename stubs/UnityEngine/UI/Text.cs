// Stand-in for UnityEngine.UI.Text (Unity UI): the game only names the UnityEngine.UI namespace in usings
// and uses none of its types; this label holder keeps the namespace present.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }
}
