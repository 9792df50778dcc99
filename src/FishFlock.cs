using UnityEngine;

/// <summary>
/// Spawns a school of FishBoids around itself as its children and gives them their shared
/// parameters. FrameTick counts physics steps so each fish recalculates its heading only every
/// FrameTickMax steps, staggered by FishID.
/// </summary>
public class FishFlock : MonoBehaviour
{
	[SerializeField] FishBoid fishPrefab;
	[SerializeField] int fishCount = 20;
	[SerializeField] float spawnRadius = 2f;
	[SerializeField] int frameTickMax = 4;
	[SerializeField] FishBoidParameters parameters = new FishBoidParameters();

	public FishBoidParameters Parameters { get { return parameters; } }
	public int FrameTick { get; private set; }
	public int FrameTickMax { get { return frameTickMax; } }

	void Start()
	{
		for (int i = 0; i < fishCount; i++)
		{
			FishBoid fish = Instantiate(fishPrefab, transform);
			fish.Flock = this;
			fish.FishID = i;
			fish.transform.localPosition = Random.onUnitSphere * Random.Range(0f, spawnRadius);
			fish.transform.rotation = Random.rotationUniform;
			fish.gameObject.SetActive(true);
		}
	}

	void FixedUpdate()
	{
		FrameTick++;
	}
}
