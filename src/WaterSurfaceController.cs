/*
 * Drives the water surface: shared mesh setup, the shader time value and wave height queries. The
 * component registers itself as a static instance in Awake, and static helpers read settings from
 * it. In edit mode the instance is found by search when it was never set. LowPolyFy turns the
 * sample mesh into a flat-shaded, double-sided copy and gives it to every child mesh filter.
 * GetWaveHeightAt scales a position and asks the wave displacement library for the height under
 * the above-water material. SetPosition only forwards a position to subscribers of
 * PlayerPositionUpdate.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class WaterSurfaceController : MonoBehaviour
{
	public float waveTimeOffset;
	[SerializeField]
	private WaterShaderParameters waveParameters;
	public float wavescale = 1.0f;
	[SerializeField]
	private Mesh sampleMesh;
	[SerializeField]
	private float meshSize = 20f;
	[SerializeField]
	private Material aboveWaterMaterial;
	[SerializeField]
	private Material belowWaterMaterial;

	private static WaterSurfaceController instance;

	/// <summary>
	/// Uses the field directly, so it needs Awake to have run on some controller.
	/// </summary>
	public static float MeshSize { get { return instance.meshSize; } }
	
	private static WaterSurfaceController EditorSafeInstance
	{
		get
		{
			if(instance == null
				&& !Application.isPlaying)
			{
				instance = FindObjectOfType<WaterSurfaceController>();
			}
			return instance;
		}
	}
	public static event Action<Vector3> PlayerPositionUpdate;

	private void Awake()
	{
		instance = this;
	}

	[ContextMenu("Reset Meshes")]
	private void ResetMesh()
	{
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		foreach(var meshFilter in meshFilters)
		{
			meshFilter.sharedMesh = sampleMesh;
		}
	}

	[ContextMenu("LowPolyfy")]
	public void LowPolyFy()
	{
		Mesh mesh = LowPolyfy(sampleMesh);
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		foreach(var meshFilter in meshFilters)
		{
			meshFilter.sharedMesh = mesh;
		}
	}

	private void Update()
	{
		// Outside play mode the time is pinned to 0, which keeps the edit-mode waves still.
		if (Application.isPlaying)
		{
			aboveWaterMaterial.SetFloat("_Time_", Time.time);
			belowWaterMaterial.SetFloat("_Time_", Time.time);
		}
		else
		{
			aboveWaterMaterial.SetFloat("_Time_", 0);
			belowWaterMaterial.SetFloat("_Time_", 0);
		}
	}

	private Mesh LowPolyfy(Mesh s)
	{
		Mesh result = new Mesh();

		int[] indices = s.GetIndices(0);

		Debug.Log("Creating low poly mesh: " + indices.Length + " indices, " + s.vertexCount + " verts");

		Vector3[] vertices = new Vector3[indices.Length * 2];
		int[] indices2 = new int[indices.Length * 2];
		Color[] colors = new Color[indices.Length * 2];
		// Each source triangle (3 indices) becomes 6 new vertices: the triangle and then the same
		// corners in reverse order. This makes a back face so the surface shows from above and
		// below. i walks the output in steps of 6 while index = i/2 walks the source in steps of
		// 3.
		for (int i = 0; i < indices.Length * 2; i += 6)
		{
			int index = i / 2;
			vertices[i] = s.vertices[indices[index]];
			vertices[i + 1] = s.vertices[indices[index + 1]];
			vertices[i + 2] = s.vertices[indices[index + 2]];
			vertices[i + 3] = s.vertices[indices[index + 2]];
			vertices[i + 4] = s.vertices[indices[index + 1]];
			vertices[i + 5] = s.vertices[indices[index]];

			indices2[i] = i;
			indices2[i + 1] = i + 1;
			indices2[i + 2] = i + 2;
			indices2[i + 3] = i + 3;
			indices2[i + 4] = i + 4;
			indices2[i + 5] = i + 5;
			// The triangle's centre position is stored as a colour on all six vertices, so each
			// face carries one value.
			var average = (vertices[i] + vertices[i + 1] + vertices[i + 2]) / 3;
			var c = new Color(average.x, average.y, average.z);
			colors[i] = c;
			colors[i + 1] = c;
			colors[i + 2] = c;
			colors[i + 3] = c;
			colors[i + 4] = c;
			colors[i + 5] = c;
		}

		result.vertices = vertices;
		result.SetIndices(indices2, MeshTopology.Triangles, 0);
		result.colors = colors;

		Debug.Log("New Mesh: " + indices2.Length + " indices, " + result.vertexCount + " verts");

		// No vertex is shared between faces, so recalculated normals are flat per face, giving the
		// low-poly look.
		result.RecalculateNormals();
		result.RecalculateBounds();
		var nb = result.bounds;
		// The vertical extent is raised to 100 times the larger horizontal extent, so the flat
		// mesh's bounds are treated as tall. For example, extents (10, 0, 10) become (10, 1000,
		// 10).
		nb.extents = new Vector3(nb.extents.x, Mathf.Max(nb.extents.x, nb.extents.z) * 100, nb.extents.z);
		result.bounds = nb;
		Debug.Log(result.bounds);

		return result;
	}

	public static void SetPosition(Vector3 worldPosition)
	{
		if(PlayerPositionUpdate != null)
		{
			PlayerPositionUpdate(worldPosition);
		}
	}

	public static Vector3 GetWavePointAt(Vector3 worldPosition)
	{
		return new Vector3(worldPosition.x, GetWaveHeightAt(worldPosition), worldPosition.z);
	}

	/// <summary>
	/// x and z are scaled by wavescale and y is negated before the displacement library samples the
	/// above-water material. The time given is the sum of the argument and the controller's
	/// waveTimeOffset.
	/// </summary>
	public static float GetWaveHeightAt(Vector3 worldPosition, float timeOffset = 0f)
	{
		worldPosition.x *= EditorSafeInstance.wavescale;
		worldPosition.y *= -1;
		worldPosition.z *= EditorSafeInstance.wavescale;
		return LPWAsset.Displacement.Get(worldPosition, EditorSafeInstance.aboveWaterMaterial, timeOffset + EditorSafeInstance.waveTimeOffset);
	}
}
