/*
 * Runs a script written in the inspector against the player whale in play mode and checks the
 * whale's behaviour against an ordered list of conditions. RunTest wraps the script text in a
 * FunctionData and compiles it. If compilation yields something, RunTest queues it on the player's
 * Mind; either way it then starts the Check coroutine. Check polls each condition every frame, in
 * order, until the condition passes within its time window or fails, and stops at the first
 * failure. Each TestCondition keeps its own status, which the inspector attributes show as a
 * coloured box while Testing is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Sirenix.OdinInspector;
public class WhaleCodeTester : MonoBehaviour {

    
    /// <summary>
    /// Source text compiled by RunTest; locked in play mode so it cannot change while a test is
    /// running.
    /// </summary>
    [Multiline(16)]
    [SerializeField]
    [DisableIf("ApplicationPlaying")]
    string testFunction;
    [DisableIf("ApplicationPlaying")]
    public List<TestCondition> testFunctionChecks;
    [ReadOnly]
    public string testingStatus;
    /// <summary>
    /// One step of a test; only the fields matching type are shown, and Label entries act as
    /// headings that Check skips and never counts.
    /// </summary>
    [System.Serializable]
    public class TestCondition
    {
        public enum CheckType
        {
            Label,
            BodyPartInPosition,
            DepthReached,
            TiltCheck,
            Wait,
            DistanceToTarget,
            DirectionCheck,
            RollCheck
        }
        public CheckType type;


        [ShowIf("type", CheckType.BodyPartInPosition)]
        [Indent]
        public BodyPart bodyPart;
        [ShowIf("type", CheckType.BodyPartInPosition)]
        [Indent]
        public Position bodyPosition;

        [ShowIf("type", CheckType.DepthReached)]
        [MinMaxSlider(-20, 200, false)]
        [Indent]
        public Vector2 depth;

        [VerticalGroup("Angles")]
        [ShowIf("type", CheckType.TiltCheck)]
        [Indent]
        [MinMaxSlider(-185, 185, false)]
        public Vector2 tiltRange;

        [VerticalGroup("Angles")]
        [ShowIf("type", CheckType.RollCheck)]
        [Indent]
        [MinMaxSlider(-185, 185, false)]
        public Vector2 rollRange;

        [VerticalGroup("Angles")]
        [ShowIf("type", CheckType.DirectionCheck)]
        [Indent]
        [MinMaxSlider(-5, 365, false)]
        public Vector2 directionRange;

        [VerticalGroup("Angles")]
        [Indent]
        [ShowIf("TypeIsAngleSnapType")]
        [Button("Snap")]
        void SnapTilt()
        {
            for (int i = 0; i < 2; i++)
            {
                // i*2-1 is -1 for the minimum and +1 for the maximum, pushing each end outward.
                tiltRange[i] = Mathf.Round(tiltRange[i] / WhalePlayer.EditorSafeInstance.Physics.SnapToNearestDegree.x)
                    * WhalePlayer.EditorSafeInstance.Physics.SnapToNearestDegree.x + 0.1f * (i*2-1);
                rollRange[i] = Mathf.Round(rollRange[i] / WhalePlayer.EditorSafeInstance.Physics.SnapToNearestDegree.x)
                    * WhalePlayer.EditorSafeInstance.Physics.SnapToNearestDegree.x + 0.1f * (i * 2 - 1);
                directionRange[i] = Mathf.Round(directionRange[i] / WhalePlayer.EditorSafeInstance.Physics.SnapToNearestDegree.x)
                    * WhalePlayer.EditorSafeInstance.Physics.SnapToNearestDegree.x + 0.1f * (i * 2 - 1);
            }


        }

        bool TypeIsAngleSnapType()
        {
            return type == CheckType.TiltCheck || type == CheckType.DirectionCheck || type == CheckType.RollCheck;
        }


        [VerticalGroup("Distance")]
        [Indent]
        [ShowIf("type", CheckType.DistanceToTarget)]
        public string targetName;
        [VerticalGroup("Distance")]
        [Indent]
        [ShowIf("type", CheckType.DistanceToTarget)]
        public Vector2 distance;


        [VerticalGroup("Time")]
        [Indent]
        [HideIf("type", CheckType.Label)]
        [HideIf("type", CheckType.Wait)]
        [OnValueChanged("ValidateTimeRange")]
        public Vector2 timeRange = new Vector2(0,15);
        [VerticalGroup("Time")]
        [Indent]
        [ShowIf("type", CheckType.Wait)]
        public float waitTime = 5;
        /// <summary>
        /// Keeps 0 &lt;= x &lt;= y; for example (-2, -5) becomes (0, 0).
        /// </summary>
        public void ValidateTimeRange()
        {
            timeRange.x = Mathf.Max(0, timeRange.x);
            timeRange.y = Mathf.Max(timeRange.x, timeRange.y);
        }

        public enum TestStatus
        {
            Waiting,
            Running,
            Failed,
            Passed
        }
        [ShowInInspector]
        public TestStatus TestState { get; set; }
        /// <summary>
        /// Set by Check for every non-label condition; the status boxes below only show while it is
        /// true.
        /// </summary>
        public bool Testing { get; set; }
        [ShowInInspector]
        [ReadOnly]
        [MultiLineProperty(4)]
        [BoxGroup("Info")]
        [ShowIf("TestState", TestStatus.Running)]
        [ShowIf("Testing", true)]
        [GUIColor(0.75f,0.75f,0,1f)]
        public string RunningStatus { get; set; }

        [ShowInInspector]
        [ReadOnly]
        [BoxGroup("Info")]
        [ShowIf("TestState", TestStatus.Waiting)]
        [ShowIf("Testing", true)]
        [GUIColor(0.25f, 0.25f, 0, 1f)]
        public string WaitingStatus = "Waiting to run";

        [ShowInInspector]
        [BoxGroup("Info")]
        [ReadOnly]
        [ShowIf("TestState", TestStatus.Failed)]
        [ShowIf("Testing", true)]
        [GUIColor(1f, 0, 0, 1f)]
        string FailStatus = "Failed";


        [ShowInInspector]
        [BoxGroup("Info")]
        [ReadOnly]
        [ShowIf("TestState", TestStatus.Passed)]
        [ShowIf("Testing", true)]
        [GUIColor(0f, 1f, 0, 1f)]
        string PassedStatus = "Passed";

        [ShowIf("type", CheckType.Label)]
        [GUIColor(0.35f,0.85f,1f,1)]
        public string label = "No Label";

    }

    void Update()
    {
    }

    bool ApplicationPlaying { get { return Application.isPlaying; } }

    [EnableIf("ApplicationPlaying")]
    [Button("Run Test")]
    public void RunTest()
    {
        var f = new FunctionData();
        f.Name = "Automated Whale Function (" + name + ")";
        f.BracedFunctionCode = testFunction;
        CompiledFunction compiledFunction = new CompiledFunction(f, "", false);
        // The checks start whether or not anything was queued.
        if (!CompiledFunction.IsNullOrEmpty(compiledFunction))
        {
            WhalePlayer.PlayerInstance.Mind.QueueFunction(compiledFunction);
        }
        StartCoroutine(Check());
    }
    [EnableIf("ApplicationPlaying")]
    [Button("Stop Test")]
    public void StopTest()
    {
        // Clears the whale's queued commands as well; each condition keeps the status it had when
        // stopped.
        StopAllCoroutines();
        WhalePlayer.PlayerInstance.Mind.ClearAllCommands();
    }
    IEnumerator Check()
    {
        // The first pass marks each non-label condition as Waiting and counts them, so count is
        // the number of checks that must pass for the final message.
        int count = 0;
        foreach (var check in testFunctionChecks)
        {
            if(check.type== TestCondition.CheckType.Label)
            {
                check.Testing = false;
                continue;
            }
            count++;
            check.Testing = true;
            check.TestState = TestCondition.TestStatus.Waiting;
        }
        int passed = 0;
        for (int i = 0; i < testFunctionChecks.Count; i++)
        {
            var check = testFunctionChecks[i];
            if (check.type == TestCondition.CheckType.Label) continue; 
            check.TestState = TestCondition.TestStatus.Running;
            check.RunningStatus = "Running";
            float timePassed = 0;
            float successTimePassed = 0;
            bool success = false; 
            bool failed = false;
            do
            {
                string condText = string.Empty;
                bool checkPassing = false;
                switch (check.type)
                {
                    case TestCondition.CheckType.BodyPartInPosition:
                        checkPassing = WhalePlayer.PlayerInstance.Body.GetBodyPartPosition(check.bodyPart) == check.bodyPosition;
                        break;
                    case TestCondition.CheckType.DepthReached:
                        // Depth is the negated world Y, so positive depths lie below zero height.
                        checkPassing = check.depth.x <= -WhalePlayer.Position.y && -WhalePlayer.Position.y<=check.depth.y;
                        condText = (check.depth.x).ToString("0.0") + " <= " + (-WhalePlayer.Position.y).ToString("0.0") + " <= " + (check.depth.y).ToString("0.0");
                        break;
                    case TestCondition.CheckType.TiltCheck:
                        checkPassing = check.tiltRange.x <= WhalePlayer.PlayerInstance.Body.Tilt && WhalePlayer.PlayerInstance.Body.Tilt <= check.tiltRange.y;
                        condText = (check.tiltRange.x).ToString("0.0") + " <= " + (WhalePlayer.PlayerInstance.Body.Tilt).ToString("0.0") + " <= " + (check.tiltRange.y).ToString("0.0");
                        break;
                    case TestCondition.CheckType.RollCheck:
                        checkPassing = check.rollRange.x <= WhalePlayer.PlayerInstance.Body.Roll && WhalePlayer.PlayerInstance.Body.Roll <= check.rollRange.y;
                        condText = (check.rollRange.x).ToString("0.0") + " <= " + (WhalePlayer.PlayerInstance.Body.Roll).ToString("0.0") + " <= " + (check.rollRange.y).ToString("0.0");
                        break;
                    case TestCondition.CheckType.DirectionCheck:
                        float localMin = check.directionRange.x;
                        float res = WhalePlayer.PlayerInstance.Body.Direction;
                        float localMax = check.directionRange.y;
                        // Shifts the range by whole turns until it brackets the heading where
                        // possible. For example, range (-5, 5) with heading 358 becomes (355, 365)
                        // and passes; range (355, 365) with heading 2 becomes (-5, 5) and passes.
                        while (localMax < res) { localMin += 360; localMax += 360; }
                        while (localMin > res) { localMin -= 360; localMax -= 360; }
                        checkPassing = localMin<=res && res<=localMax;
                        condText = (localMin).ToString("0.0") + " <= " + (res).ToString("0.0") + " <= " + (localMax).ToString("0.0");
                        break;
                    case TestCondition.CheckType.DistanceToTarget:
                        var tgt = ViewTarget.Find(check.targetName, false);
                        if (tgt != null)
                        {
                            float distance = Vector3.Distance(WhalePlayer.Position, tgt.FocusPosition);
                            checkPassing = check.distance.x <= distance && distance <= check.distance.y;
                            condText = (check.distance.x).ToString("0.0") + " <= " + (distance).ToString("0.0") + " <= " + (check.distance.y).ToString("0.0");
                        }
                        else { failed = true; }
                        break;
                    default:
                        break;
                }
                timePassed += Time.deltaTime;
                if (check.type == TestCondition.CheckType.Wait)
                {
                    check.RunningStatus = "Waiting: " + timePassed.ToString( "0.0" ) + "/" + check.waitTime.ToString("0.0");
                    // Wait steps never fail; they pass on the first frame the elapsed time exceeds
                    // waitTime, without yielding that frame.
                    if (timePassed > check.waitTime)
                    {
                        success = true;
                        break;
                    }
                    else
                        yield return null;
                }
                else
                {
                    // Passing time is cumulative and never reset when the condition drops, so the
                    // required hold need not be continuous. With timeRange (0, 15), the first
                    // passing frame succeeds, and 15 s without one fails.
                    if (checkPassing) successTimePassed += Time.deltaTime;
                    if (successTimePassed > check.timeRange.x) success = true;
                    if (timePassed > check.timeRange.y) failed = true;
                    if (checkPassing) check.RunningStatus = "Condition reached";
                    else check.RunningStatus = "Waiting for condition";
                    check.RunningStatus += "\n" + condText + "\nCheck: " + successTimePassed.ToString("0.0") + "/" + check.timeRange.x.ToString("0.0") + "\nTimeout: " +
                         timePassed.ToString("0.0") + "/" + check.timeRange.y.ToString("0.0");
                    this.testingStatus = "Waiting for testing condition " + passed + "/" + count;
                    yield return null;
                    // Checked only after the yield, so a frame that sets both success and failed
                    // ends as Failed.
                    if (failed) break;
                }
            }
            while (!success);
            if (failed) {
                check.TestState = TestCondition.TestStatus.Failed;
                // A failure ends the whole run; later checks stay Waiting and the all-passed
                // message is not written.
                break; } else {
                check.TestState = TestCondition.TestStatus.Passed;
                passed++;
            }
        }
        // Also true when the list has no non-label checks, since both counts are then zero.
        if (passed == count) this.testingStatus = "All checks passed";
    }
}
