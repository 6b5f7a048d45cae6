/*
 * Publishes the serialized textures to a static array on enable for lookup by exact name; the last
 * enabled instance wins, and a name with no match returns null.
 */
using UnityEngine;

public class LoadTextures : MonoBehaviour
{
    [SerializeField] private Texture[] resourceTexture;
    static Texture[] textures;

    private void OnEnable()
    {
        textures = resourceTexture;
    }

    public static Texture LoadTexture(string textureName)
    {
        foreach (var t in textures)
        {
            if (textureName == t.name)
            {
                return t;
            }
        }

        return null;
    }
}
