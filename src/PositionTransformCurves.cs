/*
 * Maps a value through configurable animation curves chosen by movement direction (increasing or
 * decreasing) and magnitude (full or half), then through one shared post curve. A movement code
 * picks a direction and magnitude, which pick one set of directional curves, which picks one
 * curve. Every default curve is a straight line from (-1,-1) to (1,1), so an untouched setup
 * returns t unchanged for t in [-1, 1].
 */
using UnityEngine;
using System;

[Serializable]
public class PositionTransformCurves
{
	[Serializable]
	public class DirectionalTransformCurves
	{
		public bool useSeparateCurvesForIncreasingAndDecreasing;
		public AnimationCurve SymmetricTransform = AnimationCurve.Linear(-1, -1, 1, 1);
		public AnimationCurve OnIncreaseTransform = AnimationCurve.Linear(-1, -1, 1, 1);
		public AnimationCurve OnDecreaseTransform = AnimationCurve.Linear(-1, -1, 1, 1);

		/// <summary>
		/// Without separate curves, both directions use the symmetric curve. With them, a direction
		/// that is neither Increasing nor Decreasing gets t back with no curve applied.
		/// </summary>
		public float Evaluate(float t, Direction direction)
		{
			if (!useSeparateCurvesForIncreasingAndDecreasing)
			{
				return SymmetricTransform.Evaluate(t);
			}
			if (useSeparateCurvesForIncreasingAndDecreasing)
			{
				if (direction == Direction.Increasing)
				{
					return OnIncreaseTransform.Evaluate(t);
				}
				if (direction == Direction.Decreasing)
				{
					return OnDecreaseTransform.Evaluate(t);
				}
			}
			return t;
		}
	}

	public bool useSeparateCurvesForFullAndHalfMovements;
	public DirectionalTransformCurves MoveCurves;
	public DirectionalTransformCurves FullMoveCurves;
	public DirectionalTransformCurves HalfMoveCurves;
	public AnimationCurve PostTransform = AnimationCurve.Linear(-1, -1, 1, 1);

	public float Evaluate(float t, DirectionMagnitude directionMagnitude)
	{
		switch (directionMagnitude)
		{
			case DirectionMagnitude.FullUp:
				return Evaluate(t, Direction.Increasing, Magnitude.Full);
			case DirectionMagnitude.FullDown:
				return Evaluate(t, Direction.Decreasing, Magnitude.Full);
			case DirectionMagnitude.HalfUp:
				return Evaluate(t, Direction.Increasing, Magnitude.Half);
			case DirectionMagnitude.HalfDown:
			// HalfDown and any other value fall through to decreasing, half-magnitude curves.
			default:
				return Evaluate(t, Direction.Decreasing, Magnitude.Half);
		}
	}

	public float Evaluate(float t, Direction direction, Magnitude magnitude)
	{
		DirectionalTransformCurves directionalCurves = null;

		if (!useSeparateCurvesForFullAndHalfMovements)
		{
			directionalCurves = MoveCurves;
		}
		else
		{
			if (magnitude == Magnitude.Full)
			{
				directionalCurves = FullMoveCurves;
			}
			else if (magnitude == Magnitude.Half)
			{
				directionalCurves = HalfMoveCurves;
			}
			else
			{
				// A magnitude that is neither Full nor Half skips the directional curves and gets
				// only the post curve.
				return PostTransform.Evaluate(t);
			}
		}

		// The chosen directional curve is applied first and its output is fed to PostTransform.
		return PostTransform.Evaluate(directionalCurves.Evaluate(t, direction));
	}
}
