/*
 * Holds the vocabulary of a small upper-case command language. It maps words and phrases to
 * positions, roll, tilt and compass ranges, distance, depth and speed ranges, comparison
 * operators, flow-control types, body parts and non-body actions, and it turns measured angles,
 * depths and speeds back into words. The static constructor fills every list and table, and the
 * lazy KeywordVariableLibrary later merges all range tables into one dictionary keyed by phrase,
 * with a list of every Variable that shares that phrase. GetKeywordOrNumberVariable tries the
 * longest matching phrase at the tokeniser's position and falls back to a number; a phrase with
 * several meanings gives one Variable with its contexts OR'd, which
 * GetUnevaluatedVariableUsingContext later narrows to a single context. Line helpers compare
 * case-sensitively against upper-case keywords (some upper-case the input themselves) and hand
 * back the text after the match.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

static public class Keywords
{
    /// <summary>
    /// Runs once, before any static member is first used. Order matters: each keyword array must be
    /// assigned before PositionToKeywords, because the dictionary stores the references that the
    /// fields hold at that moment, and a field assigned later would leave a null in the dictionary.
    /// </summary>
    static Keywords()
    {
        // In each alternatives list the first entry is the canonical word, which KeywordFor and
        // the Get...Description methods return.
        Straight = new string[] { "STRAIGHT", "STR", "S" };
        Up = new string[] { "UP", "U" };
        Down = new string[] { "DOWN", "D" };
        Left = new string[] { "LEFT", "L" };
        Right = new string[] { "RIGHT", "R" };

        // MakeVeryVariations is a lazy iterator, so VeryUp re-reads the Up array each time it is
        // enumerated; Up must already be assigned here or the iterator would throw when
        // enumerated.
        VeryUp = MakeVeryVariations(Up);
        VeryDown = MakeVeryVariations(Down);
        VeryLeft = MakeVeryVariations(Left);
        VeryRight = MakeVeryVariations(Right);
        
        Forward = new string[] { "FORWARD", "FORE", "F" };
        Back = new string[] { "BACK", "B" };
        
        Raised = new string[] { "RAISED", "RAISE", "RISE", "HIGH" };
        Lowered = new string[] { "LOWERED", "LOW" };
        // "OPEN" also appears in EditBehaviour, so IsEditBehaviourCommand accepts a line starting
        // with it as well.
        Open = new string[] { "OPEN" , "OPENED" };
        // "CLOSE" is also a Distance keyword in the variable table, so the library stores both
        // meanings under that one key.
        Closed = new string[] { "CLOSE", "CLOSED" };

        PositionToKeywords = new Dictionary<Position, IEnumerable<string>>
        {
            {Position.Straight, Straight},
            {Position.Up, Up},
            {Position.Down, Down},
            {Position.Left, Left},
            {Position.Right, Right},
            {Position.VeryUp, VeryUp},
            {Position.VeryDown, VeryDown},
            {Position.VeryLeft, VeryLeft},
            {Position.VeryRight, VeryRight},
            {Position.Forward, Forward},
            {Position.Back, Back},
            {Position.Raised, Raised},
            {Position.Lowered, Lowered},
            {Position.Open, Open},
            {Position.Closed, Closed}
        };

        // Each roll phrase has a long and a short form; ParseRoll, AllRollVariables and
        // GetRollDescription all read these lists.
        LeftSideHalfUp = new string[] { "LEFT SIDE HALF UP", "LEFT HALF UP" };
        LeftSideUp = new string[] { "LEFT SIDE UP", "LEFT UP" };
        LeftSideUpFlipped = new string[] { "LEFT SIDE UP FLIPPED", "LEFT UP FLIPPED" };
        Flipped = new string[] { "FLIPPED", "UPSIDE DOWN" };
        RightSideUpFlipped = new string[] { "RIGHT SIDE UP FLIPPED", "RIGHT UP FLIPPED" };
        RightSideUp = new string[] { "RIGHT SIDE UP", "RIGHT UP" };
        RightSideHalfUp = new string[] { "RIGHT SIDE HALF UP", "RIGHT HALF UP" };

        // Tilt grades between flat and vertical; their ranges are set in AllTiltVariables using
        // the Tilt constants.
        AlmostUp = new string[] { "ALMOST UP" };
        HalfUp = new string[] { "HALF UP" };
        BarelyUp = new string[] { "BARELY UP", "SLIGHTLY UP" };
        BarelyDown = new string[] { "BARELY DOWN", "SLIGHTLY DOWN" };
        HalfDown = new string[] { "HALF DOWN" };
        AlmostDown = new string[] { "ALMOST DOWN" };

        // "NEW" is an alternative here, and IsNewBehaviourCommand needs an exact match, so "NEW"
        // alone counts but "NEW THING" does not.
        NewBehaviour = new string[]{ NewBehaviourFunctionName, "NEW BEHAVIOR", "NB", "NEW" };
        // Order matters for IsEditBehaviourCommand's prefix test: "EDIT BEHAVIOUR" must come
        // before "EDIT", or the longer form would leave " BEHAVIOUR" in the remainder.
        EditBehaviour = new string[]{ "EDIT BEHAVIOUR", "EDIT BEHAVIOR", "EDIT", "OPEN" };

        // AllCompassVariables divides by this count to place each centre, while the band width
        // comes from the number of directions listed. Both are 16 here, giving 22.5 degrees per
        // band, and they have to stay equal.
        CompassDirectionCount = 16;

        // Both arrays are copied once from the iterators so index i means direction i in
        // AllCompassDirections order (North, then clockwise). The GetCompassDirection...Name
        // methods depend on that order.
        shortDirNames = new List<string>(AllCompassShortcuts).ToArray();
        dirNames = new List<string>(AllCompassKeywords).ToArray();

        // Range bounds for Distance, Depth and Speed phrases. Several phrases repeat with the same
        // range (e.g. "SLOW" and "DRIFTING" both 1 to 3), and "MEDIUM" appears twice with
        // different contexts (Distance 100 to 150, Depth 40 to 70); KeywordVariableLibrary merges
        // those into one key with two variables.
        unorganisedKeywordList_HACK = new List<VariableEntry>
        {
            // Distance
            new VariableEntry { keyword = "REACHED", variable = new Variable(Variable.Context.Distance, 0, 5) },
            new VariableEntry { keyword = "VERY CLOSE", variable = new Variable(Variable.Context.Distance, 5, Keywords.VeryShallowDepth) },
            new VariableEntry { keyword = "CLOSE", variable = new Variable(Variable.Context.Distance, Keywords.VeryShallowDepth, 50) },
            new VariableEntry { keyword = "MEDIUM CLOSE", variable = new Variable(Variable.Context.Distance, 50, 100) },
            new VariableEntry { keyword = Keywords.Medium, variable = new Variable(Variable.Context.Distance, 100, 150) },
            new VariableEntry { keyword = "MEDIUM FAR", variable = new Variable(Variable.Context.Distance, 150, 200) },
            new VariableEntry { keyword = "FAR", variable = new Variable(Variable.Context.Distance, 200, 500) },
            new VariableEntry { keyword = "VERY FAR", variable = new Variable(Variable.Context.Distance, 500, 1000) },
            new VariableEntry { keyword = "VERY VERY FAR", variable = new Variable(Variable.Context.Distance, 1000, Mathf.Infinity) },
            new VariableEntry { keyword = "EXTREMELY FAR", variable = new Variable(Variable.Context.Distance, 1000, Mathf.Infinity) },

            // Depth
            new VariableEntry { keyword = Keywords.AboveSurface, variable = new Variable(Variable.Context.Depth, -Mathf.Infinity, 0) },
            new VariableEntry { keyword = Keywords.Surface, variable = new Variable(Variable.Context.Depth, 0, Keywords.SurfaceDepth) },
            new VariableEntry { keyword = Keywords.VeryShallow, variable = new Variable(Variable.Context.Depth, 0, Keywords.VeryShallowDepth) },
            new VariableEntry { keyword = Keywords.Shallow, variable = new Variable(Variable.Context.Depth, Keywords.VeryShallowDepth, Keywords.ShallowDepth) },
            new VariableEntry { keyword = Keywords.MediumDeep, variable = new Variable(Variable.Context.Depth, Keywords.ShallowDepth, Keywords.MediumDeepDepth) },
            new VariableEntry { keyword = Keywords.Medium, variable = new Variable(Variable.Context.Depth, Keywords.ShallowDepth, Keywords.MediumDeepDepth) },
            new VariableEntry { keyword = Keywords.Deep, variable = new Variable(Variable.Context.Depth, Keywords.MediumDeepDepth, Keywords.DeepDepth) },
            new VariableEntry { keyword = Keywords.VeryDeep, variable = new Variable(Variable.Context.Depth, Keywords.DeepDepth, Keywords.VeryDeepDepth) },
            new VariableEntry { keyword = Keywords.ExtremelyDeep, variable = new Variable(Variable.Context.Depth, Keywords.VeryDeepDepth, Mathf.Infinity) },

            // Speed
            new VariableEntry { keyword = "BACKWARDS", variable = new Variable(Variable.Context.Speed, -Mathf.Infinity, -1) },
            new VariableEntry { keyword = "REVERSE", variable = new Variable(Variable.Context.Speed, -Mathf.Infinity, -1) },
            new VariableEntry { keyword = "STOPPED", variable = new Variable(Variable.Context.Speed, -1, 1) },
            new VariableEntry { keyword = "SLOW", variable = new Variable(Variable.Context.Speed, 1, 3) },
            new VariableEntry { keyword = "DRIFTING", variable = new Variable(Variable.Context.Speed, 1, 3) },
            new VariableEntry { keyword = "NORMAL", variable = new Variable(Variable.Context.Speed, 3, 5) },
            new VariableEntry { keyword = "CRUISING", variable = new Variable(Variable.Context.Speed, 3, 5) },
            new VariableEntry { keyword = "FAST", variable = new Variable(Variable.Context.Speed, 5, 15) },
            new VariableEntry { keyword = "SPRINTING", variable = new Variable(Variable.Context.Speed, 5, 15) },
            new VariableEntry { keyword = "VERY FAST", variable = new Variable(Variable.Context.Speed, 15, Mathf.Infinity) },
            new VariableEntry { keyword = "LUNGEING", variable = new Variable(Variable.Context.Speed, 15, Mathf.Infinity) },
            new VariableEntry { keyword = "LUNGE", variable = new Variable(Variable.Context.Speed, 15, Mathf.Infinity) },
        };


        // Starts empty with no library; KeywordVariableLibrary fills AllKeywords and builds the
        // library on first access.
        AllKeywords = new List<VariableEntry>();
        _keywordVariableLibrary = null;
        
        // GetFlowControlTypeInLine tests each keyword as a prefix, taking types in the order the
        // dictionary yields its keys. With ElseIf reached before Else, "ELSE IF X" resolves to
        // ElseIf and not Else.
        FlowControlKeywords = new Dictionary<ControlFlowType, IEnumerable<string>>
        {
            {ControlFlowType.If, new[]{"IF"}},
            {ControlFlowType.ElseIf, new[]{"ELSE IF", "ELSEIF"}},
            {ControlFlowType.Else, new[]{"ELSE"}},
            {ControlFlowType.Do, new[]{"DO"}},
            {ControlFlowType.While, new[]{"WHILE"}},
            {ControlFlowType.StopWhen, new[]{"STOPWHEN"}},
            {ControlFlowType.Loop, new[]{"LOOP", "REPEAT"}}
        };
        
        // Read by GetVariableFromKeyword<T> through GetBodyPartInLine, which also does prefix
        // matching, so the first variant in this order that starts the line wins.
        BodyPartKeywords = new Dictionary<BodyPart, IEnumerable<string>>
        {
            {BodyPart.Body, new[]{"BODY"}},
            {BodyPart.Tail, new[]{"TAIL"}},
            {BodyPart.LeftFlipper, new[]{"LEFT FLIPPER", "LEFTFLIPPER","L FLIPPER", "LFLIPPER"}},
            {BodyPart.RightFlipper, new[]{"RIGHT FLIPPER", "RIGHTFLIPPER","R FLIPPER", "RFLIPPER"}},
            {BodyPart.BothFlippers, new[]{"FLIPPERS", "BOTH FLIPPERS", "BOTHFLIPPERS"}},
            {BodyPart.Jaw, new[]{"JAW", "MOUTH"}}
        };
        
        // "___FACE_NORTH_HACK" comes before its shorter form "___FNH", and each longer Sing
        // variant comes before "SING".
        WhaleActionKeywords = new Dictionary<WhaleNonBodyAction, IEnumerable<string>>
        {
            {WhaleNonBodyAction.Exhale, new[]{"BUBBLES", "BUBBLE", "EXHALE"}},
            {WhaleNonBodyAction.Inhale, new[]{"INHALE", "BREATHIN", "BREATH IN"}},
            {WhaleNonBodyAction.Reset, new[]{"RESET"}},
            {WhaleNonBodyAction.Halt, new[]{"HALT"}},
            {WhaleNonBodyAction.Sing, new[]{"PING", "SING TO", "SINGTO", "SING AT", "SINGAT", "SING"}},
            {WhaleNonBodyAction.FaceNorthDebug, new[]{"___FACE_NORTH_HACK", "___FNH"}},
            
        };
        
        // ParseLineForComments tries these in this order, so "##" is looked for before "//".
        CommentStart = new[]{"##", "//"};
    }
    
    #region Shared Position Keywords

    /// <summary>
    /// Gives the dictionary keys, which also sets the search order for ParsePosition and
    /// AllPositionVariables.
    /// </summary>
    public static IEnumerable<Position> ValidPositions
    {
        get { return PositionToKeywords.Keys; }
    }

    /// <summary>
    /// Assigned in the static constructor; PositionToKeywords holds the same references.
    /// </summary>
    public static IEnumerable<string> Straight;
    public static IEnumerable<string> Up;
    public static IEnumerable<string> Down;
    public static IEnumerable<string> Left;
    public static IEnumerable<string> Right;
    public static IEnumerable<string> VeryUp;
    public static IEnumerable<string> VeryDown;
    public static IEnumerable<string> VeryLeft;
    public static IEnumerable<string> VeryRight;
    public static IEnumerable<string> Forward;
    public static IEnumerable<string> Back;
    public static IEnumerable<string> Raised;
    public static IEnumerable<string> Lowered;
    public static IEnumerable<string> Open;
    public static IEnumerable<string> Closed;

    /// <summary>
    /// Maps each Position to its alternatives list. A Position without an entry gets no keywords
    /// and cannot be parsed.
    /// </summary>
    private static readonly Dictionary<Position, IEnumerable<string>> PositionToKeywords;

    public const string Direction = "DIRECTION";
    public const string Roll = "ROLL";
    public const string Tilt = "TILT";

    /// <summary>
    /// Makes six forms per word, with and without a space and for three prefixes. For "U" it gives
    /// "EXTREME U", "EXTREMEU", "VERY U", "VERYU", "V U" and "VU".
    /// </summary>
    public static IEnumerable<string> MakeVeryVariations(IEnumerable<string> orig)
    {
        foreach (var v in orig)
        {
            yield return "EXTREME " + v;
            yield return "EXTREME" + v;
            yield return "VERY " + v;
            yield return "VERY" + v;
            yield return "V " + v;
            yield return "V" + v;
        }
    }

    /// <summary>
    /// Yields nothing for a Position that has no entry, such as Position.Undefined, without
    /// throwing.
    /// </summary>
    public static IEnumerable<string> KeywordsFor(Position p)
    {
        IEnumerable<string> ret;
        if (PositionToKeywords.TryGetValue(p, out ret))
        {
            foreach (var s in ret)
                yield return s;
        }
    }

    /// <summary>
    /// First here is the private helper at the end of this class, since System.Linq is not
    /// imported; for a Position with no keywords it returns null, not an exception.
    /// </summary>
    public static string KeywordFor(Position p)
    {
        return KeywordsFor(p).First();
    }

    /// <summary>
    /// Exact, case-sensitive comparison, so the caller must pass cleaned upper-case text; "up" or
    /// "UP " gives Position.Undefined.
    /// </summary>
    public static Position ParsePosition(string val)
    {
        foreach (var p in ValidPositions)
        {
            foreach (var pKw in KeywordsFor(p))
            {
                if (val == pKw)
                    return p;
            }
        }
        return Position.Undefined;
    }

    #endregion

    #region Roll Keywords
    /// <summary>
    /// Exact matches only, giving a signed AngleAbsoluteRoll range where positive is toward the
    /// right side. For example "RIGHT UP" gives 45 to 135 and "LEFT UP" gives -135 to -45. Any
    /// other word returns null, which lets callers try other parsers.
    /// </summary>
    public static Variable ParseRoll(string cleanString)
    {
        if (Keywords.Straight.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, -RollStraight, RollStraight);
        else if (Keywords.RightSideHalfUp.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, RollStraight, RollUp);
        else if (Keywords.RightSideUp.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, RollUp, RollUpOver);
        else if (Keywords.RightSideUpFlipped.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, RollUpOver, RollFlipped);
        else if (Keywords.Flipped.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, RollFlipped, RollFlippedOver);
        else if (Keywords.LeftSideUpFlipped.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, -RollFlipped, -RollUpOver);
        else if (Keywords.LeftSideUp.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, -RollUpOver, -RollUp);
        else if (Keywords.LeftSideHalfUp.Contains(cleanString))
            return new Variable(Variable.Context.AngleAbsoluteRoll, -RollUp, -RollStraight);
        
        return null;
    }

    /// <summary>
    /// Gives the same eight bands as ParseRoll, one entry per alternative phrase. The bounds here,
    /// in ParseRoll and in GetRollDescription are written three times and must be changed together.
    /// </summary>
    static IEnumerable<VariableEntry> AllRollVariables()
    {
        // Straight
        foreach (var keyword in Keywords.Straight)
        {
            var entry = new VariableEntry {keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, -RollStraight, RollStraight)};
            yield return entry;
        }

        // Right half up
        foreach (var keyword in Keywords.RightSideHalfUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, RollStraight, RollUp) };
            yield return entry;
        }

        // Right up
        foreach (var keyword in Keywords.RightSideUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, RollUp, RollUpOver) };
            yield return entry;
        }

        // Right up flipped
        foreach (var keyword in Keywords.RightSideUpFlipped)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, RollUpOver, RollFlipped) };
            yield return entry;
        }

        // Flipped
        foreach (var keyword in Keywords.Flipped)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, RollFlipped, RollFlippedOver) };
            yield return entry;
        }

        // Left up flipped
        foreach (var keyword in Keywords.LeftSideUpFlipped)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, -RollFlipped, -RollUpOver) };
            yield return entry;
        }

        // Left up
        foreach (var keyword in Keywords.LeftSideUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, -RollUpOver, -RollUp) };
            yield return entry;
        }

        // Left half up
        foreach (var keyword in Keywords.LeftSideHalfUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteRoll, -RollUp, -RollStraight) };
            yield return entry;
        }

    }

    /// <summary>
    /// Each band includes its lower bound and excludes its upper, so 10 gives "RIGHT SIDE HALF UP",
    /// not "STRAIGHT". The bands cover -170 up to 190; an angle outside that, such as -180 or 200,
    /// matches no test and gives String.Empty.
    /// </summary>
    public static string GetRollDescription(float angle)
    {
        if (angle >= -RollStraight && angle < RollStraight)
            return Keywords.Straight.First();
        if (angle >= RollStraight && angle < RollUp)
            return Keywords.RightSideHalfUp.First();
        if (angle >= RollUp && angle < RollUpOver)
            return Keywords.RightSideUp.First();
        if (angle >= RollUpOver && angle < RollFlipped)
            return Keywords.RightSideUpFlipped.First();
        if (angle >= RollFlipped && angle < RollFlippedOver)
            return Keywords.Flipped.First();
        if (angle >= -RollFlipped && angle < -RollUpOver)
            return Keywords.LeftSideUpFlipped.First();
        if (angle >= -RollUpOver && angle < -RollUp)
            return Keywords.LeftSideUp.First();
        if (angle >= -RollUp && angle < -RollStraight)
            return Keywords.LeftSideHalfUp.First();
        
        return String.Empty;
    }

    /// <summary>
    /// Assigned in the static constructor; each list's first entry is the name that
    /// GetRollDescription returns.
    /// </summary>
    static public IEnumerable<string> LeftSideHalfUp;
    static public IEnumerable<string> LeftSideUp;
    static public IEnumerable<string> LeftSideUpFlipped;
    static public IEnumerable<string> Flipped;
    static public IEnumerable<string> RightSideUpFlipped;
    static public IEnumerable<string> RightSideUp;
    static public IEnumerable<string> RightSideHalfUp;
    
    /// <summary>
    /// Roll band edges in degrees, used with a minus sign for the left side. Straight is within 10
    /// of zero, half up reaches 45, side up reaches 135, side up flipped reaches 170, and flipped
    /// runs 170 to 190.
    /// </summary>
    public const float RollStraight = 10.0f;
    public const float RollUp = 45.0f;
    public const float RollUpOver = 135.0f;
    public const float RollFlipped = 170.0f;
    public const float RollFlippedOver = 190.0f;
    #endregion

    #region Tilt Keywords

    /// <summary>
    /// Nine AngleAbsoluteTilt bands from -90 to 90, symmetric about flat. For example "HALF UP" is
    /// 34 to 56 and "BARELY DOWN" is -34 to -12. The phrases Up, Down and Straight share keys with
    /// position and roll entries, so the library merges them.
    /// </summary>
    static IEnumerable<VariableEntry> AllTiltVariables()
    {
        // Up
        foreach (var keyword in Keywords.Up)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, TiltUpSlight, TiltUp) };
            yield return entry;
        }

        // Almost Up
        foreach (var keyword in Keywords.AlmostUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, TiltUpMed, TiltUpSlight) };
            yield return entry;
        }

        // Half Up
        foreach (var keyword in Keywords.HalfUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, TiltFlatMed, TiltUpMed) };
            yield return entry;
        }

        // Barely Up
        foreach (var keyword in Keywords.BarelyUp)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, TiltFlatSlight, TiltFlatMed) };
            yield return entry;
        }

        // Straight
        foreach (var keyword in Keywords.Straight)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, -TiltFlatSlight, TiltFlatSlight) };
            yield return entry;
        }

        // Barely Down
        foreach (var keyword in Keywords.BarelyDown)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, -TiltFlatMed, -TiltFlatSlight) };
            yield return entry;
        }

        // Half down
        foreach (var keyword in Keywords.HalfDown)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, -TiltUpMed, -TiltFlatMed) };
            yield return entry;
        }

        // Almost Down
        foreach (var keyword in Keywords.AlmostDown)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, -TiltUpSlight, -TiltUpMed) };
            yield return entry;
        }

        // Down
        foreach (var keyword in Keywords.Down)
        {
            var entry = new VariableEntry { keyword = keyword, variable = new Variable(Variable.Context.AngleAbsoluteTilt, -TiltUp, -TiltUpSlight) };
            yield return entry;
        }


    }

    /// <summary>
    /// Checks bands from the top down with strict greater-than, so a boundary value falls into the
    /// lower band. 78 gives "ALMOST UP", 40 gives "HALF UP", and -12 gives "BARELY DOWN". Angles
    /// above 90 still give "UP" and angles below -90 give "DOWN".
    /// </summary>
    public static string GetTiltDescription(float angle)
    {
        if (angle > TiltUpSlight)
            return Keywords.Up.First();
        if (angle > TiltUpMed)
            return Keywords.AlmostUp.First();
        if (angle > TiltFlatMed)
            return Keywords.HalfUp.First();
        if (angle > TiltFlatSlight)
            return Keywords.BarelyUp.First();
        if (angle > -TiltFlatSlight)
            return Keywords.Straight.First();
        if (angle > -TiltFlatMed)
            return Keywords.BarelyDown.First();
        if (angle > -TiltUpMed)
            return Keywords.HalfDown.First();
        if (angle > -TiltUpSlight)
            return Keywords.AlmostDown.First();
        return Keywords.Down.First();
    }

    /// <summary>
    /// Assigned in the static constructor; only the tilt table and GetTiltDescription read them.
    /// </summary>
    static public IEnumerable<string> AlmostUp;
    static public IEnumerable<string> HalfUp;
    static public IEnumerable<string> BarelyUp;
    static public IEnumerable<string> BarelyDown;
    static public IEnumerable<string> HalfDown;
    static public IEnumerable<string> AlmostDown;

    /// <summary>
    /// Tilt band edges in degrees: vertical at 90, then 78, 56, 34 and 12, mirrored with a minus
    /// sign for downward tilt.
    /// </summary>
    public const float TiltUp = 90.0f;
    public const float TiltUpSlight = 78.0f;
    public const float TiltUpMed = 56.0f;
    public const float TiltFlatMed = 34.0f;
    public const float TiltFlatSlight = 12.0f;

    #endregion

    #region Function Call Keywords

    /// <summary>
    /// Also the first NewBehaviour variant, making it the canonical form.
    /// </summary>
    public const string NewBehaviourFunctionName = "NEW BEHAVIOUR";

    /// <summary>
    /// Trims and upper-cases the input first, then needs an exact match, so "  new behavior "
    /// returns true.
    /// </summary>
    public static bool IsNewBehaviourCommand(string command)
    {
        command = command.Trim().ToUpper();
        foreach (var variant in NewBehaviour)
        {
            if (variant == command)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Prefix test on the trimmed, upper-cased command, taking variants in list order. The
    /// remainder is not trimmed: "edit behaviour foo" gives " FOO". On failure the remainder is the
    /// trimmed, upper-cased command, not the original text.
    /// </summary>
    public static bool IsEditBehaviourCommand(string command, out string remainder)
    {
        command = command.Trim().ToUpper();
        foreach (var variant in EditBehaviour)
        {
            if (command.StartsWith(variant))
            {
                remainder = command.Substring(variant.Length);
                return true;
            }
        }

        remainder = command;
        return false;
    }

    /// <summary>
    /// Assigned in the static constructor; the order of each list matters only for the
    /// EditBehaviour prefix test.
    /// </summary>
    public static IEnumerable<string> NewBehaviour;
    public static IEnumerable<string> EditBehaviour;
    #endregion

    #region Compass Keywords
    public const string Distance = "DISTANCE";
    public const string Depth = "DEPTH";
    public const string Speed = "SPEED";

    /// <summary>
    /// Each direction has a spaced long name and an initials shortcut; AllCompassVariables also
    /// adds the long name with spaces removed.
    /// </summary>
    public const string North = "NORTH";
    public const string NorthShortcut = "N";
    public const string NorthNorthEast = "NORTH NORTH EAST";
    public const string NorthNorthEastShortcut = "NNE";
    public const string NorthEast = "NORTH EAST";
    public const string NorthEastShortcut = "NE";
    public const string EastNorthEast = "EAST NORTH EAST";
    public const string EastNorthEastShortcut = "ENE";
    public const string East = "EAST";
    public const string EastShortcut = "E";
    public const string EastSouthEast = "EAST SOUTH EAST";
    public const string EastSouthEastShortcut = "ESE";
    public const string SouthEast = "SOUTH EAST";
    public const string SouthEastShortcut = "SE";
    public const string SouthSouthEast = "SOUTH SOUTH EAST";
    public const string SouthSouthEastShortcut = "SSE";
    public const string South = "SOUTH";
    public const string SouthShortcut = "S";
    public const string SouthSouthWest = "SOUTH SOUTH WEST";
    public const string SouthSouthWestShortcut = "SSW";
    public const string SouthWest = "SOUTH WEST";
    public const string SouthWestShortcut = "SW";
    public const string WestSouthWest = "WEST SOUTH WEST";
    public const string WestSouthWestShortcut = "WSW";
    public const string West = "WEST";
    public const string WestShortcut = "W";
    public const string WestNorthWest = "WEST NORTH WEST";
    public const string WestNorthWestShortcut = "WNW";
    public const string NorthWest = "NORTH WEST";
    public const string NorthWestShortcut = "NW";
    public const string NorthNorthWest = "NORTH NORTH WEST";
    public const string NorthNorthWestShortcut = "NNW";

    /// <summary>
    /// Set to 16 in the static constructor.
    /// </summary>
    public static int CompassDirectionCount;
    /// <summary>
    /// Filled once in the static constructor from the shortcut and long-name iterators, in
    /// North-clockwise order.
    /// </summary>
    static string[] shortDirNames;
    static string[] dirNames;

    // Note: It's a bit weird that we have two long/short names (NorthNorthEast & North North East), 
    // but without them people *may* forget the exact spacings (NorthNorthEast instead of North North East)

    public static string Keyword(this Compass c)
    {
        switch (c)
        {
            case Compass.North: return North;
            case Compass.NorthNorthEast: return NorthNorthEast;
            case Compass.NorthEast: return NorthEast;
            case Compass.EastNorthEast: return EastNorthEast;
            case Compass.East: return East;
            case Compass.EastSouthEast: return EastSouthEast;
            case Compass.SouthEast: return SouthEast;
            case Compass.SouthSouthEast: return SouthSouthEast;
            case Compass.South: return South;
            case Compass.SouthSouthWest: return SouthSouthWest;
            case Compass.SouthWest: return SouthWest;
            case Compass.WestSouthWest: return WestSouthWest;
            case Compass.West: return West;
            case Compass.WestNorthWest: return WestNorthWest;
            case Compass.NorthWest: return NorthWest;
            case Compass.NorthNorthWest: return NorthNorthWest;
            default: return String.Empty;
        }
    }

    /// <summary>
    /// Any Compass value not listed, such as an undefined one, gives String.Empty.
    /// </summary>
    public static string KeywordShortcut(this Compass c)
    {
        switch (c)
        {
            case Compass.North: return NorthShortcut;
            case Compass.NorthNorthEast: return NorthNorthEastShortcut;
            case Compass.NorthEast: return NorthEastShortcut;
            case Compass.EastNorthEast: return EastNorthEastShortcut;
            case Compass.East: return EastShortcut;
            case Compass.EastSouthEast: return EastSouthEastShortcut;
            case Compass.SouthEast: return SouthEastShortcut;
            case Compass.SouthSouthEast: return SouthSouthEastShortcut;
            case Compass.South: return SouthShortcut;
            case Compass.SouthSouthWest: return SouthSouthWestShortcut;
            case Compass.SouthWest: return SouthWestShortcut;
            case Compass.WestSouthWest: return WestSouthWestShortcut;
            case Compass.West: return WestShortcut;
            case Compass.WestNorthWest: return WestNorthWestShortcut;
            case Compass.NorthWest: return NorthWestShortcut;
            case Compass.NorthNorthWest: return NorthNorthWestShortcut;
            default: return String.Empty;
        }
    }

    public static string GetCompassDirectionShortName(float degrees)
    {
        // Mathf.Repeat maps any angle into [0, 360), and the % wraps the top index back to North.
        // Each name covers 360 / 16 = 22.5 degrees. For example, -10 becomes 350, 350 / 22.5 ≈
        // 15.6 rounds to 16, and 16 % 16 = 0 gives "N".
        return shortDirNames[Mathf.RoundToInt(Mathf.Repeat(degrees, 360) / (360f / dirNames.Length)) % dirNames.Length];
    }

    /// <summary>
    /// Uses the same index as GetCompassDirectionShortName, e.g. 100 / 22.5 ≈ 4.44 rounds to 4,
    /// "EAST". Mathf.RoundToInt sends exact halves to the even integer, so 11.25 (index 0.5) gives
    /// "NORTH" but 33.75 (index 1.5) gives "NORTH EAST".
    /// </summary>
    public static string GetCompassDirectionLongName(float degrees)
    {
        return dirNames[Mathf.RoundToInt(Mathf.Repeat(degrees, 360) / (360f / dirNames.Length)) % dirNames.Length];
    }

    public static string GetCompassDirectionSmartName(float degrees)
    {
        // Indices divisible by 4 (0, 4, 8, 12) are the cardinal points and get full names; the
        // others get shortcuts. For example, 90 gives 90 / 22.5 = 4, index 4, "EAST"; 45 gives
        // index 2, "NE".
        int cIndex = Mathf.RoundToInt(Mathf.Repeat(degrees, 360) / (360f / dirNames.Length)) % dirNames.Length;
            
        if (cIndex % 4 == 0)
            return dirNames[cIndex];
        else
            return shortDirNames[cIndex];
    }

    /// <summary>
    /// Gives all sixteen directions, clockwise from North, in the same order as AllCompassKeywords
    /// and AllCompassShortcuts, so one index means the same direction in all three.
    /// </summary>
    public static IEnumerable<Compass> AllCompassDirections
    {
        get
        {
            yield return Compass.North;
            yield return Compass.NorthNorthEast;
            yield return Compass.NorthEast;
            yield return Compass.EastNorthEast;
            yield return Compass.East;
            yield return Compass.EastSouthEast;
            yield return Compass.SouthEast;
            yield return Compass.SouthSouthEast;
            yield return Compass.South;
            yield return Compass.SouthSouthWest;
            yield return Compass.SouthWest;
            yield return Compass.WestSouthWest;
            yield return Compass.West;
            yield return Compass.WestNorthWest;
            yield return Compass.NorthWest;
            yield return Compass.NorthNorthWest;
        }
    }

    public static IEnumerable<string> AllCompassKeywords
    {
        get
        {
            yield return North;
            yield return NorthNorthEast;
            yield return NorthEast;
            yield return EastNorthEast;
            yield return East;
            yield return EastSouthEast;
            yield return SouthEast;
            yield return SouthSouthEast;
            yield return South;
            yield return SouthSouthWest;
            yield return SouthWest;
            yield return WestSouthWest;
            yield return West;
            yield return WestNorthWest;
            yield return NorthWest;
            yield return NorthNorthWest;
        }
    }

    public static IEnumerable<string> AllCompassShortcuts
    {
        get
        {
            yield return NorthShortcut;
            yield return NorthNorthEastShortcut;
            yield return NorthEastShortcut;
            yield return EastNorthEastShortcut;
            yield return EastShortcut;
            yield return EastSouthEastShortcut;
            yield return SouthEastShortcut;
            yield return SouthSouthEastShortcut;
            yield return SouthShortcut;
            yield return SouthSouthWestShortcut;
            yield return SouthWestShortcut;
            yield return WestSouthWestShortcut;
            yield return WestShortcut;
            yield return WestNorthWestShortcut;
            yield return NorthWestShortcut;
            yield return NorthNorthWestShortcut;
        }
    }

    /// <summary>
    /// Gives three entries per direction, all with the same range: the long name, the long name
    /// without spaces, and the shortcut. For one-word names such as "NORTH" the no-space form
    /// equals the long name, so the library stores two entries under that key. The shortcut "S" for
    /// South also shares its key with the Straight words.
    /// </summary>
    static IEnumerable<VariableEntry> AllCompassVariables()
    {
        var compassDirectionArray = new List<Compass>(AllCompassDirections);

        foreach (var dir in compassDirectionArray)
        {
            // The centre comes from the enum's integer value, so value 4 gives 4 / 16 * 360 = 90
            // degrees.
            int dirIndex = (int)dir;
            float centreAngle = (float)dirIndex / (float)CompassDirectionCount * 360f;
            float rangeOfAngle = 360f / compassDirectionArray.Count;
            float halfRangeOfAngle = rangeOfAngle / 2f;

            // The band is centreAngle ± halfRangeOfAngle. With 16 directions rangeOfAngle is 22.5,
            // so East (centre 90) covers 78.75 to 101.25 and North covers -11.25 to 11.25.
            var full = new VariableEntry { keyword = dir.Keyword(), variable = new Variable(Variable.Context.AngleAbsoluteDirection, centreAngle - halfRangeOfAngle, centreAngle + halfRangeOfAngle) };
            yield return full;

            var noSpaces = new VariableEntry { keyword = dir.Keyword().Replace(" ", String.Empty), variable = new Variable(Variable.Context.AngleAbsoluteDirection, centreAngle - halfRangeOfAngle, centreAngle + halfRangeOfAngle) };
            yield return noSpaces;

            var shortcut = new VariableEntry { keyword = dir.KeywordShortcut(), variable = new Variable(Variable.Context.AngleAbsoluteDirection, centreAngle - halfRangeOfAngle, centreAngle + halfRangeOfAngle) };
            yield return shortcut;
        }
    }

    #endregion

    #region Comparitor Keywords

    /// <summary>
    /// Built on first use from the library's keys, including the no-space forms, and sorted longest
    /// first. A parser walking this list tries "IS NOT" before "IS" and "&lt;=" before "&lt;". Keys
    /// of equal length are in no fixed order.
    /// </summary>
    static private List<string> _comparitorKeywords;
    public static List<string> ComparitorKeywords
    {
        get
        {
            if(_comparitorKeywords == null)
            {
                _comparitorKeywords = new List<string>(ComparitorLibrary.Keys);
                _comparitorKeywords.Sort((x, y) => y.Length.CompareTo(x.Length) );
            }
            return _comparitorKeywords;
        }
    }

    static private Dictionary<string, Comparitor> _comparitorLibrary;
    /// <summary>
    /// Built on first access. Add throws on a repeated key, so each phrase above may appear only
    /// once.
    /// </summary>
    public static Dictionary<string, Comparitor> ComparitorLibrary
    {
        get
        {
            if(_comparitorLibrary == null)
            {
                _comparitorLibrary = new Dictionary<string, Comparitor>();
        
                _comparitorLibrary.Add("IS", Comparitor.Equal);
                _comparitorLibrary.Add("IS NOT", Comparitor.NotEqual);
                _comparitorLibrary.Add("NOT EQUALS TO", Comparitor.NotEqual);
                _comparitorLibrary.Add("NOT EQUALS", Comparitor.NotEqual);
                _comparitorLibrary.Add("NOT EQUAL TO", Comparitor.NotEqual);
                _comparitorLibrary.Add("NOT EQUAL", Comparitor.NotEqual);
                _comparitorLibrary.Add("IS EQUALS TO", Comparitor.Equal);
                _comparitorLibrary.Add("IS EQUALS", Comparitor.Equal);
                _comparitorLibrary.Add("IS EQUAL TO", Comparitor.Equal);
                _comparitorLibrary.Add("IS EQUAL", Comparitor.Equal);
                _comparitorLibrary.Add("EQUALS TO", Comparitor.Equal);
                _comparitorLibrary.Add("EQUALS", Comparitor.Equal);
                _comparitorLibrary.Add("EQUAL TO", Comparitor.Equal);
                _comparitorLibrary.Add("EQUAL", Comparitor.Equal);
                _comparitorLibrary.Add("<=", Comparitor.LessThanEqual);
                _comparitorLibrary.Add(">=", Comparitor.GreaterThanEqual);
                _comparitorLibrary.Add("<", Comparitor.LessThan);
                _comparitorLibrary.Add(">", Comparitor.GreaterThan);
                _comparitorLibrary.Add("!=", Comparitor.NotEqual);
                _comparitorLibrary.Add("==", Comparitor.Equal);
                _comparitorLibrary.Add("=", Comparitor.Equal);
                _comparitorLibrary.Add("IS SMALLER THAN", Comparitor.LessThan);
                _comparitorLibrary.Add("IS SMALLER", Comparitor.LessThan);
                _comparitorLibrary.Add("SMALLER THAN", Comparitor.LessThan);
                _comparitorLibrary.Add("SMALLER", Comparitor.LessThan);
                _comparitorLibrary.Add("IS LESS THAN", Comparitor.LessThan);
                _comparitorLibrary.Add("IS LESS", Comparitor.LessThan);
                _comparitorLibrary.Add("LESS THAN", Comparitor.LessThan);
                _comparitorLibrary.Add("LESS", Comparitor.LessThan);
                _comparitorLibrary.Add("IS MORE THAN", Comparitor.GreaterThan);
                _comparitorLibrary.Add("MORE THAN", Comparitor.GreaterThan);
                _comparitorLibrary.Add("IS MORE", Comparitor.GreaterThan);
                _comparitorLibrary.Add("MORE", Comparitor.GreaterThan);
                _comparitorLibrary.Add("IS GREATER THAN", Comparitor.GreaterThan);
                _comparitorLibrary.Add("IS GREATER", Comparitor.GreaterThan);
                _comparitorLibrary.Add("GREATER THAN", Comparitor.GreaterThan);
                _comparitorLibrary.Add("GREATER", Comparitor.GreaterThan);
                _comparitorLibrary.Add("IS LEFT OF", Comparitor.IsLeftOf);
                _comparitorLibrary.Add("LEFT OF", Comparitor.IsLeftOf);
                _comparitorLibrary.Add("IS RIGHT OF", Comparitor.IsRightOf);
                _comparitorLibrary.Add("RIGHT OF", Comparitor.IsRightOf);
                _comparitorLibrary.Add(Keywords.True, Comparitor.True);
                _comparitorLibrary.Add(Keywords.False, Comparitor.False);

                // Keys are copied first because changing a Dictionary while enumerating its Keys
                // throws. Each phrase then also gets a no-space form, e.g. "IS NOT" gives "ISNOT";
                // for keys with no spaces this only sets the same value again.
                var keys = new List<string>(_comparitorLibrary.Keys);
                foreach (var key in keys)
                {
                    _comparitorLibrary[key.Replace(" ", String.Empty)] = _comparitorLibrary[key];
                }
            }
            return _comparitorLibrary;
        }
    }

    /// <summary>
    /// Short labels for display; values not listed, such as True and False, fall back to the enum
    /// name.
    /// </summary>
    public static string Symbol(this Comparitor c)
    {
        switch (c)
        {
            case Comparitor.Equal: return "==";
            case Comparitor.NotEqual: return "!=";
            case Comparitor.GreaterThan: return ">";
            case Comparitor.GreaterThanEqual: return ">=";
            case Comparitor.LessThan: return "<";
            case Comparitor.LessThanEqual: return "<=";
            case Comparitor.NoOp: return "NoOp";
            case Comparitor.IsLeftOf: return "LftOf";
            case Comparitor.IsRightOf: return "RgtOf";
            case Comparitor.Undefined: return "?";
            default: return c.ToString();
        }
    }

    #endregion
    
    #region Variables

    /// <summary>
    /// Also keys in ComparitorLibrary, mapping to Comparitor.True and Comparitor.False.
    /// </summary>
    public const string True = "TRUE";
    public const string False = "FALSE";

    public const string AboveSurface = "ABOVE SURFACE";
    public const string Surface = "SURFACE";
    public const string VeryShallow = "VERY SHALLOW";
    public const string Shallow = "SHALLOW";
    public const string MediumDeep = "MEDIUM DEEP";
    public const string Deep = "DEEP";
    public const string VeryDeep = "VERY DEEP";
    public const string ExtremelyDeep = "EXTREMELY DEEP";

    /// <summary>
    /// Depth band edges as positive distances below the surface. The variable table uses them
    /// directly as bounds, and GetDepthDescription uses them with a minus sign.
    /// </summary>
    public const float SurfaceDepth = 2;
    public const float VeryShallowDepth = 20;
    public const float ShallowDepth = 40;
    public const float MediumDeepDepth = 70;
    public const float DeepDepth = 110;
    public const float VeryDeepDepth = 160;

    /// <summary>
    /// Expects depth to be signed, with positive above the surface and negative below, and checks
    /// bands with strict greater-than. 0 gives "SURFACE", -30 gives "SHALLOW", and -2 gives "VERY
    /// SHALLOW".
    /// </summary>
    public static string GetDepthDescription(float depth)
    {
        if (depth > 0.0f)
            return Keywords.AboveSurface;
        if (depth > -Keywords.SurfaceDepth)
            return Keywords.Surface;
        if (depth > -Keywords.VeryShallowDepth)
            return Keywords.VeryShallow;
        if (depth > -Keywords.ShallowDepth)
            return Keywords.Shallow;
        if (depth > -Keywords.MediumDeepDepth)
            return Keywords.MediumDeep;
        if (depth > -Keywords.DeepDepth)
            return Keywords.Deep;
        if (depth > -Keywords.VeryDeepDepth)
            return Keywords.VeryDeep;
        return Keywords.ExtremelyDeep;
    }

    /// <summary>
    /// First tries a keyword phrase at the tokeniser's position. That path only peeks, so no tokens
    /// are taken there. If no phrase matches, it peeks one token and, if float.TryParse (current
    /// culture) accepts it, takes that token and returns a Number variable keeping the raw text. It
    /// returns null if neither matches.
    /// </summary>
    public static Variable GetKeywordOrNumberVariable(TokenisedString tokeniser)
    {
        var variable = Keywords.GetVariableFromKeyWord(tokeniser);

        if (variable == null)
        {
            string tokenCandidate = tokeniser.PeekTokens(1);
            float parsedFloat;
            if (float.TryParse(tokenCandidate, out parsedFloat))
            {
                tokeniser.TakeTokens(1);
                variable = new Variable(Variable.Context.Number, parsedFloat).SetRawString(tokenCandidate);
            }
        }

        return variable;
    }

    /// <summary>
    /// Distance, Depth and Speed entries, filled by the static constructor and copied into
    /// AllKeywords when the library is built.
    /// </summary>
    static List<VariableEntry> unorganisedKeywordList_HACK;
    
    /// <summary>
    /// Collects every VariableEntry from all tables before they are merged; it is filled once, when
    /// the library is first built.
    /// </summary>
    static List<VariableEntry> AllKeywords;

    /// <summary>
    /// Null until KeywordVariableLibrary first builds it.
    /// </summary>
    static OrderedDictionary<string, List<Variable>> _keywordVariableLibrary;

    /// <summary>
    /// Used as a keyword in both the Distance and Depth tables, so looking up "MEDIUM" gives two
    /// variables.
    /// </summary>
    public const string Medium = "MEDIUM";

    #endregion

    #region Flow Control Keywords
    /// <summary>
    /// Assigned in the static constructor; the order of each list decides which variant matches
    /// first in GetFlowControlTypeInLine.
    /// </summary>
    public static readonly Dictionary<ControlFlowType, IEnumerable<string>> FlowControlKeywords;

    /// <summary>
    /// Like the Position overload, yields nothing for a type that has no entry.
    /// </summary>
    public static IEnumerable<string> KeywordsFor(ControlFlowType cf)
    {
        IEnumerable<string> ret;
        if (FlowControlKeywords.TryGetValue(cf, out ret))
        {
            foreach (var s in ret)
                yield return s;
        }
    }
    
    /// <summary>
    /// True for the types whose keyword must be followed by a condition; Else, Do and Loop take
    /// none.
    /// </summary>
    private static bool RequiresCondition(ControlFlowType cf)
    {
        switch (cf)
        {
            case ControlFlowType.If:
            case ControlFlowType.ElseIf:
            case ControlFlowType.While:
            case ControlFlowType.StopWhen:
                return true;
            default:
                return false;
        }
    }

    
    /// <summary>
    /// ElseIf counts as both an if type and an else type.
    /// </summary>
    public static bool IsIfType(this ControlFlowType c)
    {
        return c == ControlFlowType.If || c == ControlFlowType.ElseIf;
    }

    public static bool IsElseType(this ControlFlowType c)
    {
        return c == ControlFlowType.ElseIf || c == ControlFlowType.Else;
    }

    public static bool IsFlowControlLineInLine(string line)
    {
        return (GetFlowControlTypeInLine(line) != ControlFlowType.Undefined);
    }

    //Searches for the first occurance of the flow control keyword in the string
    public static ControlFlowType GetFlowControlTypeInLine(string line)
    {
        string ignore1, ignore2;
        return GetFlowControlTypeInLine(line, out ignore2, out ignore1);
    }

    public static ControlFlowType GetFlowControlTypeInLine(string line, out string remainder)
    {
        string ignore;
        return GetFlowControlTypeInLine(line, out ignore, out remainder);
    }

    /// <summary>
    /// Case-sensitive prefix test with no trimming, so the line must already be cleaned and
    /// upper-cased. With no match it returns Undefined, an empty originalString and the whole line
    /// as remainder. The remainder keeps any leading space: "WHILE X" gives " X".
    /// </summary>
    public static ControlFlowType GetFlowControlTypeInLine(string line, out string originalString, out string remainder)
    {
        string foundWord = string.Empty;
        ControlFlowType foundType = ControlFlowType.Undefined;

        foreach(var type in FlowControlKeywords.Keys)
        {
            foreach(string key in FlowControlKeywords[type])
            {
                if (line.StartsWith(key))
                {
                    foundWord = key;
                    foundType = type;
                    break;
                }
            }
            if (foundWord != string.Empty)
                break;                
        }

        remainder = line.Substring(foundWord.Length);
        originalString = foundWord;
        return foundType;
        
    }

    #endregion

    #region Body Part Keywords
    
    //This is a shared method, so the calling code should really call clean first.
    public static BodyPart GetBodyPartInLine(string line, out string remainder)
    {
        string ignore;
        return GetBodyPartInLine(line, out ignore, out remainder);
    }

    public static BodyPart GetBodyPartInLine(string line, out string originalText, out string remainder)
    {
        return GetVariableFromKeyword<BodyPart>(BodyPartKeywords, BodyPart.Undefined, line, out originalText, out remainder);
    }

    /// <summary>
    /// Upper-cases the line, then reports whether it starts with any body-part keyword, e.g. "tail
    /// up" gives true.
    /// </summary>
    public static bool IsWhaleCommand(string line)
    {
        string s1, s2;
        var part = Keywords.GetBodyPartInLine(line.ToUpper(), out s1, out s2);
        return (part != BodyPart.Undefined);
    }

    /// <summary>
    /// Assigned in the static constructor.
    /// </summary>
    public static readonly Dictionary<BodyPart, IEnumerable<string>> BodyPartKeywords;
    #endregion

    #region Non-Body Whale Action Keywords
    
    //Shared methods which assume you've called clean on the input string
    public static bool IsHaltCommand(string line)
    {
        foreach(var alt in WhaleActionKeywords[WhaleNonBodyAction.Halt])
        {
            if(line.ToUpper() == alt)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same exact, upper-cased, untrimmed match as IsHaltCommand, against the Reset list.
    /// </summary>
    public static bool IsResetCommand(string line)
    {
        foreach(var alt in WhaleActionKeywords[WhaleNonBodyAction.Reset])
        {
            if(line.ToUpper() == alt)
                return true;
        }
        return false;
    }

    //This is a shared method, so the calling code should really call clean first.
    public static WhaleNonBodyAction GetWhaleNonBodyActionInLine(string line, out string remainder)
    {
        string ignore;
        return GetWhaleNonBodyActionInLine(line, out ignore, out remainder);
    }
    
    /// <summary>
    /// For example "SING TO X" yields Sing, originalText "SING TO" and remainder " X".
    /// </summary>
    public static WhaleNonBodyAction GetWhaleNonBodyActionInLine(string line, out string originalText, out string remainder)
    {
        return GetVariableFromKeyword<WhaleNonBodyAction>(WhaleActionKeywords, WhaleNonBodyAction.Undefined, line, out originalText, out remainder);
    }

    public static bool IsWhaleNonBodyAction(string line, out string originalText, out string remainder)
    {
        return (GetWhaleNonBodyActionInLine(line, out originalText, out remainder) != WhaleNonBodyAction.Undefined);
    }

    /// <summary>
    /// Assigned in the static constructor.
    /// </summary>
    public static readonly Dictionary<WhaleNonBodyAction, IEnumerable<string>> WhaleActionKeywords;
    #endregion

    #region Statement Keywords

    public const string Wait = "WAIT";
    public const string Return = "RETURN";
    public const string Set = "SET";
    public const string And = "AND";

    /// <summary>
    /// Upper-cases and trims, then needs the whole line to be "WAIT".
    /// </summary>
    public static bool IsWaitCommand(string line)
    {
        return line.ToUpper().Trim() == Wait;
    }

    public static bool IsReturnCommand(string line)
    {
        return line.ToUpper().Trim() == Return;
    }

    /// <summary>
    /// Trims only the start and upper-cases with the invariant culture, then tests "SET" as a plain
    /// prefix. " set depth 5" gives remainder "DEPTH 5". On failure the remainder is the
    /// upper-cased, start-trimmed line.
    /// </summary>
    public static bool IsSetCommand(string line, out string remainder)
    {
        line = line.TrimStart().ToUpperInvariant();
        if (line.StartsWith(Set))
        {
            remainder = line.Substring(Set.Length).Trim();
            return true;
        }

        remainder = line;
        return false;
    }

    #endregion

    #region Variable from Keyword

    /// <summary>
    /// One keyword and one meaning, before entries that share a keyword are merged into a list.
    /// </summary>
    private class VariableEntry
    {
        public string keyword;
        public Variable variable;
    }

    /// <summary>
    /// A dictionary plus a copy of its keys sorted by a given comparison. CreateOrderedList must
    /// run after the dictionary is filled, since it copies the keys only at that moment.
    /// </summary>
    private class OrderedDictionary<K, V>
    {
        public List<K> orderedList;
        public Dictionary<K, V> dictionary;

        /// <summary>
        /// The word count of the longest keyword, which limits how many tokens a lookup tries. The
        /// roll phrases such as "RIGHT SIDE UP FLIPPED" make it 4.
        /// </summary>
        public int maxNumberOfWordsInAllKeywords = 0;

        public void CreateOrderedList(Comparison<K> comparer)
        {
            orderedList = new List<K>(dictionary.Keys);
            orderedList.Sort(comparer);
        }
         
    }

    /// <summary>
    /// Built once on first access. The order of the AddRange calls decides the order of variables
    /// under a shared key, which in turn decides which one GetUnevaluatedVariableUsingContext finds
    /// first. For example "S" collects a tilt, a position, a roll and a compass entry, in that
    /// order.
    /// </summary>
    static OrderedDictionary<string, List<Variable>> KeywordVariableLibrary
    {
        get
        {
            if (_keywordVariableLibrary == null)
            {
                AllKeywords.AddRange(unorganisedKeywordList_HACK);
                AllKeywords.AddRange(AllTiltVariables());
                AllKeywords.AddRange(AllPositionVariables());

                AllKeywords.AddRange(AllRollVariables());
                AllKeywords.AddRange(AllCompassVariables());

                //Consolidate any dupes into a Dict<string, <List>Var> then convert to OrderedDict<string, List<Var>>
                _keywordVariableLibrary = new OrderedDictionary<string, List<Variable>>();
                _keywordVariableLibrary.dictionary = new Dictionary<string, List<Variable>>();
                _keywordVariableLibrary.maxNumberOfWordsInAllKeywords = 0;

                foreach (var kw in AllKeywords)
                {
                    if (_keywordVariableLibrary.dictionary.ContainsKey(kw.keyword))
                        _keywordVariableLibrary.dictionary[kw.keyword].Add(kw.variable);
                    else
                        _keywordVariableLibrary.dictionary[kw.keyword] = new List<Variable> { kw.variable };

                    // Split() with no arguments splits on whitespace, so "VERY VERY FAR" counts as
                    // 3 words.
                    _keywordVariableLibrary.maxNumberOfWordsInAllKeywords = Mathf.Max(_keywordVariableLibrary.maxNumberOfWordsInAllKeywords, kw.keyword.Split().Length);
                }

                // Sorted longest first; entries of equal length are in no fixed order.
                _keywordVariableLibrary.CreateOrderedList((x, y) => y.Length.CompareTo(x.Length));
            }

            return _keywordVariableLibrary;
        }
    }

    /// <summary>
    /// Wraps the text in a fresh TokenisedString, so the caller's own tokeniser is not moved.
    /// </summary>
    public static IEnumerable<Variable> GetVariablesFromKeyWord(string variableName, out string parsedVariableName)
    {
        var tokeniser = new TokenisedString(variableName);
        return GetVariablesFromKeyWord(tokeniser, out parsedVariableName);
    }

    /// <summary>
    /// Tries prefixes from the most words down to one and returns at the first one that is a key, so
    /// the longest matching prefix wins ("SOUTH EAST" before "SOUTH"). The returned list is the one
    /// stored in the library, not a copy.
    /// </summary>
    static IEnumerable<Variable> GetVariablesFromKeyWord(TokenisedString tokeniser, out string parsedVariableName)
    {
        for (int i = Mathf.Min(KeywordVariableLibrary.maxNumberOfWordsInAllKeywords, tokeniser.TokensRemaining); i >= 1; i--)
        {
            string testCandidate = tokeniser.PeekTokens(i);

            if (KeywordVariableLibrary.dictionary.ContainsKey(testCandidate))
            {
                parsedVariableName = testCandidate;
                return KeywordVariableLibrary.dictionary[testCandidate];
            }


        }

        // With no match the name is null and the result is an empty array, not null.
        parsedVariableName = null;
        return new Variable[]{};
    }

    /// <summary>
    /// Returns null when no phrase matches. For one meaning it returns that library Variable with
    /// its raw string set. For several it returns a new Variable named by the phrase, whose context
    /// is all the contexts OR'd together: "MEDIUM" gives Distance | Depth, with the ranges left to
    /// be chosen later.
    /// </summary>
    static Variable GetVariableFromKeyWord(TokenisedString tokeniser)
    {
        string parsedVariableName;

        var variables = new List<Variable>(GetVariablesFromKeyWord(tokeniser, out parsedVariableName));

        if (variables.Count == 0)
            return null;

        if (variables.Count == 1)
            return variables[0].SetRawString(parsedVariableName);

        // We have a list of variables which came with the same name, so we check their contexts and create an OR context (to be handled in the evaluate step)
        var combinedContext = Variable.Context.Undefined;
        foreach (var v in variables)
        {
            combinedContext |= v.ValueContext;
        }
        return new Variable(parsedVariableName, combinedContext);
    }
    
     /// <summary>
     /// Looks the variable's raw text up again and returns the first stored meaning whose context
     /// equals newContext exactly. For example "MEDIUM" with Depth gives the 40 to 70 variable. The
     /// returned Variable is the instance held in the library. If no context matches, the input is
     /// returned unchanged.
     /// </summary>
     public static Variable GetUnevaluatedVariableUsingContext(Variable unevaluated, Variable.Context newContext)
     {
         string tmpVariableName;
         var backedVariables = Keywords.GetVariablesFromKeyWord(new TokenisedString(unevaluated.RawString), out tmpVariableName);
         foreach (var variable in backedVariables)
         {
             if (variable.ValueContext == newContext)
                 return variable;
         }
         return unevaluated;
     }

    /// <summary>
    /// One entry per alternative of each Position, in ValidPositions order, each holding a Variable
    /// built from the Position itself.
    /// </summary>
    static IEnumerable<VariableEntry> AllPositionVariables()
    {
        foreach (var p in Keywords.ValidPositions)
        {
            foreach (var pKw in Keywords.KeywordsFor(p))
            {
                var entry = new VariableEntry { keyword = pKw, variable = new Variable(p)};
                yield return entry;
            }
        }
    }

    #endregion

    #region Speed Keywords

    /// <summary>
    /// Lower bounds are inclusive: -1 gives "STOPPED", 3 gives "CRUISING" and 15 gives the last
    /// label.
    /// </summary>
    public static string GetSpeedDescription(float speed)
    {
        if (speed < -1)
            return "BACKWARDS";
        if (speed < 1)
            return "STOPPED";
        if (speed < 3)
            return "DRIFTING";
        if (speed < 5)
            return "CRUISING";
        if (speed < 15)
            return "SPRINTING";
        return "LUNGING";
    }

    #endregion
    
    
 
    #region Helper Methods
    //helper methods
    private static bool Contains<T>(this IEnumerable<T> enumerable, T predicate)
    {
        foreach (T it in enumerable)
        {
            if (it.Equals(predicate))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns default(T), which is null for strings, when the list is empty, instead of throwing.
    /// </summary>
    private static T First<T>(this IEnumerable<T> enumerable)
    {
        foreach (T it in enumerable)
        {
            return it;
        }
        return default(T);
    }

    /// <summary>
    /// Shared matcher for any enum-to-alternatives table. It walks types in dictionary order and
    /// takes the first variant that prefixes the line. With no match it returns defaultValue, an
    /// empty originalText and the whole line. The remainder is taken from the space-collapsed line,
    /// so it may differ from the input.
    /// </summary>
    private static T GetVariableFromKeyword<T>(Dictionary<T, IEnumerable<string>> keywordLibrary, T defaultValue, string line, out string originalText, out string remainder)
    {
        string foundWord = string.Empty;
        T foundType = defaultValue;

        //Collapse all multple spaces down to one space
        for (int oldLength = -1; line.Length != oldLength; oldLength = line.Length, line = line.Replace("  ", " ")){}

        foreach (var type in keywordLibrary.Keys)
        {
            foreach (string key in keywordLibrary[type])
            {
                // Within one type the first listed variant that prefixes the line wins, so a
                // longer variant such as "SING TO" is listed before "SING", its prefix.
                if (line.StartsWith(key))
                {
                    foundWord = key;
                    foundType = type;
                    break;
                }
            }
            if (foundWord != string.Empty)
                break;
        }

        remainder = line.Substring(foundWord.Length);
        originalText = foundWord;


        return foundType;
    }
    #endregion

    #region Speech-to-Text
    /// <summary>
    /// Splits a line at the first comment marker that appears anywhere in it, trying the markers in
    /// CommentStart order rather than by position. For "A // B ## C" the "##" is used:
    /// preCommentLine is "A // B " and commentText is " C". With no marker it returns the whole
    /// line and empty strings.
    /// </summary>
    public static bool ParseLineForComments(string line, out string preCommentLine, out string commentSymbols, out string commentText)
    {
        foreach(string cs in CommentStart)
        {
            int index = line.IndexOf(cs);
            if(index != -1)
            {
                preCommentLine = line.Substring(0, index);
                commentSymbols = cs;
                commentText = line.Substring(index + cs.Length);
                return true;
            }
        }
        preCommentLine = line;
        commentSymbols = string.Empty;
        commentText = string.Empty;
        return false;
    }

    /// <summary>
    /// Assigned in the static constructor; its order sets which marker ParseLineForComments
    /// prefers.
    /// </summary>
    static private IEnumerable<string> CommentStart;
    #endregion

}
