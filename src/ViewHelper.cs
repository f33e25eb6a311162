/*
 * Static helpers for UI layout and for turning integer record times into text.
 */
using UnityEngine;

public class ViewHelper
{
    public static int IPHONE_X_OFFSET_X = 75;

    public static void MoveRectTransform(GameObject obj, float x, float y)
    {
        RectTransform rectTransform = obj.GetComponent<RectTransform>();

        Vector2 pos = rectTransform.anchoredPosition;

        pos.x += x;
        pos.y += y;

        rectTransform.anchoredPosition = pos;
    }

    public static bool IsMatchedIPhoneXScreenSize()
    {
        return Screen.width == 2436 && Screen.height == 1125;
    }

    /// <summary>
    /// Integer division runs before FloorToInt: 12345 gives 12 and 34, shown as 12.34, and the
    /// third digit is dropped.
    /// </summary>
    public static string FormatRecord(int record)
    {
        return string.Format("{0:D1}.{1:D2}", Mathf.FloorToInt(record / 1000), Mathf.FloorToInt((record % 1000) / 10));
    }

    /// <summary>
    /// The last two digits already form the fraction here, so 1234 shows as 12.34.
    /// </summary>
    public static string FormatLeaderboardRecord(long record)
    {
        return string.Format("{0:D1}.{1:D2}", Mathf.FloorToInt(record / 100), Mathf.FloorToInt(record % 100));
    }
}
