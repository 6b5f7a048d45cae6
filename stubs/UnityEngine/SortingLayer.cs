// Stand-in for UnityEngine.SortingLayer (Unity engine): the project's sorting layers; here only "Default".
namespace UnityEngine
{
    public struct SortingLayer
    {
        private SortingLayer(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public static SortingLayer[] layers => new[] { new SortingLayer("Default") };
    }
}
