/*
 * Tunes a whale's physics and picks its model from the scale it starts with. Awake reads that
 * scale, taken from an IWhaleScaleOverride on a parent when one exists, derives three factors,
 * multiplies them into WhalePhysics, activates the baby or adult model and hands it to the
 * animator controller. It also drops the transform to unit scale for the first frame, and the
 * Start coroutine restores the original scale one frame later.
 */
using UnityEngine;

public class WhaleScaleController : MonoBehaviour
{
    public WhalePlayer whalePlayer;
    public WhalePhysics whalePhysics;
    Vector3 originalScale;

    public WhaleAnimatorController animatorController;
    public bool useBabyWhaleModel;
    public bool useBabyValueHackModifiers;
    public Animator adultWhaleAnimatorAndModel;
    public Animator babyWhaleAnimatorAndModel;

    /// <summary>
    /// Product of the three axis scales, a volume-like factor: 8 for scale (2,2,2).
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly] public float scaleFactor;
    /// <summary>
    /// Square of linearFactor, an area-like factor: 4 for scale (2,2,2).
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly] public float halfAndHalfFactor;
    /// <summary>
    /// Mean of the three axis scales: 2 for scale (2,2,2).
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly] public float linearFactor;

    void Awake()
    {
        IWhaleScaleOverride whaleScaleOverride = GetComponentInParent<IWhaleScaleOverride>();
        if (whaleScaleOverride != null)
        {
            transform.localScale = Vector3.one * whaleScaleOverride.OverrideWhaleScale;
            useBabyWhaleModel = whaleScaleOverride.UseBabyWhaleModel;
        }

        originalScale = transform.localScale;
        // set it back to normal temporarily because all Awake and Start functions are called before the updated lobby scale happen and will mess up the gravity calculations.
        transform.localScale = Vector3.one;

        // keep in mind i'm storing this (scaleFactor, halfAndHalfFactor) for other modifications at play time
        scaleFactor = originalScale.x * originalScale.y * originalScale.z;
        linearFactor = (originalScale.x + originalScale.y + originalScale.z) / 3.0f;
        halfAndHalfFactor = linearFactor * linearFactor;

        // this is a physic model control that keeps my sanity, so I can apply it everywhere it needs to (should be the only place it's changed).
        whalePhysics.MassMultiplier = scaleFactor;

        // Movement forces grow with volume times mean scale, so at scale (2,2,2) they are
        // multiplied by 8 × 2 = 16.
        whalePhysics.TailMovementForceMultiplier *= scaleFactor * linearFactor;
        whalePhysics.TailVeryMovementForceMultiplier *= scaleFactor * linearFactor;

        whalePhysics.FlippersMovementForceMultiplier *= scaleFactor * linearFactor;
        whalePhysics.FlippersVeryMovementForceMultiplier *= scaleFactor * linearFactor;

        // With the baby modifiers on, orientation torque is cut a further 20%.
        whalePhysics.FlipperOrientationForceTorque *= scaleFactor * linearFactor * (!useBabyValueHackModifiers ? 1 : 0.8f);
        whalePhysics.FlipperVeryOrientationForceTorque *= scaleFactor * linearFactor * (!useBabyValueHackModifiers ? 1 : 0.8f);

        whalePhysics.FlipperTiltForceTorque *= scaleFactor * linearFactor * (!useBabyValueHackModifiers ? 1 : 1);
        whalePhysics.FlipperVeryTiltForceTorque *= scaleFactor * linearFactor * (!useBabyValueHackModifiers ? 1 : 1);

        // Roll torque grows only with the area-like factor, and the baby modifiers cut it to
        // 57.5%.
        whalePhysics.FlipperRollForceTorque *= halfAndHalfFactor * (!useBabyValueHackModifiers ? 1 : 0.575f);
        whalePhysics.FlipperVeryRollForceTorque *= halfAndHalfFactor * (!useBabyValueHackModifiers ? 1 : 0.575f);

        whalePhysics.SetBendAffectorInfoMultipliers(halfAndHalfFactor * (!useBabyValueHackModifiers ? 1 : 0.9f));

        whalePhysics.SetFlipperAffectorInfoMultipliers(linearFactor);

        // Buoyancy is divided by the mean scale, so a whale at scale 2 gets half the multiplier.
        whalePhysics.BuoyancyMultiplier = 1.0f / linearFactor;
        whalePhysics.LinearDragMultiplier = halfAndHalfFactor;
        whalePhysics.AngularDragMultiplier = halfAndHalfFactor;

        // Exactly one of the two models ends up active, and the animator controller is pointed at
        // that one.
        if (useBabyWhaleModel)
        {
            adultWhaleAnimatorAndModel.gameObject.SetActive(false);
            babyWhaleAnimatorAndModel.gameObject.SetActive(true);

            animatorController.SetAnimatorAndModel(babyWhaleAnimatorAndModel);
        }
        else
        {
            babyWhaleAnimatorAndModel.gameObject.SetActive(false);
            adultWhaleAnimatorAndModel.gameObject.SetActive(true);

            animatorController.SetAnimatorAndModel(adultWhaleAnimatorAndModel);
        }

        // Only an enabled player whale sets the camera dolly multiplier, so other whales leave the
        // camera alone.
        if (whalePlayer != null && whalePlayer.enabled)
        {
            WhaleCameraController.Instance.CameraDollyMultiplier = linearFactor;
        }
    }

    System.Collections.IEnumerator Start()
    {
        // Waits one frame so other objects' Awake and Start calls see unit scale before the
        // original scale returns.
        yield return null;
        transform.localScale = originalScale;
    }
}
