/*
 * Sets the orthographic camera size each frame, in play mode and in the editor, from a quadratic
 * in the screen aspect ratio.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ResCamera : MonoBehaviour
{

    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        this.GetComponent<Camera>().orthographicSize = Mathf.Max(1,size);
    }
    float size
    {
        get
        {
            float aspect = Screen.width *1.0f / Screen.height * 1.0f;
            // Rounded up to hundredths: aspect 16/9 gives 0.9998, shown as 1.00, and aspect 4/3
            // gives 1.3310, shown as 1.34.
            return Mathf.CeilToInt((0.4522f * aspect * aspect - 2.152f * aspect + 3.3964f)*100)/100.0f;
        }
    }
}
