/*
 * Moves the main game window on its current display, placing it at the top-left corner on Awake
 * when Screen.width exceeds 1200 pixels.
 */
using UnityEngine;
using UnityEngine.UI;


public class WORLD_WindowPosition : MonoBehaviour
{

    public static void SetPosition(int x, int y)
    {
        // Coordinates are pixel offsets on the display the window already occupies.
        Screen.MoveMainWindowTo(Screen.mainWindowDisplayInfo, new Vector2Int(x, y));
    }

    void Awake()
    {
        if (Screen.width > 1200)
        {
            SetPosition(0, 0);
        }
    }

    public void setpos(int x, int y)
    {
        SetPosition(x, y);
    }
}
