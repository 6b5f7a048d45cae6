// Stand-in for NGUI's UIWidget: a drawn UI element that holds its colour, alpha, size and pivot (nothing is drawn).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        TopRight,
        Center,
    }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public float alpha
    {
        get
        {
            return color.a;
        }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }
}
