/*
 * Runs a non-player whale from an idle whale-code script that the Update loop recompiles and
 * queues whenever the interpreter has been idle for idleWaitTime. It also listens to every emitted
 * sound wave, and when one addressed to this whale (or to "ALL") comes from another source, a
 * coroutine tracks the expanding wave and makes the whale sing back once the wave reaches it.
 * InitFromPlayerWhale turns a player whale into an automated one by removing the player-only parts
 * and rewiring references to components on the same object. MoveToTarget queues an APPROACH script
 * toward a view target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class WhaleAutomated : MonoBehaviour, IViewTargetMoverToTarget
{
    [SerializeField] private WhaleCodeInterpreter whaleMind = default;
    [SerializeField] private WhaleSongController songController = default;
    [SerializeField] private WhaleBody whaleBody = default;

    [SerializeField, Multiline(6)] private string behaviour = default;
    [SerializeField] private bool runBehaviour = true;
    public bool SupressIdle { get; set; }
    [SerializeField] private float idleWaitTime = 2f;
    /// <summary>
    /// Counts down to the next idle run; reset to the full wait whenever the whale is busy.
    /// </summary>
    private float idleWaitTimeRemaining = 0f;

    /// <summary>
    /// Raised each time the idle script is due, with its source text, whether or not it compiled.
    /// </summary>
    public event Action<string> OnFunctionRepeat;

    void Start()
    {
        // Subscribes to a static event, so OnDestroy must remove this handler or the emitter keeps
        // calling a destroyed whale.
        SoundWaveSource.OnSoundEmit += SoundWaveSource_OnSoundEmit;
        whaleMind.OnWhaleCodeExecutionException += WhaleMind_OnWhaleCodeExecutionException;
        whaleMind.CanSeeInvisibleTargets = true;

        AudioSource[] children = GetComponentsInChildren<AudioSource>();
        foreach (AudioSource child in children)
        {
            // A spatial blend of 1 makes every child audio source fully 3D, so the whale is heard
            // by position.
            child.spatialBlend = 1f;
        }
    }

    void OnDestroy()
    {
        SoundWaveSource.OnSoundEmit -= SoundWaveSource_OnSoundEmit;
    }

    private void WhaleMind_OnWhaleCodeExecutionException(WhaleCodeExecutionException e)
    {
        Debug.LogException(e);
    }

    /// <summary>
    /// The idle timer starts full, so the first idle run comes only after one whole wait.
    /// </summary>
    public void InitFromPlayerWhale(float scale, string idleFunction = "")
    {
        // Destroy is deferred to the end of the frame, so the player component is still present
        // while the references below are taken.
        Destroy(GetComponent<WhalePlayer>());

        this.whaleMind = GetComponent<WhaleCodeInterpreter>();
        this.songController = GetComponent<WhaleSongController>();
        this.whaleBody = GetComponent<WhaleBody>();

        whaleBody.SetScale(scale);

        Destroy(GetComponentInChildren<GyroController>().gameObject);

        behaviour = idleFunction;
        idleWaitTimeRemaining = idleWaitTime;
    }

    // Update is called once per frame
    void Update()
    {
        // The idle script runs only when idling is not suppressed, it is enabled and non-empty,
        // and the interpreter has nothing queued and no frame running; any other state falls to
        // the else branch and resets the wait.
        if (!SupressIdle && runBehaviour && this.behaviour != string.Empty && whaleMind.nextCommandsQueue.Count == 0 && whaleMind.currentFrameStack.Count == 0)
        {
            idleWaitTimeRemaining -= Time.deltaTime;
            if (idleWaitTimeRemaining < 0f)
            {
                // Adding the wait back keeps the overshoot: with idleWaitTime 2 and a remaining of
                // -0.03, the next run is due in 1.97 seconds.
                idleWaitTimeRemaining += idleWaitTime;
                FunctionData data = new FunctionData();
                data.Name = "Automated Whale Function (" + this.name + ")";
                data.BracedFunctionCode = behaviour;
                // The script is recompiled from source on every idle run, so edits to behaviour
                // take effect at the next run.
                CompiledFunction autoFunction = new CompiledFunction(data, string.Empty);
                if (!CompiledFunction.IsNullOrEmpty(autoFunction))
                {
                    whaleMind.QueueFunction(autoFunction);
                }
                else
                {
                    Debug.LogError("Automated whale behaviour did not compile!\n" + behaviour);
                }

                if (OnFunctionRepeat != null)
                {
                    OnFunctionRepeat(behaviour);
                }
            }
        }
        else
        {
            this.idleWaitTimeRemaining = this.idleWaitTime;
        }
    }

    private void SoundWaveSource_OnSoundEmit(SoundWaveSource source, WhaleSoundInfo from)
    {
        string thisTargetName = GetComponentInChildren<ViewTarget>().TargetName.ToUpper().Trim();
        string soundTargetName = from.TargetObject != null ? from.TargetObject.ToUpper().Trim() : string.Empty;

        // "ALL" addresses every whale; names are compared upper-cased and trimmed on both sides.
        if (soundTargetName == thisTargetName || soundTargetName == "ALL")
        {
            Debug.Log("Sang at!");
            // Sounds from any automated whale, this one included, and from this whale's own song
            // controller are ignored, so automated whales do not answer one another or themselves.
            if (source.GetComponentInParent<WhaleAutomated>() == null
                && !songController.IsSameSource(source))
            {
                StartCoroutine(CheckForHit(source, from));
            }
        }
    }

    /// <summary>
    /// Models the wave as a sphere growing from from.Origin at half the source speed, rechecking
    /// the whale's current position each frame. With source speed 10 the front moves 5 units a
    /// second, so a whale 12 units away is hit after about 2.4 seconds; if duration runs out first
    /// the whale never answers.
    /// </summary>
    private IEnumerator CheckForHit(SoundWaveSource source, WhaleSoundInfo from, bool doDebug = false)
    {
        float speed = source.speed / 2f;
        float duration = source.duration;

        float distanceWaveHasTraveled = 0;

        float time = 0f;

        while (time < duration)
        {
            float distanceToSource = Vector3.Distance(from.Origin, transform.position);

            // time is advanced only after this, so the first frame measures the wave at radius
            // zero.
            distanceWaveHasTraveled = time * speed;

            float distanceToGo = distanceToSource - distanceWaveHasTraveled;

            time += Time.deltaTime;

            if (doDebug)
            {
                Debug.Log("from " + from);
                Debug.Log("transform.position " + transform.position);
                Debug.Log("distanceToSource " + distanceToSource);
                Debug.Log("distanceWaveHasTraveled " + distanceWaveHasTraveled);
                Debug.Log("distanceToGo" + distanceToGo);
            }

            if (distanceToGo < 0)
            {
                Debug.Log("A sound wave hit auto whale!");
                songController.Sing(null);

                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The target name is pasted into the script unchanged; if the result does not compile, nothing
    /// is queued and no error is logged.
    /// </summary>
    public void MoveToTarget(ViewTarget viewTarget)
    {
        string approachCode = "APPROACH " +  viewTarget.TargetName;

        FunctionData data = new FunctionData();
        data.Name = "Automated Whale Function (" + this.name + ")";
        data.BracedFunctionCode = approachCode;
        CompiledFunction autoFunction = new CompiledFunction(data, string.Empty);
        if (!CompiledFunction.IsNullOrEmpty(autoFunction))
        {
            whaleMind.QueueFunction(autoFunction);
        }
    }

    public void RemoveTarget()
    {
    }
}
