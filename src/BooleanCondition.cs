/*
 * Holds one comparison clause (left operand, comparator, right operand) parsed from text, and
 * evaluates it against a variable library. Parse splits text on " AND " into clauses. ParseSingle
 * turns each clause into a condition by searching the uppercased text for each comparator keyword
 * in turn and splitting around the first one found. ParseSingleQuick instead expects three
 * space-separated words, with the comparator given by its enum name. The literals TRUE and FALSE
 * become constant conditions. EvaluateBooleanCondition looks up both operands, evaluates an
 * unevaluated side in the other side's context, then dispatches on Comparitor.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class BooleanCondition {
	public string Variable1;
	public string Variable2;
	public Comparitor Comparitor;
	/// <summary>
	/// Holds the comparator text as found in the input, including any spaces the keyword search
	/// absorbed, or the whole literal for TRUE/FALSE.
	/// </summary>
	public string ComparitorOriginalText;

	/// <summary>
	/// Used by the parse methods and DeepCopy through object initialisers; anything not set stays
	/// null, and Comparitor keeps its enum default.
	/// </summary>
	private BooleanCondition() {}

	public BooleanCondition (string var1, Comparitor comp, string var2, string originalString) {
		this.Variable1 = var1;
		this.Variable2 = var2;
		this.Comparitor = comp;
		this.ComparitorOriginalText = originalString;
	}

	/// <summary>
	/// Strings are immutable, so copying the four fields is enough to give an independent instance.
	/// </summary>
	public static BooleanCondition DeepCopy(BooleanCondition bc) {
		var copy = new BooleanCondition();
		copy.Variable1 = bc.Variable1;
		copy.Variable2 = bc.Variable2;
		copy.Comparitor = bc.Comparitor;
		copy.ComparitorOriginalText = bc.ComparitorOriginalText;
		return copy;
	}

	public static BooleanCondition[] Parse(string raw) {
		// Uppercasing first makes " and " match in any case; spaces are needed on both sides. For
		// example "x = 1 and y > 2" gives the clauses "X = 1" and "Y > 2".
		var clauses = raw.ToUpperInvariant().Split(new string[]{" AND "}, StringSplitOptions.None);
		return Array.ConvertAll(clauses, (string r) => { return ParseSingle(r); } );
	}


	/// <summary>
	/// The comparator must be an enum member name, matched without regard to case, e.g. "HP
	/// GreaterThan 5". The split works on raw rather than normalised text, so the operands keep
	/// their original case. Words after the third are ignored, and an unknown comparator name makes
	/// Enum.Parse throw.
	/// </summary>
	public static BooleanCondition ParseSingleQuick(string raw) {

		var normalised = raw.Trim().ToUpperInvariant();

		if (normalised == "TRUE") {
			return new BooleanCondition() {
				Comparitor = Comparitor.True,
				ComparitorOriginalText = normalised
			};
		} else if (normalised == "FALSE") {
			return new BooleanCondition() {
				Comparitor = Comparitor.False,
				ComparitorOriginalText = normalised
			};
		} else {
			// Splits the text on spaces, skipping leading and doubled ones; fewer than three parts
			// throws.
			var s = raw.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
			return new BooleanCondition() {
				Variable1 = s[0].Trim(),
				Comparitor = (Comparitor)System.Enum.Parse(typeof(Comparitor), s[1],true),
				ComparitorOriginalText = s[1],
				Variable2 = s[2].Trim()
			};
		} 
	}

    /// <summary>
    /// Finds toFind in s with spaces ignored in both, so "&gt; =" matches "&gt;=". It returns the
    /// matched span plus the spaces before and after it, or null with both indexes at -1. For
    /// example, with s "X = 1" and toFind "=", the space at index 1 starts the span, '=' completes
    /// the match, and the trailing space is absorbed: startIndex 1, endIndex 4, result " = ".
    /// </summary>
    private static string FindInStringSpaceInsensitive(string s, string toFind, out int startIndex, out int endIndex)
    {
        toFind = toFind.Replace(" ", string.Empty);
        int curStart = -1;
        int curMatchIterator = 0;
        for (int i = 0; i < s.Length; i++)
        {
            // A space never advances or breaks a partial match; it only marks where the span
            // starts if no start is set yet.
            if (s[i] == ' ')
            {
                if (curStart == -1)
                {
                    curStart = i;
                }
            }
            else if (s[i] == toFind[curMatchIterator])
            {
                if (curStart == -1)
                {
                    curStart = i;
                }
                curMatchIterator++;
            }
            else
            {
                // A mismatch restarts matching, with the current character tested as a new start.
                curMatchIterator = s[i] == toFind[0] ? 1 : 0;
                curStart = curMatchIterator == 1 ? i : -1;
            }

            if (curMatchIterator == toFind.Length)
            {
                startIndex = curStart;
                // Step past the last matched character, then extend over trailing spaces so the
                // second operand starts at its first non-space.
                i++;
                for (; i < s.Length; i++)
                {
                    if (s[i] != ' ')
                        break;
                }
                endIndex =  Mathf.Min(s.Length, i);

                var foundthingy = s.Substring(curStart, endIndex - curStart);
                return foundthingy;
            }
        }
        startIndex = -1; endIndex = -1;
        return null;
    }

    /// <summary>
    /// Empty or whitespace-only input gives a False condition. Keywords are tried in
    /// Keywords.ComparitorKeywords order, so the first keyword in that list that occurs anywhere in
    /// the text wins, not the leftmost match. Operands come back uppercased.
    /// </summary>
    public static BooleanCondition ParseSingle(string raw, bool trimEdges = false) {
        var normalised = raw.Trim().ToUpperInvariant();

        if (normalised == "TRUE") {
            return new BooleanCondition() {
                Comparitor = Comparitor.True,
                ComparitorOriginalText = normalised
            };
        } else if (normalised == "FALSE") {
            return new BooleanCondition() {
                Comparitor = Comparitor.False,
                ComparitorOriginalText = normalised
            };
        } else if (normalised == string.Empty) {
            return new BooleanCondition() {
				Comparitor = Comparitor.False,
				ComparitorOriginalText = normalised
			};
        }
        else {
            foreach (var keyword in Keywords.ComparitorKeywords) {
                int startIndex;
                int endIndex;
                var foundKeyword = FindInStringSpaceInsensitive(normalised, keyword, out startIndex, out endIndex);
                if (foundKeyword != null) {
                    // The found span already absorbs the spaces on both sides of the keyword.
                    // trimEdges also strips other whitespace, such as tabs, which the search does
                    // not treat as spaces.
                    var variable1 = normalised.Substring(0, startIndex);
                    var variable2 = normalised.Substring(endIndex);

                    if (trimEdges) {
                        variable1 = variable1.Trim();
                        variable2 = variable2.Trim();
                    }

                    return new BooleanCondition() {
                        Variable1 = variable1,
                        Comparitor = Keywords.ComparitorLibrary[keyword],
                        ComparitorOriginalText = foundKeyword,
                        Variable2 = variable2
                    };
                }
            }

            // No keyword found: both operands stay null and Comparitor keeps its default value.
            return new BooleanCondition();
        } 
    }

	public static string ParseSingleQuickAndFormat(string raw) {
		return BooleanCondition.ParseSingleQuick(raw).GetFormattedString();
	}

	/// <summary>
	/// Constant True/False conditions return at once without touching the library. Otherwise each
	/// operand is looked up by its text.
	/// </summary>
	public ConditionResult EvaluateBooleanCondition (IVariableLibraryWithUnknownContextEvaluation variableLibrary) {
		if (Comparitor == Comparitor.True) {
			return ConditionResult.True;
		}
		if (Comparitor == Comparitor.False) {
			return ConditionResult.False;
		}

		Variable leftVariable = null;
		Variable rightVariable = null;

		if (this.Variable1 != null && leftVariable == null) {
			leftVariable = variableLibrary.GetVariable(new TokenisedString(this.Variable1));
		}

		if (this.Variable2 != null && rightVariable == null) {
			rightVariable = variableLibrary.GetVariable(new TokenisedString(this.Variable2));
		}
		// A failed lookup on either side is reported as DidNotParse, and this is checked before an
		// Undefined comparator.
		if (leftVariable == null || rightVariable == null) {
			return ConditionResult.DidNotParse;
		} 
		else if (Comparitor == Comparitor.Undefined) {
			return ConditionResult.Undefined;
		} else {

			// When both sides are unevaluated, neither side can supply a context to evaluate the
			// other.
			if (leftVariable.Type == Variable.ValueType.Unevaluated && rightVariable.Type == Variable.ValueType.Unevaluated) {
				return ConditionResult.InvalidContext;
			} else {

				// Order matters: the left side is evaluated in the right side's context first, so
				// when only the right side is unevaluated, the left side it reads is already
				// evaluated.
				if (leftVariable.Type == Variable.ValueType.Unevaluated) {
					leftVariable = variableLibrary.EvaluateVariable(leftVariable, rightVariable.ValueContext);
				}
				if (rightVariable.Type == Variable.ValueType.Unevaluated) {
					rightVariable = variableLibrary.EvaluateVariable(rightVariable, leftVariable.ValueContext);
				}
				// A comparison that throws UndefinedContextException becomes InvalidContext
				// instead of propagating.
				try {
					switch (Comparitor) {
						case Comparitor.NoOp: {
							return ConditionResult.False;
						}
						case Comparitor.Equal: {
							return leftVariable.IsEqualTo(rightVariable);
						}
						case Comparitor.NotEqual: {
							// Negate swaps only True and False, so results such as InvalidContext
							// pass through unchanged.
							return leftVariable.IsEqualTo(rightVariable).Negate();
						}
						case Comparitor.GreaterThan: {
							return leftVariable.IsGreaterThan(rightVariable);
						}
						case Comparitor.GreaterThanEqual: {
							return leftVariable.IsGreaterThanOrEqualTo(rightVariable);
						}
						case Comparitor.LessThan: {
							return leftVariable.IsLessThan(rightVariable);
						}
						case Comparitor.LessThanEqual: {
							return leftVariable.IsLessThanOrEqualTo(rightVariable);
						}
						case Comparitor.IsLeftOf: {
							return leftVariable.IsLeftOf(rightVariable);
						}
						case Comparitor.IsRightOf: {
							return leftVariable.IsRightOf(rightVariable);
						}
						
					}
				} catch (UndefinedContextException) {
					return ConditionResult.InvalidContext;
				}
			}

		}
		// Reached by any comparator not handled in the switch.
		return ConditionResult.False;
	}

	/// <summary>
	/// Uses the display symbol from Keywords, whereas ToString prints the enum name.
	/// </summary>
	public string GetFormattedString() {
		return this.Variable1 + " " + Keywords.Symbol(Comparitor) + " " + this.Variable2;
	}

	public override string ToString ()
	{
		return this.Variable1 + " " + Comparitor + " " + this.Variable2 + "";
	}
}
