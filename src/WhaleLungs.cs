/*
 * Tracks the whale's air supply each frame, based on whether the blowhole sits above the wave
 * surface, and drives the lung shader and the spout fountain from it. Update reads the air level
 * on WhalePhysics. At the surface it refills the air toward a resting level; underwater it drains
 * it at a rate set by whether the body is active or bubbling. It then eases the lung colours
 * toward their targets. InHaleIfAboveWater starts a coroutine that fills the lungs completely and
 * marks the breath as held, and Update later times that hold out. The fountain starts on surfacing
 * after more than three seconds under, or on request, and stops on diving.
 */
using UnityEngine;

public class WhaleLungs : MonoBehaviour {

    [SerializeField]
    private WhalePhysics whalePhysics;

    [SerializeField]
    private WhaleBody whaleBody;

    [SerializeField]
    private WhaleSounds whaleSounds;

    [SerializeField]
    private WhaleBlowhole whaleBlowhole;

    [SerializeField]
    private Transform blowholeLocation;

    [SerializeField]
    private ParticleSystem fountainEffect;

    [SerializeField]
    [Sirenix.OdinInspector.ReadOnly()]
    private float lungDistance;

    [SerializeField]
    [Sirenix.OdinInspector.ReadOnly()]
    private float lungDistanceAffectorTall;

    [SerializeField]
    [Sirenix.OdinInspector.ReadOnly()]
    private float lungDistanceAffectorSide;

    [SerializeField]
    private MeshRenderer lungRenderer;

    [SerializeField]
    private Color emptyColor;

    [SerializeField]
    private Color inhaleColour;

    [SerializeField]
    private Gradient activeColourGradient;

    [SerializeField]
    private Gradient inactiveColourGradient;

    [SerializeField]
    private float activeInhaleTime = 0.2f;

    [SerializeField]
    private float passiveInhaleTime = 1;

    [SerializeField]
    private float passiveInhaleAmount = 0.66f;

    [SerializeField]
    private float oxygenUseWhileActive = 3f*60f;

    [SerializeField]
    private float oxygenUseWhileInActive = 3f*60f * 10f;

    [SerializeField]
    private float maxFountainTime = 1;

    [SerializeField]
    private float lungSizeWhenFlat = 0.4f;

    [SerializeField]
    private float lungSizeWhenSide = 0.8f;

    [SerializeField]
    private float lungSizeWhenTall = 1.2f;

    public float OxygenUseWhileActive { get { return oxygenUseWhileActive; } }
    public float OxygenUseWhileInActive { get { return oxygenUseWhileInActive; } }

    private Color currentLungColor;
    private Color currentLungEmptyColor;

    private float timeUnderwater;

    private float breathHeldAboveWaterTime;
    /// <summary>
    /// Seconds a full breath may be kept at the surface before Update clears the hold and lets the
    /// air drift back to the passive level.
    /// </summary>
    private float breathHeldAboveWaterTimeOut = 10;

    private bool breathHeldAboveWater;

    private void Start ()
    {
        fountainEffect.Stop();

        // Seeds the smoothed fill colour from the current air, so the first frames do not fade in
        // from the default clear colour.
        currentLungColor = inactiveColourGradient.Evaluate(whalePhysics.AirInLungs);
    }

    public Material LungMaterial
    {
        get
        {
            // In play mode, renderer.material gives this renderer its own material instance, so
            // shader changes leave the shared asset alone; in edit mode the shared material is
            // used instead.
            if (Application.isPlaying)
                return lungRenderer.material;
            else
                return lungRenderer.sharedMaterial;
        }
    }

    void Update ()
    {
        // Tall is 0 when the nose is level and 1 when it points straight up or down. Side is 0
        // when the whale is upright or upside down and 1 when it lies rolled 90 degrees.
        lungDistanceAffectorTall = Mathf.Abs(Vector3.Angle(Vector3.up, transform.forward) - 90) / 90;
        lungDistanceAffectorSide = 1 - Mathf.Abs(Vector3.Angle(Vector3.up, transform.up) - 90) / 90;


        // Blends flat toward side, then that result toward tall. Upright and level gives 0.4,
        // rolled on its side gives 0.8, and nose straight up gives 1.2 whatever the roll.
        lungDistance = Mathf.Lerp(lungSizeWhenFlat, lungSizeWhenSide, lungDistanceAffectorSide);
        lungDistance = Mathf.Lerp(lungDistance, lungSizeWhenTall, lungDistanceAffectorTall);

        LungMaterial.SetFloat("_Distance", lungDistance);

        Color toColour = inactiveColourGradient.Evaluate(whalePhysics.AirInLungs);
        // No branch below reassigns this, so the empty colour always eases toward emptyColor.
        Color targetColour = emptyColor;

        BlowholeAboveWater = blowholeLocation.position.y > WaterSurfaceController.GetWaveHeightAt(blowholeLocation.position);


        if (BlowholeAboveWater)
        {
            var oldAir = whalePhysics.AirInLungs;

            // timeUnderwater is zeroed in this same frame, so a surfacing after more than 3 s
            // under starts one fountain.
            if (timeUnderwater > 3)
                StartCoroutine(DoFountainRoutine());

            if (breathHeldAboveWaterTime >= breathHeldAboveWaterTimeOut) //Keep the whale from breathing forever above water
                breathHeldAboveWater = false;

            // MoveTowards also pulls air down, so a full breath that is not held drops back to
            // 0.66. At the default rate it moves by at most 1 per second.
            if (breathHeldAboveWater)
                breathHeldAboveWaterTime += Time.deltaTime;
            else//If you just came above the water, you breath fast (but needs to get the breath from the blowhore to get room in teh lungs)
                whalePhysics.AirInLungs = Mathf.MoveTowards(whalePhysics.AirInLungs, passiveInhaleAmount, Time.deltaTime / passiveInhaleTime);

            

            timeUnderwater = 0;

            toColour = inhaleColour;
        }
        else
        {
            // Diving ends any held breath, so the next surfacing starts with the passive inhale.
            breathHeldAboveWater = false;

            //Drain air
            if (whaleBody.IsBodyActive || whaleBlowhole.IsBubbleing )
            {
                // The step of deltaTime divided by the use value empties full lungs in that many
                // seconds, e.g. 180 s when active and 1800 s when inactive. A use value of zero
                // stops the drain instead of dividing by zero.
                whalePhysics.AirInLungs = Mathf.MoveTowards(whalePhysics.AirInLungs, 0, oxygenUseWhileActive == 0 ? 0 : Time.deltaTime / oxygenUseWhileActive);

                toColour = activeColourGradient.Evaluate(whalePhysics.AirInLungs);
            }
            else
            {
                whalePhysics.AirInLungs = Mathf.MoveTowards(whalePhysics.AirInLungs, 0, oxygenUseWhileInActive == 0 ? 0 : Time.deltaTime / oxygenUseWhileInActive);

                toColour = inactiveColourGradient.Evaluate(whalePhysics.AirInLungs);
            }

            if(fountainEffect.isPlaying || fountainSoundPlaying)
            {
                fountainEffect.Stop();
                whaleSounds.StopFountainSound();
                fountainSoundPlaying = false;
            }

            timeUnderwater += Time.deltaTime;
        }

        // Moves 3 × deltaTime of the remaining gap each frame, about 5% at 60 fps, so colour
        // changes fade in over roughly a second.
        currentLungColor = Color.Lerp(currentLungColor, toColour, 3f * Time.deltaTime);
        currentLungEmptyColor = Color.Lerp(currentLungEmptyColor, targetColour, 3f * Time.deltaTime);

        LungMaterial.SetColor("_FillColor", currentLungColor);
        LungMaterial.SetColor("_EmptyColor", currentLungEmptyColor);
    }

    public void InHaleIfAboveWater()
    {
        if(BlowholeAboveWater)
            StartCoroutine(BreathIn());
    }

    /// <summary>
    /// Raises air to 1 at 1 / activeInhaleTime per second, so 0.2 s from empty. It stops early if
    /// the blowhole goes under. The hold timer is reset every step, so the 10 s hold counts from
    /// when filling ends.
    /// </summary>
    private System.Collections.IEnumerator BreathIn()
    {
        breathHeldAboveWater = true;

        while (BlowholeAboveWater && whalePhysics.AirInLungs < 1)
        {
            whalePhysics.AirInLungs = Mathf.MoveTowards(whalePhysics.AirInLungs, 1, Time.deltaTime / activeInhaleTime);
            breathHeldAboveWaterTime = 0;
            yield return null;
        }
    }

    public void DoFountainIfAboveWater()
    {
        if (BlowholeAboveWater)
            StartCoroutine(DoFountainRoutine());
    }

    private System.Collections.IEnumerator DoFountainRoutine()
    {
        // A fountain already playing is left to finish its own timer.
        if (fountainEffect.isPlaying) yield break;

        fountainEffect.Play();
        whaleSounds.PlayFountainSound();
        fountainSoundPlaying = true;

        yield return new WaitForSeconds(maxFountainTime);

        fountainEffect.Stop();
    }

    private bool BlowholeAboveWater { get; set; }

    // The sound outlasts the effect, which the routine stops after maxFountainTime.
    private bool fountainSoundPlaying;
}
