/*
 * Asset listing the prefabs CoralRock picks from at random.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Coral Data")]
public class CoralData : ScriptableObject {
	public GameObject[] coralPrefabs;
}
