/*
 * Holds one typed value for comparison and display. A bit-flag Context says what the value
 * measures, and a ValueType says its shape: a boolean, a single number, a min–max range, a
 * position, an object name, or raw text still to be resolved. Unevaluated values are resolved
 * through Keywords once a concrete context is requested, by GetEvaluatedVariableForContext or
 * FormattedString. Each comparison first calls CheckContext, then switches on the receiver's exact
 * context: linear contexts compare on the number line, while absolute angles are re-centred around
 * this value's midpoint first. Angular comparisons keep their working values in public properties
 * that every call overwrites.
 */
using System;
using UnityEngine;


[Serializable]
public class Variable
{
    /// <summary>
    /// Each single context owns one bit, so a raw variable can carry several candidate contexts at
    /// once. The tests in this class use bitwise AND, so sharing any one bit counts as a match.
    /// </summary>
    [Flags]
    public enum Context : uint
    {
        Undefined                   = 0,
        Depth                       = 1 << 0,
        Distance                    = 1 << 1,
        Speed                       = 1 << 2,
        AngleAbsoluteDirection      = 1 << 3,
        AngleAbsoluteTilt           = 1 << 4,
        AngleAbsoluteRoll           = 1 << 5,
        AngleRelativeDirection      = 1 << 6,
        AngleRelativeTilt           = 1 << 7,
        AngleRelativeRoll           = 1 << 8,
        Position                    = 1 << 9,
        Boolean                     = 1 << 10,
        Object                      = 1 << 11,
        /// <summary>
        /// 0xFFF sets bits 0 to 11, which covers every single flag above.
        /// </summary>
        Anything                    = 0xFFF,
        /// <summary>
        /// 0x1FF sets bits 0 to 8, Depth through AngleRelativeRoll, and leaves out Position,
        /// Boolean and Object.
        /// </summary>
        Number                      = 0x1FF,
    } 

    public enum ValueType
    {
        Boolean,
        StrictValue,
        RangedValue,
        PositionValue,
        StringValue,
        Unevaluated
    }

    public enum FormattingHint
    {
        Unknown,
        Simple,
        FromStack,
        InGameVariable
    }

    /// <summary>
    /// May hold several flags while Type is Unevaluated. The comparison switches match it by exact
    /// value, so a combined value other than Number reaches none of their named cases.
    /// </summary>
    public Context ValueContext;

    public ValueType Type;

    /// <summary>
    /// A strict value stores the same number in both. The ranged constructors keep MinValue no
    /// greater than MaxValue.
    /// </summary>
    public float MinValue;
    public float MaxValue;

    public Position PositionValue;

    public bool BoolValue;

    public string ObjectNameValue;

    Variable()
    {
    }

    /// <summary>
    /// Builds a new instance from another's raw text, context, bounds, boolean, position and kind.
    /// </summary>
    public Variable(Variable var)
    {
        RawString = var.RawString;
        ValueContext = var.ValueContext;
        MinValue = var.MinValue;
        MaxValue = var.MaxValue;
        BoolValue = var.BoolValue;
        PositionValue = var.PositionValue;
        Type = var.Type;
    }

    /// <summary>
    /// Keeps the raw text and the candidate contexts but no number; the value is supplied later
    /// through GetEvaluatedVariableForContext.
    /// </summary>
    public Variable(string raw, Context type)
    {        
        RawString       = raw;
        this.ValueContext    = type;
        this.Type       = ValueType.Unevaluated;
    }

    public Variable(bool trueFalse)
    {
        ValueContext = Context.Boolean;
        Type = ValueType.Boolean;
        BoolValue = trueFalse;
    }

    public Variable(string raw, Context type, float value)
        : this(type, value)
    {
        RawString = raw;
    }

    /// <summary>
    /// Stores one number as a zero-width range: (Speed, 5) gives MinValue = MaxValue = 5.
    /// </summary>
    public Variable(Context type, float value)
    {
        this.ValueContext = type;
        MinValue = MaxValue = value;
        Type = ValueType.StrictValue;
    }

    /// <summary>
    /// Orders the bounds, so (Depth, 10, 3) stores MinValue 3 and MaxValue 10. The range
    /// comparisons below read MinValue as the lower edge and rely on this.
    /// </summary>
    public Variable(Context type, float minValue, float maxValue)
    {
        this.ValueContext = type;
        MinValue = Mathf.Min(minValue, maxValue);
        MaxValue = Mathf.Max(minValue, maxValue);
        Type = ValueType.RangedValue;
    }

    public Variable(string raw, Context type, float minValue, float maxValue)
        : this(type, minValue, maxValue)
    {        
        RawString       = raw;
    }

    public Variable(Position position)
    {
        this.ValueContext    = Context.Position;
        PositionValue   = position;
        Type            = ValueType.PositionValue;
    }

    //Objects
    public Variable(string objectName)
    {
        // The name is kept both as RawString and as ObjectNameValue, so FormattedString shows it
        // through the StringValue case.
        this.ValueContext    = Context.Object;
        RawString       = objectName;
        ObjectNameValue = objectName;
        Type            = ValueType.StringValue;
      
    }

    /// <summary>
    /// Set only by the constructors and SetRawString.
    /// </summary>
    public string RawString { get; private set; }
    public FormattingHint FormatHint { get; set; }

    /// <summary>
    /// An exact AngleAbsoluteDirection context is rendered as a compass name from AverageValue
    /// before Type is checked. Other numbers use one decimal: 12.34 gives "12.3", and a range from
    /// 2 to 7.5 gives "2.0↔7.5".
    /// </summary>
    public string FormattedString(Context context = Context.Anything)
    {
        if (ValueContext == Context.AngleAbsoluteDirection)
        {
            return Keywords.GetCompassDirectionSmartName(AverageValue);
        }

        switch(Type)
        {
            case ValueType.Boolean:
                return BoolValue.ToString();
            case ValueType.StrictValue:
                return Value.ToString("0.0");
            case ValueType.RangedValue:
                return MinValue.ToString("0.0") + "↔" + MaxValue.ToString("0.0");
            case ValueType.PositionValue:
                return Keywords.KeywordFor(PositionValue);
            case ValueType.StringValue:
                return RawString;
            case ValueType.Unevaluated:
                // Resolution happens only when a specific context is passed; with the default
                // Anything the result is "Unsure". The resolved result is formatted with the
                // default context, so a result that is still unevaluated prints "Unsure" rather
                // than resolving again. Resolution throws when the contexts share no flag.
                if (context != Context.Anything)
                    return GetEvaluatedVariableForContext(context).FormattedString();
                return "Unsure";
            default:
                return RawString;
        }
    }

    /// <summary>
    /// For a range this is the lower bound, not the midpoint; for a strict value both bounds are
    /// equal.
    /// </summary>
    public float Value
    {
        get{ return MinValue; }
    }

    /// <summary>
    /// Midpoint for ranges, so 10 to 20 gives 15; every other kind returns Value.
    /// </summary>
    public float AverageValue
    {
        get
        {
            if (Type == ValueType.RangedValue)
            {
                return (MinValue + MaxValue) / 2;
            }
            return Value;
        }
    }

    /// <summary>
    /// Adds or subtracts whole turns until the angle lies within 180 degrees of center. Value 350
    /// with center 10 becomes -10, and value -200 with center 0 becomes 160.
    /// </summary>
    static float WrapToCenter(float value, float center)
    {
        while (value < center - 180) value += 360;
        while (value > center +180) value -= 360;
        return value;
    }



    /// <summary>
    /// Any shared flag is enough. An unevaluated variable is handed to Keywords with the requested
    /// context, and an evaluated one returns this same instance. With no shared flag the error is
    /// logged and IncorrectContextException is thrown, so callers can test IsCorrectContext first.
    /// </summary>
    public Variable GetEvaluatedVariableForContext(Context context)
    {
        if ((ValueContext & context) != 0)
        {
            if (Type == ValueType.Unevaluated)
            {
                return Keywords.GetUnevaluatedVariableUsingContext(this, context);
            }

            return this;
        }
        Debug.LogError("Cannot evaluate, the variable, \"" + RawString + "\" does not have the " + context + " context");
        throw new IncorrectContextException();
    }

    /// <summary>
    /// Returns the same instance so the setter can be chained after a constructor.
    /// </summary>
    public Variable SetRawString(string raw)
    {
        RawString = raw;
        return this;
    }

    /// <summary>
    /// Chainable in the same way as SetRawString.
    /// </summary>
    public Variable SetFormattingHint(FormattingHint formatHint)
    {
        FormatHint = formatHint;
        return this;
    }



   





    /// <summary>
    /// True when any flag is shared, not all of them, so a Number variable is correct for Speed.
    /// </summary>
    public bool IsCorrectContext(Context contextType)
    {
        return (ValueContext & contextType) != 0;
    }

    public static bool HasOverlappingContext(Context contextType1, Context contextType2)
    {
        return (contextType1 & contextType2) != 0;
    }

    /// <summary>
    /// Inclusive at both ends, using this variable's bounds.
    /// </summary>
    public bool Contains(float variable)
    {
        return Contains(this.MinValue, variable, this.MaxValue);
    }

    public static bool Contains(float min, float variable, float max)
    {
        return min <= variable && variable <= max;
    }

    /// <summary>
    /// True when either closed interval holds an endpoint of the other, which with ordered bounds
    /// means they overlap. [0,10] and [5,20] match through 5; [0,1] and [2,3] do not.
    /// </summary>
    public static bool BiContains(float min1, float max1, float min2, float max2)
    {
        return Variable.Contains(min1, min2, max1) ||
        Variable.Contains(min1, max2, max1) ||
        Variable.Contains(min2, min1, max2) ||
        Variable.Contains(min2, max1, max2);
    }

    /// <summary>
    /// Throws IncomparibleContextException when the two contexts share no flag, and
    /// UndefinedContextException when the receiver's context is zero.
    /// </summary>
    static void CheckContext(Variable a, Variable b)
    {
        if (!Variable.HasOverlappingContext(a.ValueContext, b.ValueContext))
        {
            Debug.LogError("Cannot compare context of " + a.ValueContext + " and " + b.ValueContext);
            throw new IncomparibleContextException();
        }

        if (a.ValueContext == Context.Undefined)
        {
            throw new UndefinedContextException();
        }
    }

    /// <summary>
    /// Only the receiver's exact context picks the branch; the other's context just has to share a
    /// flag, so a Number receiver can be compared with a Speed one. Boolean, Object, Anything and
    /// combined flags other than Number return InvalidContext.
    /// </summary>
    public ConditionResult IsEqualTo(Variable other)
    {
        CheckContext(this, other);

        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                return IsEqualTo_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsEqualTo_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
            case Context.Position:  
                // Both sides must be exactly Position, and equality uses the Position type's ==
                // operator.
                if(other.ValueContext == Context.Position)
                {
                    return PositionValue == other.PositionValue ? ConditionResult.True : ConditionResult.False;
                }      
                break;
        }
        return ConditionResult.InvalidContext;
    }

    /// <summary>
    /// For absolute angles, less than means anticlockwise of the other value after re-centring.
    /// </summary>
    public ConditionResult IsLessThan(Variable other)
    {
        CheckContext(this, other);
        
        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                return IsLessThan_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsAntiClockwiseOf_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
        }
        return ConditionResult.InvalidContext;
    }

    public ConditionResult IsLessThanOrEqualTo(Variable other)
    {
        CheckContext(this, other);
        
        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                // Overlapping ranges count as equal, so they pass this test even though neither is
                // strictly less.
                return IsLessThan_Ranged_Value(other) || IsEqualTo_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsAntiClockwiseOf_Angular_Ranged_Value(other) || IsEqualTo_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
        }
        return ConditionResult.InvalidContext;
    }

    public ConditionResult IsGreaterThan(Variable other)
    {
        CheckContext(this, other);

        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                return IsGreaterThan_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsClockwiseOf_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
        }
        return ConditionResult.InvalidContext;
    }

    public ConditionResult IsGreaterThanOrEqualTo(Variable other)
    {
        CheckContext(this, other);
        
        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                return IsGreaterThan_Ranged_Value(other) || IsEqualTo_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsClockwiseOf_Angular_Ranged_Value(other) || IsEqualTo_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
        }
        return ConditionResult.InvalidContext;
    }

    /// <summary>
    /// Defined only for absolute angles. Linear contexts give InvalidContext, and any other context
    /// gives Undefined, unlike the comparisons above.
    /// </summary>
    public ConditionResult IsLeftOf(Variable other)
    {
        CheckContext(this, other);

        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                return ConditionResult.InvalidContext;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsAntiClockwiseOf_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
        }
        return ConditionResult.Undefined;
    }

    /// <summary>
    /// Mirror of IsLeftOf, using the clockwise test.
    /// </summary>
    public ConditionResult IsRightOf(Variable other)
    {
        CheckContext(this, other);

        switch (ValueContext)
        {
            case Context.Depth:
            case Context.Distance:
            case Context.Speed:
            case Context.AngleRelativeDirection:
            case Context.AngleRelativeTilt:
            case Context.AngleRelativeRoll:
            case Context.Number:
                return ConditionResult.InvalidContext;
            case Context.AngleAbsoluteDirection:
            case Context.AngleAbsoluteTilt:
            case Context.AngleAbsoluteRoll:
                return IsClockwiseOf_Angular_Ranged_Value(other) ? ConditionResult.True : ConditionResult.False;
        }
        return ConditionResult.Undefined;
    }

    /// <summary>
    /// Two ranges are equal when they overlap, a range equals a number it contains, and two strict
    /// values need exact float equality. [3,5] and [5,8] are equal because 5 lies in the first.
    /// </summary>
    bool IsEqualTo_Ranged_Value(Variable other)
    {
        if (other.Type == ValueType.RangedValue)//value == range
        {
            if (Type == ValueType.RangedValue) //range == range
            {
                return Contains(other.MinValue) ||
                       Contains(other.MaxValue) ||
                       other.Contains(MinValue) ||
                       other.Contains(MaxValue);

            }
            //value == range 
            return other.Contains(Value);
        }
        else //value == value
        {
            if (Type == ValueType.RangedValue)
            {
                return Contains(other.Value);
            }
            return Value == other.Value;
        }
    }

    /// <summary>
    /// Greater means the whole receiver lies above the whole other. [6,9] beats [2,5] since 6 &gt;
    /// 5. [4,9] against [2,5] overlaps, so it gives false here but true from
    /// IsEqualTo_Ranged_Value.
    /// </summary>
    bool IsGreaterThan_Ranged_Value(Variable other)
    {
        if (other.Type == ValueType.RangedValue)
        {
            if (Type == ValueType.RangedValue)
            {
                return MinValue > other.MaxValue;
            }
            else
            {
                return Value > other.MaxValue;
            }
        }
        else
        {
            if (Type == ValueType.RangedValue)
            {
                return MinValue > other.Value;
            }
            return Value > other.Value;
        }
    }

    /// <summary>
    /// Mirror of the greater test: the receiver's upper edge must lie below the other's lower edge.
    /// </summary>
    bool IsLessThan_Ranged_Value(Variable other)
    {
        if (other.Type == ValueType.RangedValue)
        {
            if (Type == ValueType.RangedValue)
            {
                return MaxValue < other.MinValue;
            }
            else
            {
                return Value < other.MinValue;
            }
        }
        else
        {
            if (Type == ValueType.RangedValue)
            {
                return MaxValue < other.Value;
            }
            return Value < other.Value;
        }
    } 

#region Angular comparison
        /// <summary>
        /// Working values of the most recent angular comparison, written by
        /// CalcNormalisedAngleValues. Each comparison overwrites them, so they are only meaningful
        /// right after one.
        /// </summary>
        public float ThisValue { get; private set; }
        public float ThisMax { get; private set; }
        public float ThisMin { get; private set; }
        public float OtherValue { get; private set; }
        public float OtherMax { get; private set; }
        public float OtherMin { get; private set; }
        
        /// <summary>
        /// Centres on this variable's midpoint and wraps its bounds around it. It then moves the
        /// other's midpoint to within 180 degrees and shifts the other's bounds by the same
        /// whole-turn offset, keeping its width. Example: for this 10 and other 340 to 360, the
        /// other midpoint 350 wraps to -10 and d = -360, so OtherMin is -20 and OtherMax is 0.
        /// </summary>
        void CalcNormalisedAngleValues(Variable other)
        {
            ThisValue = Type == ValueType.RangedValue ? (MinValue + MaxValue) / 2 : Value;
            ThisMax = WrapToCenter(MaxValue, ThisValue);
            ThisMin = WrapToCenter(MinValue, ThisValue);

            OtherValue = other.Type == ValueType.RangedValue ? (other.MinValue + other.MaxValue) / 2 : other.Value;
            var newOtherAve = WrapToCenter(OtherValue, ThisValue);
            var d = newOtherAve - OtherValue;
            OtherValue += d;
            OtherMax = other.MaxValue + d;
            OtherMin = other.MinValue + d;
        }  
          
        /// <summary>
        /// Uses the same rules as linear equality, but on the re-centred values. Two strict angles
        /// must differ by less than Mathf.Epsilon, the smallest positive float, so in practice they
        /// must match exactly.
        /// </summary>
        bool IsEqualTo_Angular_Ranged_Value(Variable other)
        {
            CalcNormalisedAngleValues(other);
            if (other.Type == ValueType.RangedValue)
            {
                if (Type == ValueType.RangedValue)
                {
                    return BiContains(ThisMin, ThisMax, OtherMin, OtherMax);
                }
                else
                {
                    return Contains(OtherMin, ThisValue, OtherMax);
                }
            }
            else
            {
                if (Type == ValueType.RangedValue)
                {
                    return Contains(ThisMin, OtherValue, ThisMax);
                }
                return Mathf.Abs(ThisValue - OtherValue) < Mathf.Epsilon;
            }
        }

        /// <summary>
        /// Compares the receiver's lowest edge with the other's highest, so ranges count only when
        /// fully apart. With the example in CalcNormalisedAngleValues, 10 is greater than OtherMax
        /// 0, so 10 is clockwise of 340 to 360.
        /// </summary>
        bool IsClockwiseOf_Angular_Ranged_Value(Variable other)
        {
            CalcNormalisedAngleValues(other);
            
            // Clockwise means this value sits above other's after normalising, as the compass
            // counts clockwise from North.
            float thisValue = Type == ValueType.RangedValue ? ThisMin : ThisValue;
            float otherValue = other.Type == ValueType.RangedValue ? OtherMax : OtherValue;
            return thisValue > otherValue;
        }

        /// <summary>
        /// Compares the receiver's highest edge with the other's lowest. For this 350 and other 10,
        /// the 10 re-centres to 370, and 350 &lt; 370, so 350 is anticlockwise of 10.
        /// </summary>
        bool IsAntiClockwiseOf_Angular_Ranged_Value(Variable other)
        {
            CalcNormalisedAngleValues(other);
            
            float thisValue = Type == ValueType.RangedValue ? ThisMax : ThisValue;
            float otherValue = other.Type == ValueType.RangedValue ? OtherMin : OtherValue;
            return thisValue < otherValue;
        }
    #endregion


    #region ToString
        /// <summary>
        /// Debug text made of the quoted raw string, the context name, then the value. A strict
        /// Speed of 5 with raw "5" prints "5" Speed 5.
        /// </summary>
        public override string ToString()
        {
            string raw = "\"" + RawString + "\" " + ValueContext + " ";
            switch (Type)
            {
                case ValueType.Boolean:
                    return raw + BoolValue;
                case ValueType.StrictValue:
                    return raw + Value;
                case ValueType.RangedValue:
                    return raw + MinValue + " - " + MaxValue;
                case ValueType.StringValue:
                    return raw + "\"" + ObjectNameValue + "\"";
                case ValueType.Unevaluated:
                    return raw + "Unevaluated";
                default:
                    return raw + "No Value Type!";
            }
        }
    #endregion
}
