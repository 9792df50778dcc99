/*
 * Drives a whale's rig from movement commands and from the physics inflation value. RunAnimation
 * turns each command into DOTween tweens on raw position fields, and it records old and new tail
 * and body positions. Update reads those raw fields each frame and classifies the tail stroke from
 * the old and new tail positions. It mixes everything through curves and SmoothDamp into the
 * "Final" values, then writes blend-shape weights and, in play mode only, animator floats and the
 * model rotation. RegisterStillness runs when a tween completes; it makes the old positions equal
 * the new ones, so the stroke falls back to Still.
 */
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class WhaleAnimatorController : MonoBehaviour
{
  /// <summary>
  /// Receives every SetFloat call in play mode; SetAnimatorAndModel sets it together with
  /// whaleModel.
  /// </summary>
  [SerializeField]
  private Animator animator;
  /// <summary>
  /// Its localEulerAngles are overwritten on each play-mode frame from the final body values.
  /// </summary>
  [SerializeField]
  private Transform whaleModel;
  /// <summary>
  /// When unassigned, Update skips the whole inflation and blend-shape block, including the read of
  /// whalePhysics.
  /// </summary>
  [SerializeField]
  private SkinnedMeshRenderer skinnedMeshrenderer;
  [SerializeField]
  WhaleBody whaleBody;
  [SerializeField]
  WhalePhysics whalePhysics;

  [Header("Body")]
  [SerializeField][Range(-1, 1)]
  private float bodyLeftRightPosition;
  [SerializeField]
  PositionTransformCurves bodyLeftRightTransforms;
  [SerializeField]
  [Range(-1, 1)][ReadOnly]
  private float bodyLeftRightPositionFinal;
  [SerializeField][Range(-1, 1)]
  private float bodyUpDownPosition;
  [SerializeField]
  PositionTransformCurves bodyUpDownOffsetForTailUpDownTransforms;
  [SerializeField][ReadOnly]
  private float bodyUpDownOffset = 0;
  /// <summary>
  /// The offset from the previous frame, used to measure how fast the offset moves.
  /// </summary>
  private float oldBodyPositionOffset;
  [SerializeField][ReadOnly]
  private float bodyPositionOffsetVelocity = 0;
  [SerializeField]
  PositionTransformCurves bodyUpDownTransform;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float bodyUpDownPositionFinal;

  [Header("Tail")]
  [SerializeField][Range(-1, 1)]
  private float tailUpDownPosition;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float tailUpDownPositionFinal;
  [SerializeField][ReadOnly]
  private float tailUpDownSmoothDampVelocity;
  [SerializeField]
  private float bodyTailUpDownOffsetMultiplierSmoothDampVelocity;

  [Header("Fluke")]
  [SerializeField][Range(-1, 1)]
  private float flukeUpDownPosition;
  [SerializeField][ReadOnly]
  private float flukeUpDownPositionVelocity;

  [Header("Other Stroke Info")]
  [SerializeField][ReadOnly]
  private DirectionMagnitude bodyMovement;
  [SerializeField][ReadOnly]
  private Position oldBodyPosition;
  [SerializeField][ReadOnly]
  private Position bodyPosition;
  [SerializeField][ReadOnly]
  private DirectionMagnitude stroke;
  [SerializeField][ReadOnly]
  private Position oldTailPosition;
  [SerializeField][ReadOnly]
  private Position tailPosition;

  #region FLIPPERS
  [Header("Left Flipper")]
  [SerializeField][Range(-1, 1)]
  private float leftFlipperUpDownPosition;
  [SerializeField][Range(-1, 1)]
  private float leftFlipperForeBackPosition;
  [SerializeField][Range(-1, 1)]
  private float leftFlipperRollPosition;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float leftFlipperNeutralPosition;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float leftFlipperNeutralPositionFinal;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float leftFlipperRollPositionFinal;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float leftFlipperUpDownPositionFinal;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float leftFlipperForeBackPositionFinal;

  [Header("Right Flipper")]
  [SerializeField][Range(-1, 1)]
  private float rightFlipperUpDownPosition;
  [SerializeField][Range(-1, 1)]
  private float rightFlipperForeBackPosition;
  [SerializeField][Range(-1, 1)]
  private float rightFlipperRollPosition;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float rightFlipperNeutralPosition;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float rightFlipperNeutralPositionFinal;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float rightFlipperRollPositionFinal;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float rightFlipperUpDownPositionFinal;
  [SerializeField][Range(-1, 1)][ReadOnly]
  private float rightFlipperForeBackPositionFinal;

  [SerializeField]
  MultipliedAnimationCurve flipperTransferFromNeutralToBackAtNeutral;
  [SerializeField]
  MultipliedAnimationCurve flipperTransferFromRollToUpDownAtRoll;
  #endregion

  #region Jaw and Inflation
  [Header("Jaw and Inflation")]
  [SerializeField][Range(0, 1)]
  private float inflation1;
  [SerializeField][Range(0, 1)]
  private float inflation2;
  [SerializeField][Range(0, 1)]
  private float inflation3;
  /// <summary>
  /// The weights from the last frame; they show which weight changed when the total must be
  /// rebalanced.
  /// </summary>
  private float inflation1Old;
  private float inflation2Old;
  private float inflation3Old;
  [SerializeField][Range(0, 1)]
  private float jawOpenAmount = 0;
  [SerializeField]
  private AnimationCurve inflation1Amount;
  [SerializeField]
  private AnimationCurve inflation2Amount;
  [SerializeField]
  private AnimationCurve inflation3Amount;

  [ReadOnly]
  [SerializeField]
  private float inflate1OpenFinalAmount = 0;
  [SerializeField][ReadOnly]
  private float inflate2OpenFinalAmount = 0;
  [SerializeField][ReadOnly]
  private float inflate3OpenFinalAmount = 0;
  [SerializeField][ReadOnly]
  private float inflate1ClosedFinalAmount = 0;
  [SerializeField][ReadOnly]
  private float inflate2ClosedFinalAmount = 0;
  [SerializeField][ReadOnly]
  private float inflate3ClosedFinalAmount = 0;
  #endregion

  [SerializeField]
  private bool useBlendShapes = true;

  [SerializeField]
  private string bodyAnimationName = "Body Position";
  [SerializeField]
  private string tailAnimationName = "Tail Position";

  [SerializeField]
  private float animationStepTime = 2.5f;

  public string flipperBaseTriggerName = "Flipper";

  [SerializeField]
  private Vector2 modelRotationForBody = Vector2.one * 10;

  private Tweener jawTweener;
  private Tweener tailUpDownTweener;
  [SerializeField]
  private float tailUpDownSmoothDampTimeOnForcedStroke = 1;
  [SerializeField]
  private float tailUpDownSmoothDampTimeOnGentleStroke = 1;

  [Header("Body + Tail Compensation When Tail is Down")]
  [SerializeField]
  private float bodyTailUpDownOffsetMultiplierOnDownTarget = .8f;
  [SerializeField]
  private float bodyTailUpDownOffsetMultiplierSmoothDampTime = 1;
  [SerializeField][ReadOnly]
  private float bodyTailUpDownOffsetMultipler = 1;
  [SerializeField][ReadOnly]
  private Position jawPosition = Position.Closed;

  private Tweener bodyPositionUpDownTweener;
  private Tweener bodyPositionLeftRightTweener;

  private Tweener leftFlipperPositionUpDownTweener;
  private Tweener leftFlipperPositionForeBackTweener;
  private Tweener leftFlipperPositionRollTweener;

  private Tweener rightFlipperPositionUpDownTweener;
  private Tweener rightFlipperPositionForeBackTweener;
  private Tweener rightFlipperPositionRollTweener;

  /// <summary>
  /// The model transform is the animator's own transform, so Update's rotation lands on the
  /// animator's object.
  /// </summary>
  public void SetAnimatorAndModel(Animator a)
  {
    animator = a;
    whaleModel = a.transform;
  }

  /// <summary>
  /// Leaves changing as it is and subtracts the excess over 1 from the other two in equal halves. A
  /// negative result is then moved into the other weight. Example: 0.8, 0.4, 0 gives an overflow of
  /// 0.2, which yields 0.3 and -0.1; the -0.1 is taken from other1, ending at 0.2 and 0, for a sum
  /// of 1.
  /// </summary>
  private static void AdjustWeights(ref float changing, ref float other1, ref float other2)
  {
    var overFlow = changing + other1 + other2 - 1;

    Debug.Log("Overflow " + overFlow);

    other1 -= overFlow / 2;
    other2 -= overFlow / 2;

    Debug.Log("Other 1 " + other1);
    Debug.Log("Other 2 " + other2);

    // Subtracting other1 from itself sets it to zero after its deficit has been charged to other2.
    if (other1 < 0)
    {
      other2 += other1;
      other1 -= other1;
    }

    if (other2 < 0)
    {
      other1 += other2;
      other2 -= other2;
    }
  }

  /// <summary>
  /// Order matters: the stroke is computed before the offsets, and the offset rate is computed
  /// before oldBodyPositionOffset is stored.
  /// </summary>
  void Update()
  {
    float inflation, inflationSum, inflationTotal;

    if (skinnedMeshrenderer)
    {
      inflation = whalePhysics.Inflation;

      inflation1 = inflation1Amount.Evaluate(inflation);
      inflation2 = inflation2Amount.Evaluate(inflation);
      inflation3 = inflation3Amount.Evaluate(inflation);

      inflationSum = inflation1 + inflation2 + inflation3;

      // Rescales so that the weights sum to 1. Example: 0.8, 0.6, 0.2 (sum 1.6) become 0.5, 0.375,
      // 0.125.
      if (inflationSum > 1)
      {
        inflation1 /= inflationSum;
        inflation2 /= inflationSum;
        inflation3 /= inflationSum;
      }

      inflationTotal = inflation1 + inflation2 + inflation3;

      // Only a total still above 1 reaches this block. The first weight, checked in the order 1,
      // 2, 3, that differs from last frame keeps its value, and the other two absorb the excess.
      if (inflationTotal > 1)
      {
        if (inflation1 != inflation1Old)
        {
          Debug.Log("Inflation 1 changed");
          AdjustWeights(ref inflation1, ref inflation2, ref inflation3);
        }
        else if (inflation2 != inflation2Old)
        {
          Debug.Log("Inflation 2 changed");
          AdjustWeights(ref inflation2, ref inflation1, ref inflation3);
        }
        else if (inflation3 != inflation3Old)
        {
          Debug.Log("Inflation 3 changed");
          AdjustWeights(ref inflation3, ref inflation1, ref inflation2);
        }
      }

      // Stored after any rebalancing, so the next frame compares against the values actually used.
      inflation1Old = inflation1;
      inflation2Old = inflation2;
      inflation3Old = inflation3;

      // Lerp(0, w, t) is w times t, so the open and closed shares always add up to w. Example: w
      // 0.5 with jaw 0.25 gives 0.125 open and 0.375 closed.
      inflate1OpenFinalAmount = Mathf.Lerp(0, inflation1, jawOpenAmount);
      inflate1ClosedFinalAmount = Mathf.Lerp(0, inflation1, 1 - jawOpenAmount);

      inflate2OpenFinalAmount = Mathf.Lerp(0, inflation2, jawOpenAmount);
      inflate2ClosedFinalAmount = Mathf.Lerp(0, inflation2, 1 - jawOpenAmount);

      inflate3OpenFinalAmount = Mathf.Lerp(0, inflation3, jawOpenAmount);
      inflate3ClosedFinalAmount = Mathf.Lerp(0, inflation3, 1 - jawOpenAmount);

      if (useBlendShapes)
      {
        // Weights use the 0–100 scale. Open shapes 0–2 take inflation 1, 2, 3, and closed shapes
        // 3–5 take them in reverse order. This block sits outside the play-mode check, so it also
        // runs in the editor.
        skinnedMeshrenderer.SetBlendShapeWeight(0, inflate1OpenFinalAmount * 100);
        skinnedMeshrenderer.SetBlendShapeWeight(1, inflate2OpenFinalAmount * 100);
        skinnedMeshrenderer.SetBlendShapeWeight(2, inflate3OpenFinalAmount * 100);

        skinnedMeshrenderer.SetBlendShapeWeight(3, inflate3ClosedFinalAmount * 100);
        skinnedMeshrenderer.SetBlendShapeWeight(4, inflate2ClosedFinalAmount * 100);
        skinnedMeshrenderer.SetBlendShapeWeight(5, inflate1ClosedFinalAmount * 100);
      }
    }

    /// STROKE FOR TAIL

    stroke = DirectionMagnitude.Still;

    // A move from Down to Up, or from Up to Down, is a full stroke, and a single step through
    // Straight is a half stroke. Equal positions or any other pair stay Still, so once
    // RegisterStillness sets old to new, the stroke ends.
    if (oldTailPosition == Position.Down && tailPosition == Position.Up)
    {
      stroke = DirectionMagnitude.FullUp;
    }
    else if (oldTailPosition == Position.Up && tailPosition == Position.Down)
    {
      stroke = DirectionMagnitude.FullDown;
    }
    else if (oldTailPosition == Position.Down && tailPosition == Position.Straight || oldTailPosition == Position.Straight && tailPosition == Position.Up)
    {
      stroke = DirectionMagnitude.HalfUp;
    }
    else if (oldTailPosition == Position.Up && tailPosition == Position.Straight || oldTailPosition == Position.Straight && tailPosition == Position.Down)
    {
      stroke = DirectionMagnitude.HalfDown;
    }

    bodyMovement = DirectionMagnitude.Still;

    // The body's movement comes from its last two commands, as the tail stroke does.
    if (oldBodyPosition == Position.Down && bodyPosition == Position.Up)
    {
      bodyMovement = DirectionMagnitude.FullUp;
    }
    else if (oldBodyPosition == Position.Up && bodyPosition == Position.Down)
    {
      bodyMovement = DirectionMagnitude.FullDown;
    }
    else if (oldBodyPosition == Position.Down && bodyPosition == Position.Straight || oldBodyPosition == Position.Straight && bodyPosition == Position.Up)
    {
      bodyMovement = DirectionMagnitude.HalfUp;
    }
    else if (oldBodyPosition == Position.Up && bodyPosition == Position.Straight || oldBodyPosition == Position.Straight && bodyPosition == Position.Down)
    {
      bodyMovement = DirectionMagnitude.HalfDown;
    }

    // How much does Up Down go up or down because of Tail Up Down

    bodyUpDownOffset = bodyUpDownOffsetForTailUpDownTransforms.Evaluate(tailUpDownPosition, stroke);

    // ADJUSTMENT OF OFFSET FOLLOWING TAIL OFFSET MULTIPLIER (Down position of tail turns back the body down compensation)

    float offsetMultipliertarget = 1;
    // The multiplier target drops only when the tail is held Down and not stroking.
    if (stroke == DirectionMagnitude.Still && tailPosition == Position.Down)
    {
      offsetMultipliertarget = bodyTailUpDownOffsetMultiplierOnDownTarget;
    }

    // Moves the multiplier gradually toward its target over about the smooth time, keeping its
    // velocity between frames.
    bodyTailUpDownOffsetMultipler = Mathf.SmoothDamp(bodyTailUpDownOffsetMultipler, offsetMultipliertarget, ref bodyTailUpDownOffsetMultiplierSmoothDampVelocity, bodyTailUpDownOffsetMultiplierSmoothDampTime);

    // The scaled offset feeds both the body's final up/down value and the offset rate below.
    bodyUpDownOffset *= bodyTailUpDownOffsetMultipler;

    // FINAL - What is the pos of Y following changes of Up Down position along stroke type

    float smoothDampTime = tailUpDownSmoothDampTimeOnGentleStroke;

    // The choice depends only on the stroke, not on the tail's position.
    if (stroke == DirectionMagnitude.FullDown)
    {
      smoothDampTime = tailUpDownSmoothDampTimeOnForcedStroke;
    }

    // Per-second rate of the body offset, measured as the change since last frame divided by
    // Time.deltaTime; a paused frame (zero deltaTime) has no rate.
    bodyPositionOffsetVelocity = Time.deltaTime == 0 ? 0 : (bodyUpDownOffset - oldBodyPositionOffset) / Time.deltaTime;

    // Rate times deltaTime is the offset change since last frame, so this subtracts twice that
    // change from the tail's velocity. Example: an offset rising by 0.1 lowers the velocity by
    // 0.2, pushing the tail opposite to the body.
    tailUpDownSmoothDampVelocity -= bodyPositionOffsetVelocity * Time.deltaTime * 2;

    // The target is the raw tail value scaled by the multiplier, so a tail held Down settles near
    // -0.8 with the default multiplier target.
    tailUpDownPositionFinal = Mathf.SmoothDamp(tailUpDownPositionFinal, bodyTailUpDownOffsetMultipler * tailUpDownPosition, ref tailUpDownSmoothDampVelocity, smoothDampTime);
    // The offset was already multiplied by bodyTailUpDownOffsetMultipler above.
    bodyUpDownPositionFinal = bodyUpDownTransform.Evaluate(bodyUpDownPosition, stroke) + bodyUpDownOffset;

    bodyLeftRightPositionFinal = bodyLeftRightTransforms.Evaluate(bodyLeftRightPosition, DirectionMagnitude.Still);

    // The fluke aims at twice the negated offset rate and gets there over about 0.1 s; a rising
    // offset bends it down.
    flukeUpDownPosition = Mathf.SmoothDamp(flukeUpDownPosition, -bodyPositionOffsetVelocity * 2, ref flukeUpDownPositionVelocity, 0.1f);

    // Stored only after every use of the rate this frame; storing it earlier would make the rate
    // zero.
    oldBodyPositionOffset = bodyUpDownOffset;

    // Can drop below 0 mid-tween when two axes are both partly on, for example 0.5 up/down and 0.5
    // fore/back give 0.
    leftFlipperNeutralPosition = 1 - (Mathf.Abs(leftFlipperForeBackPosition) + Mathf.Abs(leftFlipperRollPosition) + Mathf.Abs(leftFlipperUpDownPosition));
    rightFlipperNeutralPosition = 1 - (Mathf.Abs(rightFlipperForeBackPosition) + Mathf.Abs(rightFlipperRollPosition) + Mathf.Abs(rightFlipperUpDownPosition));

    float leftTargetForeBack = 0, leftTargetBack = 0;

    // The curve value is added to fore/back and taken from neutral. Example: a curve value of 0.2
    // at neutral 1 gives fore/back 0.2 and neutral 0.8.
    float leftValueForeBack = flipperTransferFromNeutralToBackAtNeutral.Evaluate(leftFlipperNeutralPosition);

    leftTargetBack = -leftValueForeBack;
    leftTargetForeBack = leftValueForeBack;

    float rightTargetForeBack = 0, rightTargetBack = 0;

    float rightValueForeBack = flipperTransferFromNeutralToBackAtNeutral.Evaluate(rightFlipperNeutralPosition);

    rightTargetBack = -rightValueForeBack;
    rightTargetForeBack = rightValueForeBack;

    leftFlipperForeBackPositionFinal = leftFlipperForeBackPosition + leftTargetForeBack;
    rightFlipperForeBackPositionFinal = rightFlipperForeBackPosition + rightTargetForeBack;

    leftFlipperNeutralPositionFinal = leftFlipperNeutralPosition + leftTargetBack;
    rightFlipperNeutralPositionFinal = rightFlipperNeutralPosition + rightTargetBack;

    // BACK UNDER ROLL

    float leftTargetRollUp = 0, leftTargetRollDown = 0;

    // The curve value is taken from roll and added to up/down. Example: roll 1 with a curve value
    // of 0.3 gives roll 0.7 and up/down 0.3.
    float leftTargetRoll = flipperTransferFromRollToUpDownAtRoll.Evaluate(leftFlipperRollPosition);

    leftTargetRollDown = -leftTargetRoll;
    leftTargetRollUp = leftTargetRoll;


    float rightTargetRollUp = 0, rightTargetRollDown = 0;

    float rightTargetRoll = flipperTransferFromRollToUpDownAtRoll.Evaluate(rightFlipperRollPosition);

    rightTargetRollDown = -rightTargetRoll;
    rightTargetRollUp = rightTargetRoll;


    leftFlipperRollPositionFinal = leftFlipperRollPosition + leftTargetRollDown;
    leftFlipperUpDownPositionFinal = leftFlipperUpDownPosition + leftTargetRollUp;

    rightFlipperRollPositionFinal = rightFlipperRollPosition + rightTargetRollDown;
    rightFlipperUpDownPositionFinal = rightFlipperUpDownPosition + rightTargetRollUp;

    // The animator and model are written only in play mode; everything above also runs in edit
    // mode.
    if (Application.isPlaying)
    {
      animator.SetFloat("Tail Up Down", tailUpDownPositionFinal);

      animator.SetFloat("Fluke Up Down", flukeUpDownPosition);

      animator.SetFloat("Body Up Down", bodyUpDownPositionFinal);
      animator.SetFloat("Body Left Right", bodyLeftRightPositionFinal);

      // Each signed axis goes out as a pair, the value and its negation. Example: fore/back 0.4
      // sends Back 0.4 and Fore -0.4.
      animator.SetFloat("Left Flipper Back", leftFlipperForeBackPositionFinal);
      animator.SetFloat("Left Flipper Fore", -leftFlipperForeBackPositionFinal);

      animator.SetFloat("Left Flipper Up", leftFlipperUpDownPositionFinal);
      animator.SetFloat("Left Flipper Down", -leftFlipperUpDownPositionFinal);

      animator.SetFloat("Left Flipper Roll Up", leftFlipperRollPositionFinal);
      animator.SetFloat("Left Flipper Roll Down", -leftFlipperRollPositionFinal);

      animator.SetFloat("Left Flipper Neutral", leftFlipperNeutralPositionFinal);

      animator.SetFloat("Right Flipper Back", rightFlipperForeBackPositionFinal);
      animator.SetFloat("Right Flipper Fore", -rightFlipperForeBackPositionFinal);

      animator.SetFloat("Right Flipper Up", rightFlipperUpDownPositionFinal);
      animator.SetFloat("Right Flipper Down", -rightFlipperUpDownPositionFinal);

      animator.SetFloat("Right Flipper Roll Up", rightFlipperRollPositionFinal);
      animator.SetFloat("Right Flipper Roll Down", -rightFlipperRollPositionFinal);

      animator.SetFloat("Right Flipper Neutral", rightFlipperNeutralPositionFinal);

      animator.SetFloat("Jaw Open", jawOpenAmount);

      // Pitch and yaw come from the final body values and roll is always zero. Example: a body
      // up/down of 0.67 with x 10 gives 6.7 degrees.
      whaleModel.localEulerAngles = new Vector3(bodyUpDownPositionFinal * modelRotationForBody.x, bodyLeftRightPositionFinal * modelRotationForBody.y, 0);
    }
  }

  /// <summary>
  /// No ease is set here, unlike the other tweens; completion still calls RegisterStillness, so a
  /// finished jaw move also ends any tail or body stroke.
  /// </summary>
  private void TweenJawPosition(float value, float duration)
  {
    DOTween.Kill(jawTweener);

    jawTweener = DOTween.To(() => jawOpenAmount, t => jawOpenAmount = t, value, duration).OnComplete(RegisterStillness);
  }

  /// <summary>
  /// The linear ease makes the raw tail value change at a steady rate over stepTime.
  /// </summary>
  private void TweenTailUpDownPosition(float value, float duration)
  {
    DOTween.Kill(tailUpDownTweener);

    tailUpDownTweener = DOTween.To(() => tailUpDownPosition, t => tailUpDownPosition = t, value, duration).SetEase(Ease.Linear).OnComplete(RegisterStillness);
  }

  /// <summary>
  /// Both axes are tweened on every call with the same duration, and each calls RegisterStillness
  /// when it completes.
  /// </summary>
  private void TweenBodyPosition(Vector2 value, float duration)
  {
    DOTween.Kill(bodyPositionUpDownTweener);

    bodyPositionUpDownTweener = DOTween.To(() => bodyUpDownPosition, t => bodyUpDownPosition = t, value.y, duration).SetEase(Ease.Linear).OnComplete(RegisterStillness);

    DOTween.Kill(bodyPositionLeftRightTweener);

    bodyPositionLeftRightTweener = DOTween.To(() => bodyLeftRightPosition, t => bodyLeftRightPosition = t, value.x, duration).SetEase(Ease.Linear).OnComplete(RegisterStillness);
  }

  /// <summary>
  /// All three axes share one duration, but only the roll tween calls RegisterStillness when it
  /// completes.
  /// </summary>
  private void TweenLeftFlipperPosition(Vector3 value, float duration)
  {
    DOTween.Kill(leftFlipperPositionUpDownTweener);

    leftFlipperPositionUpDownTweener = DOTween.To(() => leftFlipperUpDownPosition, t => leftFlipperUpDownPosition = t, value.y, duration).SetEase(Ease.InOutSine);

    DOTween.Kill(leftFlipperPositionForeBackTweener);

    leftFlipperPositionForeBackTweener = DOTween.To(() => leftFlipperForeBackPosition, t => leftFlipperForeBackPosition = t, value.x, duration).SetEase(Ease.InOutSine);

    DOTween.Kill(leftFlipperPositionRollTweener);

    leftFlipperPositionRollTweener = DOTween.To(() => leftFlipperRollPosition, t => leftFlipperRollPosition = t, value.z, duration).SetEase(Ease.InOutSine).OnComplete(RegisterStillness);
  }

  private void TweenRightFlipperPosition(Vector3 value, float duration)
  {
    DOTween.Kill(rightFlipperPositionUpDownTweener);

    rightFlipperPositionUpDownTweener = DOTween.To(() => rightFlipperUpDownPosition, t => rightFlipperUpDownPosition = t, value.y, duration).SetEase(Ease.InOutSine);

    DOTween.Kill(rightFlipperPositionForeBackTweener);

    rightFlipperPositionForeBackTweener = DOTween.To(() => rightFlipperForeBackPosition, t => rightFlipperForeBackPosition = t, value.x, duration).SetEase(Ease.InOutSine);

    DOTween.Kill(rightFlipperPositionRollTweener);

    rightFlipperPositionRollTweener = DOTween.To(() => rightFlipperRollPosition, t => rightFlipperRollPosition = t, value.z, duration).SetEase(Ease.InOutSine).OnComplete(RegisterStillness);
  }

  /// <summary>
  /// Called when any tween completes; it makes old equal new for both tail and body, so the next
  /// Update classifies both as Still.
  /// </summary>
  private void RegisterStillness()
  {
    oldTailPosition = tailPosition;
    oldBodyPosition = bodyPosition;
  }

  /// <summary>
  /// IsExtremePosition also replaces position through its out parameter. An extreme command scales
  /// body targets by 0.67, otherwise by 0.33, and the other parts ignore this. stepTime becomes
  /// each tween's duration.
  /// </summary>
  public void RunAnimation(WhaleCommand cmd, float stepTime)
  {
    BodyPart bodyPart = cmd.bodyPart;
    Position position = cmd.position;

    bool extremeStroke = KeywordExtensions.IsExtremePosition(position, out position);

    float amplitudeMultiplierForBody = (!extremeStroke ? 0.33f : 0.67f);

    switch (bodyPart)
    {
      case BodyPart.Jaw:

        // Recorded even for positions other than Open and Closed, which start no tween.
        jawPosition = position;

        switch (position)
        {
          case Position.Open:
            TweenJawPosition(1, stepTime);
            break;
          case Position.Closed:
            TweenJawPosition(0, stepTime);
            break;
        }
        break;
      case BodyPart.Tail:

        // Shifting before assigning gives Update the old/new pair it needs for the stroke; a
        // position with no case below still updates the pair.
        oldTailPosition = tailPosition;
        tailPosition = position;

        switch (position)
        {
          case Position.Up:
            TweenTailUpDownPosition(1, stepTime);
            break;
          case Position.Down:
            TweenTailUpDownPosition(-1, stepTime);
            break;
          case Position.Straight:
            TweenTailUpDownPosition(0, stepTime);
            break;
        }
        break;
      case BodyPart.Body:

        oldBodyPosition = bodyPosition;
        bodyPosition = position;

        // Both axes are retweened on every call, so a Left command also brings up/down back to 0.
        switch (position)
        {
          case Position.Up:
            TweenBodyPosition(Vector2.up * amplitudeMultiplierForBody, stepTime);
            break;
          case Position.Down:
            TweenBodyPosition(Vector2.down * amplitudeMultiplierForBody, stepTime);
            break;
          case Position.Left:
            TweenBodyPosition(Vector2.left * amplitudeMultiplierForBody, stepTime);
            break;
          case Position.Right:
            TweenBodyPosition(Vector2.right * amplitudeMultiplierForBody, stepTime);
            break;
          case Position.Straight:
            TweenBodyPosition(Vector2.zero * amplitudeMultiplierForBody, stepTime);
            break;
        }
        break;
      case BodyPart.LeftFlipper:

        // Up and Down set roll (z) to ±1, Raised and Lowered set up/down (y), Forward sets x to -1
        // and Back sets x to +1. Each command returns the other two axes to 0.
        switch (position)
        {
          case Position.Up:
            TweenLeftFlipperPosition(Vector3.forward, stepTime);
            break;
          case Position.Down:
            TweenLeftFlipperPosition(Vector3.back, stepTime);
            break;
          case Position.Raised:
            TweenLeftFlipperPosition(Vector3.up, stepTime);
            break;
          case Position.Lowered:
            TweenLeftFlipperPosition(Vector3.down, stepTime);
            break;
          case Position.Forward:
            TweenLeftFlipperPosition(Vector3.left, stepTime);
            break;
          case Position.Back:
            TweenLeftFlipperPosition(Vector3.right, stepTime);
            break;
          case Position.Straight:
            TweenLeftFlipperPosition(Vector3.zero, stepTime);
            break;
        }
        break;
      case BodyPart.RightFlipper:

        switch (position)
        {
          case Position.Up:
            TweenRightFlipperPosition(Vector3.forward, stepTime);
            break;
          case Position.Down:
            TweenRightFlipperPosition(Vector3.back, stepTime);
            break;
          case Position.Raised:
            TweenRightFlipperPosition(Vector3.up, stepTime);
            break;
          case Position.Lowered:
            TweenRightFlipperPosition(Vector3.down, stepTime);
            break;
          case Position.Forward:
            TweenRightFlipperPosition(Vector3.left, stepTime);
            break;
          case Position.Back:
            TweenRightFlipperPosition(Vector3.right, stepTime);
            break;
          case Position.Straight:
            TweenRightFlipperPosition(Vector3.zero, stepTime);
            break;
        }
        break;
      case BodyPart.BothFlippers:

        // Each position starts the same tween on both flippers with the same duration.
        switch (position)
        {
          case Position.Up:
            TweenLeftFlipperPosition(Vector3.forward, stepTime);
            TweenRightFlipperPosition(Vector3.forward, stepTime);
            break;
          case Position.Down:
            TweenLeftFlipperPosition(Vector3.back, stepTime);
            TweenRightFlipperPosition(Vector3.back, stepTime);
            break;
          case Position.Raised:
            TweenLeftFlipperPosition(Vector3.up, stepTime);
            TweenRightFlipperPosition(Vector3.up, stepTime);
            break;
          case Position.Lowered:
            TweenLeftFlipperPosition(Vector3.down, stepTime);
            TweenRightFlipperPosition(Vector3.down, stepTime);
            break;
          case Position.Forward:
            TweenLeftFlipperPosition(Vector3.left, stepTime);
            TweenRightFlipperPosition(Vector3.left, stepTime);
            break;
          case Position.Back:
            TweenLeftFlipperPosition(Vector3.right, stepTime);
            TweenRightFlipperPosition(Vector3.right, stepTime);
            break;
          case Position.Straight:
            TweenLeftFlipperPosition(Vector3.zero, stepTime);
            TweenRightFlipperPosition(Vector3.zero, stepTime);
            break;
        }
        break;
    }
  }
}
