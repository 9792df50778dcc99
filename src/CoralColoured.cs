/*
 * Gives a coral a dead amount and top and bottom colours picked from its scheme's palettes,
 * written through a MaterialPropertyBlock rather than by editing the material.
 */
using UnityEngine;
using System;

public class CoralColoured : MonoBehaviour {
	[Range(0.0f,1.0f)]
	public float deadAmount;

	public CoralColourScheme colourScheme;

	private int topColorIndex, bottomColorIndex;


	private MaterialPropertyBlock _propBlock;
	private Renderer _renderer;

	public void ReRandomiseAll() {
		this.RandomiseDeadAmount();
		this.RandomiseColours();
		this.RefreshRendererData();
	}

	[ContextMenu("Randomise Deadness")]
	void RandomiseDeadAmount() {
		// The range -2.5 to 1, clamped, yields 0 for about 2.5 / 3.5 ≈ 71% of draws; the rest fall
		// evenly between 0 and 1.
		this.deadAmount = Mathf.Clamp01(UnityEngine.Random.Range(-2.5f, 1.0f));
	}

	[ContextMenu("Randomise Colours")]
	void RandomiseColours() {
		this.topColorIndex = UnityEngine.Random.Range(0, this.colourScheme.topColours.Length);
		this.bottomColorIndex = UnityEngine.Random.Range(0, this.colourScheme.bottomColours.Length);
	}

	[ContextMenu("Refresh RendererData")]
	void RefreshRendererData () {
		if (this._renderer == null) {
			this._renderer = this.GetComponent<Renderer>();
		}
		if (this._propBlock == null) {
			this._propBlock = new MaterialPropertyBlock();
		}

		if (this._renderer != null) {
			// Reading the current block first keeps any other properties already set on the
			// renderer.
			this._renderer.GetPropertyBlock(this._propBlock);
			this._propBlock.SetFloat("_DeadAmount", this.deadAmount);
			this._propBlock.SetColor("_TopColor", this.colourScheme.topColours[this.topColorIndex]);
			this._propBlock.SetColor("_BottomColor", this.colourScheme.bottomColours[this.bottomColorIndex]);
			this._renderer.SetPropertyBlock(this._propBlock);
		}
	}

	/// <summary>
	/// Applies the stored index fields, which default to 0, so both palettes need at least one
	/// colour.
	/// </summary>
	void Start() {
		this.RefreshRendererData();
	}
}
