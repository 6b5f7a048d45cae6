// Stand-in for NGUI's UITexture: a widget that holds its texture and shader.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Shader shader;
}
