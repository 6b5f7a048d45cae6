using UnityEngine;

public class MeshSorting : MonoBehaviour
{
    [SerializeField] private Renderer renderer;

    [SerializeField] private string sortingLayerName;
    [SerializeField] private int sortingOrder;

    public void Start()
    {
        // Always uses the last sorting layer in the project list, so the serialized
        // sortingLayerName has no effect.
        renderer.sortingLayerName = SortingLayer.layers[SortingLayer.layers.Length - 1].name;
        renderer.sortingOrder = sortingOrder;
    }
}
