// Stand-in for NGUI's NGUITools: activating objects and adding prefab clones as children.
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    // Clones the prefab under the parent, at the parent's origin with unit scale (layers are not kept here).
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }

    public static GameObject AddChild(Transform parent, GameObject prefab)
    {
        return AddChild(parent != null ? parent.gameObject : null, prefab);
    }
}
