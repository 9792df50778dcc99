using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows the rolling queue's visible lines in its slots, slot 2 being the running command, and
/// rolls the drum of slots back into place so the lines appear to turn over.
/// </summary>
public class RollingQueueAnimator : MonoBehaviour
{
	/// <summary>
	/// One slot per visible queue line, in the order RollingQueue gives them.
	/// </summary>
	[SerializeField] RollingQueueLine[] lines;
	[SerializeField] Transform drum;
	[SerializeField] float rollAngle = 30f;
	[SerializeField] float rollDuration = 0.3f;

	const int CurrentSlot = 2;

	public void Step(RollingQueueLineData[] lineData)
	{
		bool currentChanged = false;
		for (int i = 0; i < lines.Length; i++)
		{
			RollingQueueLineData data = i < lineData.Length ? lineData[i] : null;
			if (i == CurrentSlot && data != null && data != lines[i].lineData)
			{
				currentChanged = true;
			}
			lines[i].Initialize(data, i - CurrentSlot);
		}

		if (drum != null)
		{
			drum.DOKill();
			drum.localEulerAngles = new Vector3(-rollAngle, 0, 0);
			drum.DORotate(Vector3.zero, rollDuration);
		}

		if (currentChanged)
		{
			lines[CurrentSlot].DoHighlight();
		}
	}
}
