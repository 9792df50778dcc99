using System;
using UnityEngine;

/// <summary>
/// The camera's current look-at target, and the script variables that targets provide:
/// "DISTANCE [TO] name" (distance from the asking whale to the target) and a bare target name
/// (an object variable, so a target can be passed to a behaviour such as APPROACH).
/// </summary>
public static class TargetController
{
	const string To = "TO";

	public static ViewTarget CurrentTarget { get; private set; }

	/// <summary>
	/// Only visible targets can be looked at; when none matches, the current target is kept and
	/// false is returned.
	/// </summary>
	public static bool FindTargetAndSet(string targetName)
	{
		ViewTarget target = ViewTarget.Find(targetName, false);
		if (target == null)
		{
			return false;
		}

		CurrentTarget = target;
		return true;
	}

	/// <summary>
	/// Same shape as WhaleBody.GetVariable: consumes the tokens only on a match, otherwise returns
	/// null and leaves the tokeniser as it was. After DISTANCE the target may also be named by a
	/// frame variable that holds a target, like a behaviour's parameter.
	/// </summary>
	public static Variable GetVariable(TokenisedString tokeniser, Func<TokenisedString, Variable> stackVariableRequest, VariableRequesterContext callerContext)
	{
		TokenisedString.TokeniserState start = tokeniser.GetState();

		if (tokeniser.PeekTokens(1).ToUpper() == Keywords.Distance)
		{
			tokeniser.TakeTokens(1);
			if (tokeniser.PeekTokens(1).ToUpper() == To)
			{
				tokeniser.TakeTokens(1);
			}

			ViewTarget target = TakeTargetName(tokeniser, callerContext.CanSeeInvisibleTargets);
			if (target == null && !tokeniser.IsEmpty())
			{
				Variable held = stackVariableRequest(tokeniser);
				if (held != null && held.ValueContext == Variable.Context.Object)
				{
					target = ViewTarget.Find(held.ObjectNameValue ?? held.RawString, callerContext.CanSeeInvisibleTargets);
				}
			}

			if (target == null)
			{
				tokeniser.SetState(start);
				return null;
			}

			float distance = Vector3.Distance(callerContext.CallerBody.transform.position, target.FocusPosition);
			return new Variable(Variable.Context.Distance, distance).SetRawString(Keywords.Distance + " " + To + " " + target.TargetName);
		}

		ViewTarget named = TakeTargetName(tokeniser, callerContext.CanSeeInvisibleTargets);
		if (named == null)
		{
			tokeniser.SetState(start);
			return null;
		}
		return new Variable(named.TargetName);
	}

	/// <summary>
	/// Takes the longest run of next words that names a target.
	/// </summary>
	static ViewTarget TakeTargetName(TokenisedString tokeniser, bool canSeeInvisible)
	{
		for (int count = tokeniser.TokensRemaining; count >= 1; count--)
		{
			ViewTarget target = ViewTarget.Find(tokeniser.PeekTokens(count), canSeeInvisible);
			if (target != null)
			{
				tokeniser.TakeTokens(count);
				return target;
			}
		}
		return null;
	}
}
