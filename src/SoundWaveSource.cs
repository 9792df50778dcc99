/*
 * Emits expanding sound-pulse spheres. On each pulse a hidden template sphere is cloned, grown
 * linearly to speed times duration over duration seconds, tinted and wobbled through shader
 * properties, then destroyed together with its material instance. Update fires a pulse every
 * frequency seconds while constantlyEmit is set. EmitPulse can also be called directly with a
 * target name, which listeners of the static OnSoundEmit event receive before the sphere appears.
 * WillReach gives a 0 to 1 strength based on the same speed times duration reach.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SoundWaveSource : MonoBehaviour {

	public static event Action<SoundWaveSource, WhaleSoundInfo> OnSoundEmit;

	public GameObject sphereMesh;

	[Header("Basic size things")]
	public float frequency = 3;
	public float duration = 7;
	public float speed = 7f;

	[Header("Period / Frequency (something like that), RandPeriod does something too")]
	public float period = 20;
	public float randPeriod = 0.3f;

	[Header("Higher = Jittery, Low = Pulsey")]
	public float wobbliness = 200;

	[Header("Wobble Amount is the amplitude the shifts, not timing")]
	public WobbleAmountStyle wobbleStyle = WobbleAmountStyle.TotalWobbleAmountDensity;

	public float wobbleConstant = 0.01f;
	public float wobbleDensity = 0.01f;

	public bool constantlyEmit = true;

	[Header("This is a tint, so use a 50% grey, alpha is ignored, black = invisible")]
	public Color startTint;
	public Color endTint;

	public enum WobbleAmountStyle {
		Constant,
		TotalWobbleAmountDensity
	}

	float timeFromLast;

	public bool dropSpheresInWorld = true;

	void Start () {
		// The template stays inactive so that only clones are visible; EmitPulse activates each
		// clone.
		sphereMesh.SetActive(false);
	}
	

	void Update () {

		if (constantlyEmit) {
			timeFromLast += Time.deltaTime;
		}

		if (timeFromLast > frequency) {
			// The timer restarts at zero rather than subtracting frequency, so any overshoot is
			// dropped: with frequency 3, a frame that lands at 3.02 starts the next interval from
			// 0.
			timeFromLast = 0;
			EmitPulse(null);
		}
	}

	internal static float WillReach (Vector3 position, Vector3 from, float speed, float duration) {
		float dist = Vector3.Distance (position, from);
		float absMax = speed * duration;
		// Linear falloff over the pulse's full reach: speed 7 and duration 7 give 49, so a point
		// 24.5 away scores 0.5 and anything 49 or further away scores 0.
		return Mathf.Clamp01 (1 - (dist / absMax));
	}

	public void EmitPulse (string target) {

		if (OnSoundEmit != null) {
			OnSoundEmit(this, new WhaleSoundInfo() {
				Origin = sphereMesh.transform.position,
				SourceObject = this.gameObject,
				TargetObject = target
			});
		}

		GameObject sphere = Instantiate (sphereMesh);
		sphere.SetActive (true);

		if (dropSpheresInWorld) {
			sphere.transform.parent = null;
		} else {
			sphere.transform.parent = sphereMesh.transform.parent;
		}

		sphere.transform.position = sphereMesh.transform.position;
		sphere.transform.localScale = Vector3.zero;

		MeshRenderer renderer = sphere.GetComponent<MeshRenderer> ();

		Tweener t = sphere.transform.DOScale (speed * duration, duration).SetEase (Ease.Linear).OnComplete (() => 
			{
				// The material instance made by renderer.material goes with its sphere.
				Destroy(renderer.material);
				Destroy(sphere);
			}
		);

		renderer.material.SetFloat ("_Period", period);
		renderer.material.SetFloat ("_RandPeriod", randPeriod);
		renderer.material.SetFloat ("_Wobbleness", wobbliness);

		if (wobbleStyle == WobbleAmountStyle.Constant) {
			renderer.material.SetFloat ("_Amount", wobbleConstant);

		} else if (wobbleStyle == WobbleAmountStyle.TotalWobbleAmountDensity) {
			t.OnUpdate (() => {
				// Amount is divided by the current scale on each tween step, so the wobble
				// amplitude shrinks as the sphere grows: density 0.01 at scale 2 gives 0.005.
				renderer.material.SetFloat ("_Amount", wobbleDensity / sphere.transform.localScale.x);
			});
		}

		renderer.material.SetColor ("_TintColor", startTint);
		renderer.material.DOColor (endTint, "_TintColor", duration);
	}

	public Color GetColorAt (float normalised) {
		return Color.Lerp (startTint, endTint, normalised);
	}
}
