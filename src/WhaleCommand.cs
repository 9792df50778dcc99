/*
 * Serializable data records that pair body parts with positions. A WhaleCommand moves one part to
 * a position. A PositionAction is a from-to transition with value equality. A BodyPartPosition is
 * a part and position pair that defaults to Undefined.
 */
using System;
using UnityEngine;

// =================================================  Data =================================================
[Serializable]
public class WhaleCommand
{
    public BodyPart bodyPart;
    public Position position;

    public override string ToString()
    {
        return "" + bodyPart + " " + position;
    }
}

[Serializable]
public class PositionAction
{
    public BodyPart bodyPart;
    public Position fromPosition;
    public Position toPosition;

    /// <summary>
    /// Combines the three fields starting from 13 and multiplying by 7 at each step. It uses the
    /// same fields as Equals, so equal actions hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        int a = 13;
        a = a * 7 + bodyPart.GetHashCode();
        a = a * 7 + fromPosition.GetHashCode();
        a = a * 7 + toPosition.GetHashCode();

        return a;
    }

    public override bool Equals(object obj)
    {
        // The exact type match means an instance of a subclass never equals a PositionAction.
        if (obj != null && obj.GetType() == typeof(PositionAction))
        {
            var p = (PositionAction)obj;
            return p.toPosition == toPosition && p.fromPosition == fromPosition && p.bodyPart == bodyPart;
        }
        return false;
    }
}

[Serializable]
public class BodyPartPosition
{
    public BodyPart bodyPart = BodyPart.Undefined;
    public Position position = Position.Undefined;
}
