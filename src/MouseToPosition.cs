/*
 * Samples the mouse position each frame and the screen size once a second, and turns positions
 * into fractions of the screen. For example, x 960 on a 1920-wide screen gives 0.5.
 */
using System.Collections;
using UnityEngine;

public class MouseToPosition : MonoBehaviour
{
    private Vector3 mouse;
    private Vector3 mouseInWorld;
    private Vector2 screenSize;

    public Vector2 GetMousePercent()
    {
        return new Vector2(mouse.x / screenSize.x, mouse.y / screenSize.y);
    }

    public Vector2 GetVectorPercent(Vector2 vec)
    {
        return new Vector2(vec.x / screenSize.x, vec.y / screenSize.y);
    }

    public float GetMousePercentX()
    {
        return mouse.x / screenSize.x;
    }

    public float GetMousePercentY()
    {
        return mouse.y / screenSize.y;
    }

    private void Start()
    {
        StartCoroutine(UpdateScreenSize());
    }
   
    private void Update()
    {
        mouse = Input.mousePosition;
    }

    private IEnumerator UpdateScreenSize()
    {
        while (true)
        {
            // The first size is set during Start, before the first yield.
            screenSize.Set(Screen.width, Screen.height);
            yield return new WaitForSeconds(1.0f);
        }
    }
}
