/*
 * Looks up an army's texture by name, team color and level from a table set in the inspector.
 * Awake copies that table into a static array, so GetTexture works only after some
 * ArmyTextureManager has woken; before then the array is null. The team is blue unless the stored
 * "Color" preference parses to red.
 */
using System;
using UnityEngine;

public class ArmyTextureManager : MonoBehaviour
{
    public ArmyTextureObject[] ArmyTextureObjects;

    /// <summary>
    /// Static so that GetTexture needs no instance; if several managers wake, the last one's table
    /// is used.
    /// </summary>
    private static ArmyTextureObject[] _textures;

    private void Awake()
    {
        _textures = ArmyTextureObjects;
    }


    private static ArmyTextureManager _instacne;

    public static ArmyTextureManager Instacne
    {
        get
        {
            // Found among active objects on first use, then cached.
            if (_instacne == null) _instacne = FindObjectOfType<ArmyTextureManager>();
            return _instacne;
        }
    }


    public static Texture GetTexture(string armyName,int  level = 0,bool hasAnother = false)
    {
        foreach (var t in _textures)
        {
            // The first entry with an exact name match decides the result; if no name matches, the
            // method returns null.
            if(t.name==armyName) 
                
                if(!hasAnother)
                {
                    // Multi-tier armies pick by level: 17 and above use index 2, 10 to 16 use
                    // index 1, and below 10 use index 0. For example, level 12 on the red team
                    // gives redTextures[1]. Single-tier armies use index 0 at every level.
                    if (t.redTextures.Length>1)
                    {
                        if (level>=17)
                        {
                            if (IsBlue)
                            {
                                return t.blueTextures[2];
                            }
                            return t.redTextures[2];
                        }
                        else if (level>=10)
                        {
                            if (IsBlue)
                            {
                                return t.blueTextures[1];
                            }
                            return t.redTextures[1];
                        }
                        else
                        {
                            if (IsBlue)
                            {
                                return t.blueTextures[0];
                            }
                            return t.redTextures[0];
                        }
                    }
                    else
                    {
                        if (IsBlue)
                        {
                            return t.blueTextures[0];
                        }
                        return t.redTextures[0];
                    }
                }
                else
                {
                    // The alternate set ignores level and always uses index 0.
                    if (IsBlue)
                    {
                        return t.anotherBlueTextures[0];
                    }
                    return t.anotherRedTextures[0];
                }
        }

        return null;
    }


    private static bool IsBlue
    {
        get
        {
            if (ColorParse.Parse(PlayerPrefs.GetString("Color"))==Color.red)
            {
                return false;
            }
            return true;
        }
    }

}

/// <summary>
/// One army's textures. name must equal the armyName passed to GetTexture, and each array is
/// indexed by tier.
/// </summary>
[Serializable]
public class ArmyTextureObject
{
    public string name;
    public Texture[] redTextures;
    public Texture[] blueTextures;
    
    public Texture[] anotherRedTextures;
    public Texture[] anotherBlueTextures;

}
