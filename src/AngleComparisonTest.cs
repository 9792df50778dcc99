/*
 * Runs in the editor as well as in play mode to exercise angle comparisons. Each frame it applies
 * any entered rotation offsets to two angle pairs, builds ranged Variables from each pair and
 * single-value Variables from their midpoints, and writes the left-of, right-of and equal-to
 * results into inspector fields. It also copies values read from the first ranged Variable and
 * draws both arcs with debug lines, red at radius 1 and green at 0.9 so overlapping arcs stay
 * apart.
 */
using UnityEngine;
using NUnit.Framework;

[ExecuteInEditMode]
public class AngleComparisonTest : MonoBehaviour {

	public float angle11;
	public float angle12;
	public float rotateAngle1;

	public float angle21;
	public float angle22;
	public float rotateAngle2;

	[Header("Results")]
	public ConditionResult RangedIsLeftOfRanged;
	public ConditionResult RangedIsRightOfRanged;
	public ConditionResult RangedIsEqualToRanged;

	public ConditionResult StrictIsLeftOfStrict;
	public ConditionResult StrictIsRightOfStrict;
	public ConditionResult StrictIsEqualToStrict;

	public float ThisValueNormalised;
	public float ThisMaxNormalised;
	public float ThisMinNormalised;

	public float OtherValueNormalised;
	public float OtherMaxNormalised;
	public float OtherMinNormalised;

	void Update () {
		angle11 += rotateAngle1;
		angle12 += rotateAngle1;
		// The offset is used once: resetting it to zero means a value typed into the inspector
		// turns both ends of the arc by that amount a single time rather than every frame.
		rotateAngle1 = 0f;

		angle21 += rotateAngle2;
		angle22 += rotateAngle2;
		rotateAngle2 = 0f;

		var rangedVarA = new Variable(Variable.Context.AngleAbsoluteDirection, angle11, angle12);
		var rangedVarB = new Variable(Variable.Context.AngleAbsoluteDirection, angle21, angle22);

		// The strict variables use the midpoint of each pair, e.g. angles 10 and 50 give 30.
		var strictVarA = new Variable(Variable.Context.AngleAbsoluteDirection, (angle11 + angle12) / 2f);
		var strictVarB = new Variable(Variable.Context.AngleAbsoluteDirection, (angle21 + angle22) / 2f);

		RangedIsLeftOfRanged = rangedVarA.IsLeftOf(rangedVarB);
		RangedIsRightOfRanged = rangedVarA.IsRightOf(rangedVarB);
		RangedIsEqualToRanged = rangedVarA.IsEqualTo(rangedVarB);

		StrictIsLeftOfStrict = strictVarA.IsLeftOf(strictVarB);
		StrictIsRightOfStrict = strictVarA.IsRightOf(strictVarB);
		StrictIsEqualToStrict = strictVarA.IsEqualTo(strictVarB);

		// These are read from rangedVarA after the comparisons above have run on it.
		ThisValueNormalised = rangedVarA.ThisValue;
		ThisMaxNormalised = rangedVarA.ThisMax;
		ThisMinNormalised = rangedVarA.ThisMin;
						
		OtherValueNormalised = rangedVarA.OtherValue;
		OtherMaxNormalised = rangedVarA.OtherMax;
		OtherMinNormalised = rangedVarA.OtherMin;

		DrawArc(angle11, angle12, Color.red, 1f);
		DrawArc(angle21, angle22, Color.green, 0.9f);
	}

	static void DrawArc (float angle1, float angle2, Color c, float radius = 1f) {
		var dir1 = Quaternion.AngleAxis(angle1, Vector3.up) * Vector3.forward * radius;
		var dir2 = Quaternion.AngleAxis(angle2, Vector3.up) * Vector3.forward * radius;
		var dir = Quaternion.AngleAxis((angle1 + angle2) / 2f, Vector3.up) * Vector3.forward * radius;

		Debug.DrawLine(Vector3.zero, dir1, c);
		Debug.DrawLine(Vector3.zero, dir2, c);
		Debug.DrawLine(Vector3.zero, dir, c);

		// One segment per whole degree of span: angles 10 and 50 give 40 segments, each drawn from
		// Lerp at i/40 to (i+1)/40. A span under half a degree gives zero ticks, so only the three
		// radial lines appear.
		var ticks = Mathf.RoundToInt(Mathf.Abs(angle1 - angle2));
		for (int i = 0; i < ticks; i++) {
			var r1 = Mathf.Lerp(angle1, angle2, (float)i / (float)ticks);
			var r2 = Mathf.Lerp(angle1, angle2, (float)(i + 1) / (float)ticks);

			var tickDir1 = Quaternion.AngleAxis(r1, Vector3.up) * Vector3.forward * radius;
			var tickDir2 = Quaternion.AngleAxis(r2, Vector3.up) * Vector3.forward * radius;

			Debug.DrawLine(tickDir1, tickDir2, c);
		}

	}
}
