/*
 * Fills a holder with copies of a water tile laid on a grid of MeshSize steps. The tiles cover a
 * rounded footprint of radius viewDistance. The controller then gives all child filters one
 * low-poly mesh.
 */
using UnityEngine;

public class WaterMeshPlacement : MonoBehaviour
{
	[SerializeField]
	private WaterSurfaceController placement;
	[SerializeField]
	private MeshRenderer meshRenderer;
	[SerializeField]
	private Transform seaSquareHolder;
	[SerializeField]
	private float viewDistance = 200f;

	[ContextMenu("Place Water Meshes")]
	private void PlaceWaterMeshes()
	{
		GameObjectTools.DestroyAllChildrenEditorSafe(seaSquareHolder);
		// MeshSize reads the controller's static instance, which is set in that controller's
		// Awake.
		float meshEdgeSize = WaterSurfaceController.MeshSize;
		for (float row = -MathTools.RoundTo(viewDistance, meshEdgeSize); row <= MathTools.RoundTo(viewDistance, meshEdgeSize); row += meshEdgeSize)
		{
			// cos function goes from 1 -> 0 while going from 0 -> pi/2.
			float maximumAtRow = Mathf.Cos((row / viewDistance) * (Mathf.PI / 2f)) * viewDistance;
			float minimumAtRow = -maximumAtRow;
			for (float col = MathTools.FloorTo(minimumAtRow, meshEdgeSize); col <= MathTools.CeilTo(maximumAtRow, meshEdgeSize); col += meshEdgeSize)
			{
				Debug.Log(row + " : " + col);
				GameObject newSquare = GameObjectTools.InstantiateEditorSafe(meshRenderer.gameObject);
				newSquare.transform.parent = seaSquareHolder;
				// The row value goes on local x and the column value on local z.
				newSquare.transform.localPosition = new Vector3(row, 0, col);
			}
		}

		// Runs after placement so the new tiles get the low-poly mesh too.
		placement.LowPolyFy();
	}
}
