/*
 * Reads the first four comma-separated numbers between the first "(" and the first ")" as r, g, b
 * and a. Any that fail to parse become 0, so "(1,0,0,1)" gives opaque red.
 */
using UnityEngine;

public class ColorParse : MonoBehaviour
{
    public static Color Parse(string colorString)
    {
        var start = colorString.IndexOf("(");
        var count = colorString.IndexOf(")") - start - 1;
        var array = colorString.Substring(start+1,count).Split(',');
        float.TryParse(array[0], out var r);
        float.TryParse(array[1], out var g);
        float.TryParse(array[2], out var b);
        float.TryParse(array[3], out var a);
        return new Color(r,g,b,a);
    }
}
