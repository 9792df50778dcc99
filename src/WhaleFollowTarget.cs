using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Raises the follow target when the whale is predicted to be shallower than minDepth, and lowers
/// it again when it is deeper.
/// </summary>
public class WhaleFollowTarget : MonoBehaviour
{

    [SerializeField] WhalePhysics whalePhysics;
    [SerializeField] Transform followTarget;
    [SerializeField] float highPositionOffset = 1.87f;
    [SerializeField] float minDepth = 1f;
    [SerializeField] float countPerSecondPerDepthDifference = 1f;
    [SerializeField] float lookForwardTime = 3;

    [SerializeField, ReadOnly]
    float predictDepth;
    [SerializeField, ReadOnly]
    float goToHighCount;

	void Update ()
    {
        Vector3 predictedPosition = whalePhysics.PredictedPosition(lookForwardTime);

        predictDepth = -predictedPosition.y;

        float diff = minDepth - predictDepth;

        // Accumulates the depth gap per second: with minDepth 1 and predicted depth 0.5, the count
        // grows 0.5 times countPerSecondPerDepthDifference each second.
        goToHighCount += diff * countPerSecondPerDepthDifference * Time.deltaTime;
        goToHighCount = Mathf.Clamp01(goToHighCount);

        var pos = Mathf.Lerp(0, highPositionOffset, goToHighCount);

        // The unscaled time keeps the easing speed in real time when game time is slowed, sped up
        // or paused.
        this.followTarget.localPosition = Vector3.Lerp(this.followTarget.localPosition, Vector3.up * pos, Time.unscaledDeltaTime * 1);
    }
}
