/*
 * Places five joint labels around a model on a canvas. Each frame, Update projects the model root
 * and each joint into canvas space, converts each joint's direction from a point just below the
 * root into a signed angle, and clamps that angle. SortAndSpreadJointInfoAngles then pushes
 * neighbouring angles apart to keep a minimum gap. Each label is set on an arc around the root,
 * with a radius that depends on its angle, and its pointer line is aimed at its joint. In play
 * mode Start caches the joint transforms, while in edit mode joints are looked up by name and the
 * list is rebuilt every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

[ExecuteInEditMode]
public class WhalePartsOverlay : MonoBehaviour
{
    /// <summary>
    /// Per-joint state: the serialized name and label, plus a transform and angles held in
    /// properties that Unity does not serialize.
    /// </summary>
    [System.Serializable]
    public class JointInfo
    {
        public string jointName;
        public BodyPartOverlayUI uiObject;


        public Transform JointTransform { get; set; }
        /// <summary>
        /// Degrees from canvas up, negative to the right; the adjusted value is this clamped, then
        /// spread.
        /// </summary>
        public float UIAngleUnadjusted { get; set; }
        public float UIAngleAdjusted { get; set; }
        public Vector3 ObjectUIPosition { get; set; }
    }

    [SerializeField] JointInfo tail;
    [SerializeField] JointInfo leftFlipper;
    [SerializeField] JointInfo rightFlipper;
    [SerializeField] JointInfo body;
    [SerializeField] JointInfo jaw;

    /// <summary>
    /// Fixed visiting order; Start and the edit-mode rebuild fill jointInfos from it.
    /// </summary>
    IEnumerable<JointInfo> AllInfos
    {
        get
        {
            yield return tail;
            yield return leftFlipper;
            yield return rightFlipper;
            yield return body;
            yield return jaw;
        }
    }

    [SerializeField] bool executeInEditMode;

    [SerializeField] Image debugImage;
    [SerializeField] Image debugImage2;

    /// <summary>
    /// Label distance in canvas units, keyed by adjusted angle in degrees.
    /// </summary>
    [SerializeField] AnimationCurve uiRadius = AnimationCurve.Linear(-180.0f, 450.0f, 180.0f, 450.0f);
    [SerializeField] float minAngle = 75.0f;
    /// <summary>
    /// Keyed by the absolute angle, so both sides share one curve.
    /// </summary>
    [SerializeField] AnimationCurve minAngleSeparation = AnimationCurve.Linear(0.0f, 15.0f, 180.0f, 15.0f);
    [SerializeField] float centerOffset = 20.0f;

    ModelUtility _modelUtility;
    List<JointInfo> jointInfos = new List<JointInfo>();

    void Start()
    {
        // In edit mode nothing runs unless executeInEditMode is set.
        if (!Application.isPlaying && !executeInEditMode)
            return;

        foreach (var partInfo in AllInfos)
        {
            partInfo.JointTransform = ModelUtil.GetJoint(partInfo.jointName);
            jointInfos.Add(partInfo);
        }
    }

    /// <summary>
    /// Found on first use and cached, which requires WhalePlayer.PlayerInstance to exist by then.
    /// </summary>
    ModelUtility ModelUtil
    {
        get
        {
            if (_modelUtility == null)
                _modelUtility = WhalePlayer.PlayerInstance.GetComponentInChildren<ModelUtility>();

            return _modelUtility;
        }
    }

    void Update()
    {        
        if (!Application.isPlaying && !executeInEditMode)
            return;

        Vector3 centerPosition = MathTools.GetCanvasPosition(transform, ModelUtil.GetRoot());
        // Angles are measured from this lowered point, while labels are placed around
        // centerPosition.
        Vector3 offsetPosition = centerPosition + Vector3.down * centerOffset;

        debugImage.transform.localPosition = centerPosition;
        debugImage2.transform.localPosition = offsetPosition;

        foreach (var partInfo in AllInfos)
        {
            Transform joint;

            if (Application.isPlaying)
                joint = partInfo.JointTransform;
            else
                joint = ModelUtil.GetJoint(partInfo.jointName);

            // A missing joint keeps its previous position and angles.
            if (joint != null)
            {
                partInfo.ObjectUIPosition = MathTools.GetCanvasPosition(transform, joint);
                float angle = Vector2.Angle(Vector2.up, partInfo.ObjectUIPosition - offsetPosition);
                // Vector2.Angle is unsigned, so a point to the right (under 90° from right)
                // becomes negative, which matches Quaternion.AngleAxis about +z turning up towards
                // the right.
                angle *= (Vector2.Angle(Vector2.right, (partInfo.ObjectUIPosition - offsetPosition)) < 90.0f) ? (-1) : (1);
                partInfo.UIAngleUnadjusted = angle;

                angle = Mathf.Clamp(angle, -minAngle, minAngle);
                partInfo.UIAngleAdjusted = angle;

                Debug.DrawLine(centerPosition, partInfo.ObjectUIPosition);
                Debug.DrawLine(offsetPosition, partInfo.ObjectUIPosition);
            }
        }

        // Edit mode refills the list each frame so it matches the serialized fields.
        if (!Application.isPlaying)
        {
            jointInfos.Clear();
            jointInfos.AddRange(AllInfos);
        }

        SortAndSpreadJointInfoAngles();

        foreach (var partInfo in jointInfos)
        {
            Vector3 uiPosition = centerPosition + Quaternion.AngleAxis(partInfo.UIAngleAdjusted, new Vector3(0.0f, 0.0f, 1.0f)) * Vector3.up * uiRadius.Evaluate(partInfo.UIAngleAdjusted);

            // Play mode eases towards the target, and edit mode snaps to it.
            if (Application.isPlaying)
                partInfo.uiObject.transform.localPosition = Vector3.Lerp(partInfo.uiObject.transform.localPosition, uiPosition, 3.0f * Time.smoothDeltaTime);
            else
                partInfo.uiObject.transform.localPosition = uiPosition;

            partInfo.uiObject.SetPointerLineTarget(partInfo.ObjectUIPosition);
        }
    }

    float MinAngleSeparation(float angle)
    {
        return minAngleSeparation.Evaluate(Mathf.Abs(angle));
    }

    /// <summary>
    /// The pair's separation is read at the mean of the two angles.
    /// </summary>
    float MinAngleSeparation(float angle1, float angle2)
    {
        return MinAngleSeparation((angle1 + angle2) / 2.0f);
    }

    void SortAndSpreadJointInfoAngles()
    {
        // Sorting by the unclamped angle keeps the real side-to-side order even when clamping
        // gives several joints the same ±minAngle.
        jointInfos.Sort((x, y) => { return x.UIAngleUnadjusted.CompareTo(y.UIAngleUnadjusted); });

        float averageAngle = 0.0f;

        foreach (var info in jointInfos)
        {
            averageAngle += info.UIAngleAdjusted;
        }

        averageAngle /= jointInfos.Count;

        float midPoint = (jointInfos.Count) / 2.0f;

        int abovePoint;
        int belowPoint;

        // With five entries both indices are 2, so the middle label is the fixed anchor; with
        // four, abovePoint is 2 and belowPoint becomes 1.
        abovePoint = belowPoint = Mathf.FloorToInt(midPoint);

        if (jointInfos.Count % 2 == 0)
        {
            belowPoint--;

            // This local minAngle is the required gap, not the clamp field.
            float minAngle = MinAngleSeparation(jointInfos[abovePoint].UIAngleAdjusted, jointInfos[belowPoint].UIAngleAdjusted);

            // Example with a gap of 15: angles 10 and 12 have mean 11 and become 18.5 and 3.5.
            if (jointInfos[abovePoint].UIAngleAdjusted - jointInfos[belowPoint].UIAngleAdjusted < minAngle)
            {
                float midAngle = (jointInfos[abovePoint].UIAngleAdjusted + jointInfos[belowPoint].UIAngleAdjusted) / 2.0f;
                jointInfos[abovePoint].UIAngleAdjusted = midAngle + minAngle / 2.0f;
                jointInfos[belowPoint].UIAngleAdjusted = midAngle - minAngle / 2.0f;
            }
        }

        // Moving upward, each angle is pushed to at least the gap above its lower neighbour, so
        // the result can exceed the clamp.
        for (int i = abovePoint + 1; i < jointInfos.Count; i++)
        {
            float minAngle = MinAngleSeparation(jointInfos[i].UIAngleAdjusted, jointInfos[i - 1].UIAngleAdjusted);

            if (jointInfos[i].UIAngleAdjusted - jointInfos[i - 1].UIAngleAdjusted < minAngle)
            {
                jointInfos[i].UIAngleAdjusted = jointInfos[i - 1].UIAngleAdjusted + minAngle;
            }
        }

        // Moving downward, each angle is pushed to at least the gap below its upper neighbour.
        for (int i = belowPoint - 1; i >= 0; i--)
        {
            float minAngle = MinAngleSeparation(jointInfos[i].UIAngleAdjusted, jointInfos[i + 1].UIAngleAdjusted);

            if (jointInfos[i].UIAngleAdjusted - jointInfos[i + 1].UIAngleAdjusted > -minAngle)
            {
                jointInfos[i].UIAngleAdjusted = jointInfos[i + 1].UIAngleAdjusted - minAngle;
            }
        }
    }
}
