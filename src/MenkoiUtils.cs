using UnityEngine;

/// <summary>
/// Small input and sprite helpers shared by the mini-games and dialogs.
/// </summary>
public static class MenkoiUtils
{
    /// <summary>
    /// True on the frame a mouse button goes down or a touch begins.
    /// </summary>
    public static bool IsTapping()
    {
        if(Input.GetMouseButtonDown(0))
        {
            return true;
        }

        for(int i = 0; i < Input.touchCount; i++)
        {
            if(Input.GetTouch(i).phase == TouchPhase.Began)
            {
                return true;
            }
        }

        return false;
    }

    public static Sprite CreateSpriteFromTexture(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
