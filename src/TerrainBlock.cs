/*
 * Holds settings for one terrain piece: a seed, its terrain and box colliders, the parent
 * transform for corals, a size, and per-prefab coral amounts with an enable flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TerrainBlock : MonoBehaviour {

	[Serializable]
	public class CoralPlacementInfo {
		public GameObject coralPrefab;
		public int amount = 100;
		public bool enabled = true;
	}

	public int seed;
	public TerrainCollider terrainCollider;
	public BoxCollider boxCollider;
	public Transform coralHolder;
	public List<CoralPlacementInfo> coralInfos = new List<CoralPlacementInfo>();

	public float size = 50f;
}
