/*
 * Gives spaced, readable names for the three flipper values of BodyPart. Every other value falls
 * back to its enum name.
 */
using UnityEngine;

public static class WhaleEnumExtentions
{
    public static string ToNiceString(this BodyPart b)
    {
        switch (b)
        {
            case BodyPart.LeftFlipper:
                return "Left Flipper";
            case BodyPart.RightFlipper:
                return "Right Flipper";
            case BodyPart.BothFlippers:
                return "Both Flippers";
            default:
                return b.ToString();
        }
    }
}
