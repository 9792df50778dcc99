/*
 * Holds colour palettes and re-randomises every CoralColoured with a fixed seed, restoring the
 * global random state afterwards.
 */
using System;
using UnityEngine;

public class CoralColourScheme : MonoBehaviour {
	public Color[] topColours;
	public Color[] bottomColours;

	public int randomSeed = 34573;

	[ContextMenu("RefreshAll")]
	void RefreshAll() {
		var state = UnityEngine.Random.state;
		UnityEngine.Random.InitState(this.randomSeed);
		foreach (var coralColoured in FindObjectsOfType<CoralColoured>()) {
			coralColoured.ReRandomiseAll();
		}
		UnityEngine.Random.state = state;
	}
}
