/*
 * Serializable group of a level number with arrays of red and blue sprites and sprite renderers.
 */
using UnityEngine;

[System.Serializable]
public class Level
{
    public int level;
    public Sprite[] redSprites;
    public SpriteRenderer[] redSpriteRenderers;
    public Sprite[] blueSprites;
    public SpriteRenderer[] blueSpriteRenderers;

}
