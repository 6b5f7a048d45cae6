/*
 * Applies a configured sorting layer and order to a renderer once at Start, so it layers against
 * sprites by those values.
 */
using UnityEngine;

public class MeshSorting : MonoBehaviour
{
    [SerializeField] private Renderer renderer;

    [SerializeField] private string sortingLayerName;
    [SerializeField] private int sortingOrder;

    public void Start()
    {
        renderer.sortingLayerName = sortingLayerName;
        renderer.sortingOrder = sortingOrder;
    }
}
