/*
 * Steers one fish in a flock using boid rules. Every FixedUpdate it slerps the Rigidbody toward a
 * stored target rotation and moves it along its facing at constant speed. It recomputes that
 * target only on frame ticks that match its ID, which spreads the work across fish. The recompute
 * finds neighbours with a physics overlap sphere and blends several weighted terms from
 * Flock.Parameters into one heading: current heading, alignment, cohesion, separation, randomness,
 * a pull toward the parent origin and obstacle avoidance. Flock must be set before the first
 * FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishBoid : MonoBehaviour
{
	[SerializeField] private Animation placeHolderAnimation;
	[SerializeField] private Animator animator;
	[SerializeField] private float speed = 1;
	[SerializeField] private LayerMask obsticleMask;

	private Rigidbody rb;
	private Quaternion targetForwardQuaternion;

	private List<FishBoid> fishSurrounding = new List<FishBoid>();
	private List<FishBoid> fishTooClose = new List<FishBoid>();
	private Vector3 avoidDirection = Vector3.zero;

	public int FishID { get; set; }
	public FishFlock Flock { get; set; }

	private void Awake()
	{
		rb = GetComponent<Rigidbody>();
	}

	private void Start()
	{
		// Randomising playback speed by up to 10% and the start time keeps fish from animating in
		// lockstep.
		animator.SetFloat("Speed Multiplier", Random.Range(0.9f, 1.1f));
		placeHolderAnimation.Play();
		placeHolderAnimation[placeHolderAnimation.clip.name].time = Random.Range(0, placeHolderAnimation.clip.length);
	}

	private void CalculateTargetForward()
	{
		fishSurrounding.Clear();
		fishTooClose.Clear();
		avoidDirection = Vector3.zero;

		Collider[] nearColliders = Physics.OverlapSphere(transform.position, Flock.Parameters.alignmentRange);
		foreach (Collider collider in nearColliders)
		{
			FishBoid fish = collider.GetComponent<FishBoid>();

			// excluding itself and other non FishBoids
			if (fish != null && fish != this)
			{
				fishSurrounding.Add(fish);

				// Too-close fish are a subset of the alignment neighbours, so separationRange only
				// has an effect when it is smaller than alignmentRange.
				if (Vector3.Distance(fish.transform.position, transform.position) < Flock.Parameters.separationRange)
				{
					fishTooClose.Add(fish);
				}
			}
		}

		if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, Flock.Parameters.sightRange, obsticleMask))
		{
			// For unit forward f, the two cross products give n - f(f·n): the hit normal with its
			// forward part removed. This is a sideways push along the obstacle whose length is the
			// sine of the angle, and a head-on hit (normal equal to -forward) gives zero.
			Vector3 companion = Vector3.Cross(hit.normal, transform.forward);
			avoidDirection = Vector3.Cross(transform.forward, companion);
		}

		Vector3 alignment = ComputeAlignment(fishSurrounding);
		// With no neighbours, ComputeFlockCenter divides a zero vector by zero and yields NaN
		// components. normalized then returns zero, so cohesion and separation drop out of the
		// sum.
		Vector3 flockCenter = ComputeFlockCenter(fishSurrounding);
		Vector3 cohesion = flockCenter - transform.position;
		cohesion = cohesion.normalized;
		Vector3 separarion = ComputeFlockCenter(fishTooClose) - transform.position;
		float negative = -1;
		separarion = negative * separarion.normalized;
		Vector3 random = Random.onUnitSphere;
		// Negated local position points back at the parent's origin, which keeps the school near
		// it.
		Vector3 target = -transform.localPosition.normalized;

		Vector3 targetForward = transform.forward * Flock.Parameters.currentDirectionWeight +
			alignment * Flock.Parameters.alignmentWeight +
			cohesion * Flock.Parameters.cohesionWeight +
			separarion * Flock.Parameters.separationWeight +
			random * Flock.Parameters.randomWeight +
			target * Flock.Parameters.targetWeight +
			avoidDirection * Flock.Parameters.avoidWeight;

		targetForward.Normalize();

		targetForwardQuaternion = Quaternion.LookRotation(targetForward, Vector3.up);
	}

	/// <summary>
	/// compute average direction
	/// </summary>
	/// <param name="surroundingFish"></param>
	public static Vector3 ComputeAlignment(List<FishBoid> surroundingFish)
	{
		Vector3 alignment = Vector3.zero;

		foreach (FishBoid fish in surroundingFish)
		{
			alignment += fish.transform.forward;
		}

		// For an empty list, zero divided by zero gives NaN, and Normalize then returns zero, so
		// the alignment term vanishes.
		alignment /= surroundingFish.Count;
		alignment.Normalize();

		return alignment;
	}

	/// <summary>
	/// compute average position
	/// </summary>
	/// <param name="surroundingFish"></param>
	public static Vector3 ComputeFlockCenter(List<FishBoid> surroundingFish)
	{
		Vector3 center = Vector3.zero;

		foreach (FishBoid fish in surroundingFish)
		{
			center += fish.transform.position;
		}

		center /= surroundingFish.Count;

		return center;
	}

	/// <summary>
	/// compute average position with maximum radius of center
	/// </summary>
	/// <param name="surroundingFish"></param>
	/// <param name="center"></param>
	/// <param name="radius"></param>
	public static Vector3 ComputeFlockCenter(List<FishBoid> surroundingFish, Vector3 center, float radius)
	{
		Vector3 centerTooFar = Vector3.zero;
		int count = 0;

		foreach (FishBoid fish in surroundingFish)
		{
			// Squared distances skip a square root. Only fish strictly inside radius are counted,
			// and with none the division by a zero count gives NaN components.
			if ((center - fish.transform.position).sqrMagnitude < radius * radius)
			{
				centerTooFar += fish.transform.position;
				count++;
			}
		}

		centerTooFar /= count;

		return centerTooFar;
	}

	private void FixedUpdate()
	{
		// Example: with FrameTickMax 4, the fish with ID 6 recomputes when FrameTick % 4 is 2.
		// Between those ticks it keeps turning toward the last stored target.
		if (Flock.FrameTick % Flock.FrameTickMax == FishID % Flock.FrameTickMax)
		{
			CalculateTargetForward();
		}

		// The fraction turnLerpRate * deltaTime turns a share of the remaining angle each step.
		// Velocity follows the body's current rotation, not the target.
		rb.rotation = Quaternion.Slerp(rb.rotation, targetForwardQuaternion, Flock.Parameters.turnLerpRate * Time.deltaTime);
		rb.velocity = rb.rotation * Vector3.forward * speed;

		// debug vectors (draw direction)
		Debug.DrawRay(transform.position, targetForwardQuaternion * Vector3.forward * 0.5f, Color.green);
		Debug.DrawRay(transform.position, rb.rotation * Vector3.forward * 0.5f, Color.red);

		// Blue when the forward ray hit an obstacle at the last recompute, white otherwise.
		Debug.DrawRay(transform.position, transform.forward * Flock.Parameters.sightRange, avoidDirection != Vector3.zero ? Color.blue : Color.white);
		Debug.DrawRay(transform.position, avoidDirection, new Color(0.5f, 0.5f, 1));
	}
}
