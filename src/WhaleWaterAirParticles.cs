/*
 * Drives water splash, droplet and bubble particles, and splash sounds, from the whale's mass
 * points crossing the water surface. For each mass point, dictionaries keyed by its transform hold
 * its time above water, its time below water, two emission accumulators and its last position. A
 * timer value of -1 marks a timer that is not running. Entering the water emits a splash scaled by
 * the point's speed; recent exits trail droplets and recent entries trail bubbles. Speeds at
 * crossings also feed two decaying totals that play one-shot sounds once they pass a threshold.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class WhaleWaterAirParticles : MonoBehaviour
{
    //defined in inspector
    [SerializeField]
    WhalePhysics whalePhysics;

    [Header("Splash Effects")]
    [SerializeField]
    ParticleSystem waterSplashEffect;
    [SerializeField]
    AnimationCurve particelsPerSplashPointPerVelocity;
    [SerializeField]
    ParticleSystem bubbleSplashEffect;

    [Header("Sound FX (to refactor)")]    
    [SerializeField]
    AudioClip[] splashDownClips;
    [SerializeField]
    AudioClip[] splashUpClips;
    [SerializeField]
    AudioSource splashAudioSource;
    [SerializeField][ReadOnly]
    float splashDowns;
    [SerializeField][ReadOnly]
    float splashUps;

    [SerializeField]
    float velocityMultiplierForSplashMin = 0.5f;

    [SerializeField]
    float velocityMultiplierForSplashMax = 1f;

    [SerializeField]
    float particelsPerSecondWhenOutOfWater = 3;
    [SerializeField]
    float particelsOutOfWaterTime = 1;

    [SerializeField]
    float particelsPerSecondWhenInOfWater = 50;
    [SerializeField]
    float particelsInOfWaterTime = 1;

    /// <summary>
    /// Each point's position from the previous frame, used to estimate its speed at crossings.
    /// </summary>
    System.Collections.Generic.Dictionary<Transform, Vector3> massPointPosition = new System.Collections.Generic.Dictionary<Transform, Vector3>();
    System.Collections.Generic.Dictionary<Transform, float> massPointAboveWaterTime 
        = new System.Collections.Generic.Dictionary<Transform, float>();
    System.Collections.Generic.Dictionary<Transform, float> massPointBelowWaterTime 
        = new System.Collections.Generic.Dictionary<Transform, float>();
    System.Collections.Generic.Dictionary<Transform, float> massPointWaterEmission
        = new System.Collections.Generic.Dictionary<Transform, float>();
    System.Collections.Generic.Dictionary<Transform, float> massPointBubbleEmission 
        = new System.Collections.Generic.Dictionary<Transform, float>();

    void Start()
    {
        waterSplashEffect.emission.SetBursts(new ParticleSystem.Burst[] { });
        foreach (var massPointInfo in whalePhysics.MassPoints)
        {
            // 1000 starts both timers far past the droplet and bubble windows, so no trailing
            // particles are emitted on the first frames.
            massPointAboveWaterTime[massPointInfo.transform] = 1000;
            massPointBelowWaterTime[massPointInfo.transform] = 1000;
            massPointWaterEmission[massPointInfo.transform] = -1;
            massPointBubbleEmission[massPointInfo.transform] = -1;
        }
    }

    void Update()
    {
        var MassPoints = whalePhysics.MassPoints;
        foreach(var massPointInfo in MassPoints)
        {
            var _transform = massPointInfo.transform;
            bool IsAboveWater = massPointInfo.isAboveWater;

            // Points not set up in Start get -1 timers, meaning neither state has been timed yet.
            if (!massPointAboveWaterTime.ContainsKey(_transform)) {
                massPointAboveWaterTime[_transform] = -1;
                massPointWaterEmission[_transform] = massPointBubbleEmission[_transform] = -1;
            }
            if (!massPointBelowWaterTime.ContainsKey(_transform)) {
                massPointBelowWaterTime[_transform] = -1;
            }


            // A point counts as having been above water only when its timer is positive; the -1
            // sentinel reads as below.
            bool wasAboveWater = massPointAboveWaterTime[_transform] > 0;
            // Each timer counts up only while its state holds and is set to -1 otherwise, so after
            // these two lines exactly one timer is running.
            massPointAboveWaterTime[_transform] = IsAboveWater 
                ? (massPointAboveWaterTime[_transform] != -1 ? massPointAboveWaterTime[_transform] : 0) + Time.deltaTime
                : -1;
            massPointBelowWaterTime[_transform] = IsAboveWater 
                ? -1
                : (massPointBelowWaterTime[_transform] != -1 ? massPointBelowWaterTime[_transform] : 0) + Time.deltaTime;

            if (IsAboveWater==false && wasAboveWater)
            {//reentring water

                Vector3 velocity;
                // Without a stored position the distance is 0, which gives zero speed.
                if (!massPointPosition.ContainsKey(_transform))  velocity = _transform.position;
                else velocity = massPointPosition[_transform];

                float distance = Vector3.Distance(velocity, _transform.position);
                // Moving 0.1 units in a 0.02 s frame gives 5 units/s. With the default multipliers
                // the start speed is 2.5 to 5, and the lifetime is min(1, 0.625) to min(1, 1.25),
                // that is 0.625 to 1 s.
                float vel = distance / Time.deltaTime;

                waterSplashEffect.transform.position = _transform.position;
                waterSplashEffect.transform.eulerAngles = new Vector3(-90, 0, 0);

                var main = waterSplashEffect.main;
                main.startSize = new ParticleSystem.MinMaxCurve(0.1f, 0.2f);
                main.startSpeed = new ParticleSystem.MinMaxCurve(
                    velocityMultiplierForSplashMin * vel, 
                    velocityMultiplierForSplashMax * vel);

                main.startLifetime = new ParticleSystem.MinMaxCurve(Mathf.Min(1, main.startSpeed.constantMin*0.25f), Mathf.Min(1, main.startSpeed.constantMax * 0.25f));
                waterSplashEffect.Emit((int)particelsPerSplashPointPerVelocity.Evaluate(vel));

                // Each point adds its speed divided by the point count, so the total behaves like
                // an average over the body. One point of ten entering at 5 units/s adds 0.5,
                // enough to pass the 0.4 sound threshold.
                splashDowns += (1/(float)whalePhysics.MassPointsCount) * vel;
            }

            if (IsAboveWater && !wasAboveWater)
            {//leaving water

                Vector3 velocity;
                if (!massPointPosition.ContainsKey(_transform)) velocity = _transform.position;
                else velocity = massPointPosition[_transform];

                float distance = Vector3.Distance(velocity, _transform.position);
                // Uses smoothDeltaTime, unlike the entry branch, which uses deltaTime.
                float vel = distance / Time.smoothDeltaTime;

                splashUps += (1 / (float)whalePhysics.MassPointsCount) * vel;
            }
            
            if (massPointAboveWaterTime[_transform] >= 0 && massPointAboveWaterTime[_transform] < particelsOutOfWaterTime)
            {
                // Fractional accumulator: at 3 per second and 60 fps it gains 0.05 a frame, and
                // once above 1 the whole part is emitted and the remainder kept. Starting from -1,
                // the first emission needs one extra particle's worth of time.
                massPointWaterEmission[_transform] += Time.deltaTime * particelsPerSecondWhenOutOfWater;
                if (massPointWaterEmission[_transform] > 1)
                {
                    waterSplashEffect.transform.position = _transform.position;
                    waterSplashEffect.transform.eulerAngles = new Vector3(-90, 0, 0);

                    var main = waterSplashEffect.main;
                    main.startSize = 0.033f;
                    main.startSpeed = 0;

                    // Droplets emitted later in the window live longer, up to half of
                    // particelsOutOfWaterTime.
                    main.startLifetime = massPointAboveWaterTime[_transform] / 2;

                    int particles = Mathf.FloorToInt(massPointWaterEmission[_transform]);
                    waterSplashEffect.Emit(particles);
                    massPointWaterEmission[_transform] -= particles;
                }
            }
            else
            {
                // Reset outside the window so the next exit counts up from 0.
                massPointWaterEmission[_transform] = 0;
            }

            if (massPointBelowWaterTime[_transform] >= 0 && massPointBelowWaterTime[_transform] < particelsInOfWaterTime)
            {
                massPointBubbleEmission[_transform] += Time.deltaTime * particelsPerSecondWhenInOfWater;
                if (massPointBubbleEmission[_transform] > 1)
                {
                    bubbleSplashEffect.transform.position = _transform.position;
                    bubbleSplashEffect.transform.eulerAngles = new Vector3(-90, 0, 0);

                    int particles = Mathf.FloorToInt(massPointBubbleEmission[_transform]);
                    bubbleSplashEffect.Emit(particles);
                    massPointBubbleEmission[_transform] -= particles;
                }
            }
            else
            {
                massPointBubbleEmission[_transform] = 0;
            }

            massPointPosition[_transform] = _transform.position;
        }
        // During the first five frames, no sound plays and both totals are cleared.
        if (Time.frameCount > 5)
        {
            if (splashUps > 0.2f)
            {
                splashAudioSource.PlayOneShot(
                    splashUpClips[Random.Range(0, splashUpClips.Length)]);
                splashUps = 0;
            }
            if (splashDowns > 0.4f)
            {
                splashAudioSource.PlayOneShot(
                    splashDownClips[UnityEngine.Random.Range(0,splashDownClips.Length)]);
                splashDowns = 0;
            }
        }
        else
        {
            splashUps = 0;
            splashDowns = 0;
        }
        {
            float decayTimeSeconds = 12;
            // Each total loses 1 per 12 seconds and is floored at 0, so 0.3 fades in 3.6 s if no
            // crossing adds to it.
            splashUps -= Time.deltaTime / decayTimeSeconds;
            splashUps = Mathf.Max(0, splashUps);

            splashDowns -= Time.deltaTime / decayTimeSeconds;
            splashDowns = Mathf.Max(0, splashDowns);
        }
    }
}
