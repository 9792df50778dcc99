/*
 * Inspector button that asks a sibling mover component to move to the view target found by the
 * entered name.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ViewTargetMoverToTargetTester : MonoBehaviour
{
	public string TargetName;

	[Button]
	private void MoveToTarget()
	{
		var mover = GetComponent<IViewTargetMoverToTarget>();
		mover.MoveToTarget(ViewTarget.Find(TargetName, true));
	}
}
