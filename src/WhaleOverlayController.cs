/*
 * Runs the on-screen gauges for the player whale: the oxygen and hunger overlays, the speed and
 * depth sliders and the body-part labels. Start hides every group and subscribes to console
 * commands, which can show or hide them. Each frame Update writes air and stomach fill into
 * overlay materials and text, and maps speed and depth onto sliders with a movable zero point.
 * LateUpdate then places the lung and stomach overlays over their models and pushes them apart
 * when they crowd. In edit mode nothing runs unless executeInEditMode is set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[ExecuteInEditMode]
public class WhaleOverlayController : MonoBehaviour
{

    [Header("Lung Overlay")]
    public Material lungOverlayMaterial;
    
    public CanvasGroup lungFadeGroup;
    public Text oxygenText;


    [Header("Stomach Overlay")]
    public Material stomachOverlayMaterial;
    
    public CanvasGroup stomachFadeGroup;
    public Text hungerText;


    [Header("Lung and Stomach Overlay")]
    public float overlayMinDistance;


    private bool internalsVisible;
    /// <summary>
    /// Inspector switch: Update clears it and flips the internals overlay. speedToggle and
    /// depthToggle work the same way.
    /// </summary>
    public bool internalsToggle;

    [Header("Speed UI")]
    //Speed related
    public float maxSpeed = 25;
    public float minSpeed = -5;
    public Slider speedSlider;
    public float speedZeroPosition = 0.2f;
    public Text speedDescriptionText;
    public Text speedText;
    public CanvasGroup speedFadeGroup;
    public bool speedToggle;
    private bool speedVisible;

    [Header("Depth UI")]
    public float maxDepth = 5;
    public float minDepth = -200;
    public Slider depthSlider;
    public float depthZeroPosition = 0.9f;
    public Text depthDescriptionText;
    public Text depthText;
    public CanvasGroup depthFadeGroup;
    public bool depthToggle;
    private bool depthVisible;

    [Header("Lables UI")]
    public CanvasGroup bodyPartsUICanavasGroup;
    [SerializeField]
    private bool executeInEditMode;

    private bool lablesVisible;


    void Start () {
        if (!Application.isPlaying && !executeInEditMode)
            return;

        FadeInternals(false);
        FadeSpeed(false);
        FadeDepth(false);
        FadeLabels(false);

        ConsoleController.OnFunctionCall += ConsoleController_OnFunctionCall;
        ConsoleController.OnFunctionCallFromFunction += ConsoleController_OnFunctionCall;
    }

    void OnDestroy() {
        ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
        ConsoleController.OnFunctionCallFromFunction -= ConsoleController_OnFunctionCall;
    }


    void OnApplicationQuit()
    {
        // Leaves both overlay fills full when play ends, whatever the last air and stomach values
        // were.
        lungOverlayMaterial.SetFloat("_Fill", 1);
        stomachOverlayMaterial.SetFloat("_Fill", 1);
    }

    private ConsoleCallbackResult ConsoleController_OnFunctionCall(string rawCommand, int timestamp)
    {
        // Commands match on a prefix and a suffix, e.g. "Show Depth " becomes "show depth" and
        // shows the depth gauge. Text not starting with display, show or hide is passed on
        // unhandled.
        rawCommand = rawCommand.ToLower().Trim();

        bool show = false;

        if (rawCommand.StartsWith("display") || rawCommand.StartsWith("show"))
            show = true;
        else if (rawCommand.StartsWith("hide"))
            show = false;
        else
            return new ConsoleCallbackResult()
            {
                consoleCallbackCommand = ConsoleCallbackCommand.NotHandled,
                handler = this
            };

        ConsoleCallbackCommand ccc = ConsoleCallbackCommand.NotHandled;

        if (rawCommand.EndsWith("depth"))
        {
            FadeDepth(show);
            ccc = ConsoleCallbackCommand.Handled;
        }
        else if (rawCommand.EndsWith("speed"))
        {
            FadeSpeed(show);
            ccc = ConsoleCallbackCommand.Handled;
        }
        else if (rawCommand.EndsWith("labels"))
        {
            FadeLabels(show);
            ccc = ConsoleCallbackCommand.Handled;
        }
        else if(rawCommand.EndsWith("lungs") || rawCommand.EndsWith("lung") || rawCommand.EndsWith("oxygen") || rawCommand.EndsWith("air") || rawCommand.EndsWith("hunger"))
        {
            FadeInternals(show);
            ccc = ConsoleCallbackCommand.Handled;
        }
        else if(rawCommand.EndsWith("all"))
        {
            FadeDepth(show);
            FadeSpeed(show);
            FadeInternals(show);
            FadeLabels(show);
            WhalePlayer.PlayerInstance.GetComponentInChildren<GyroController>().MakeVisible(show);

            ccc = ConsoleCallbackCommand.Handled;
        }

        // Reached for every show or hide command, including those whose suffix matched no group.
        TBAW_GA_Interface.FireConsoleEvent(rawCommand, TBAW_GA_Interface.ConsoleSubType.UICall);

        

        return new ConsoleCallbackResult()
        {
            consoleCallbackCommand = ccc,
            handler = this
        };  
    }

    private void FadeLabels(bool show)
    {
        lablesVisible = show;

        // In play mode the group fades over one second; in edit mode it switches at once.
        if (Application.isPlaying)
            bodyPartsUICanavasGroup.DOFade(show ? 1 : 0, 1);
        else
            bodyPartsUICanavasGroup.alpha = show ? 1 : 0;
    }

    private void FadeInternals(bool show)
    {
        internalsVisible = show;
        if (Application.isPlaying)
            lungFadeGroup.DOFade(show ? 1 : 0, 1);
        else
            lungFadeGroup.alpha = show ? 1 : 0;


        
    }
    
    private void FadeSpeed(bool show)
    {
        speedVisible = show;
        if (Application.isPlaying)
            speedFadeGroup.DOFade(show ? 1 : 0, 1);
        else
            speedFadeGroup.alpha = show ? 1 : 0;
    }

    private void FadeDepth(bool show)
    {
        depthVisible = show;
        if (Application.isPlaying)
            depthFadeGroup.DOFade(show ? 1 : 0, 1);
        else
            depthFadeGroup.alpha = show ? 1 : 0;
    }

    void Update () {
        if (!Application.isPlaying && !executeInEditMode)
            return;

        if (internalsToggle)
        {
            internalsToggle = false;

            FadeInternals(!internalsVisible);
        }

        // Calm time from the fast active rate, e.g. 0.5 × 180 s = 90 s shows as 1:30. It appears
        // after the slash, next to the slow-rate time. The percentage rounds up, so any air left
        // shows at least 1%.
        lungOverlayMaterial.SetFloat("_Fill", WhalePlayer.PlayerInstance.Physics.AirInLungs);

        // Seconds of air left at the slow, inactive rate; e.g. 0.5 × 1800 s = 900 s shows as
        // 15:00, with whole seconds padded to two digits.
        var r = WhalePlayer.PlayerInstance.Physics.AirInLungs * WhalePlayer.PlayerInstance.Lung.OxygenUseWhileInActive;
        var minutesR = Mathf.Floor(r / 60);
        r %= 60;

        var calmR = WhalePlayer.PlayerInstance.Physics.AirInLungs * WhalePlayer.PlayerInstance.Lung.OxygenUseWhileActive;
        var minutesCalmR = Mathf.Floor(calmR / 60);
        calmR %= 60;

        oxygenText.text = "<size=34>OXYGEN</size>\n" +
                                        minutesR.ToString("0")+":"+Mathf.Floor(r).ToString("00")+" / "+ minutesCalmR.ToString("0") +":"+ Mathf.Floor(calmR).ToString("00")+"\n"+
                                        Mathf.CeilToInt(WhalePlayer.PlayerInstance.Physics.AirInLungs * 100) + "%";

        // The camera overlay fades out as the internals overlay fades in.
        WhaleCameraController.Instance.WhaleInternalsOverlayFader.fadeAmount = 1 - lungFadeGroup.alpha;
        
        stomachOverlayMaterial.SetFloat("_Fill", WhalePlayer.PlayerInstance.Stomach.Fillness);
        // Minutes left formatted with "#", which rounds to a whole number and prints nothing for
        // zero, e.g. 90.6 shows as 91m.
        var d = WhalePlayer.PlayerInstance.Stomach.FillTime * WhalePlayer.PlayerInstance.Stomach.Fillness;
        var minutesD = d / 60;
        hungerText.text = "<size=34>HUNGER</size>\n" + minutesD.ToString("#") +"m\n"+ Mathf.CeilToInt(WhalePlayer.PlayerInstance.Stomach.Fillness * 100) + "%";

        // The stomach overlay copies the lung group's alpha, so the two always fade together.
        stomachFadeGroup.alpha = lungFadeGroup.alpha;

        if (speedToggle)
        {
            speedToggle = false;
            FadeSpeed(!speedVisible);
        }

        // ForwardSpeed times 3.6 turns metres per second into the KPH shown.
        var speed = WhalePlayer.PlayerInstance.Physics.ForwardSpeed*3.6f;

        // Forward speeds fill the slider from the zero mark to the end, reverse speeds fill from
        // the start to the mark. With defaults, 12.5 gives 0.6 and -2.5 gives 0.1; InverseLerp
        // clamps values past either limit.
        if (speed >= 0)
            speedSlider.value = Mathf.Lerp(speedZeroPosition, 1, Mathf.InverseLerp(0, maxSpeed, speed));
        else
            speedSlider.value = Mathf.Lerp(0, speedZeroPosition, Mathf.InverseLerp(minSpeed, 0, speed));


        speedText.text = Mathf.RoundToInt(speed) + " KPH";
        speedDescriptionText.text = Keywords.GetSpeedDescription(speed);

        if (depthToggle)
        {
            depthToggle = false;
            FadeDepth(!depthVisible);
        }

        // World height is used as depth: heights above zero map from the zero mark up to 1, and
        // heights below it map down to 0. For example, y = -100 gives 0.45 and reads as 100 M.
        var depth = WhalePlayer.PlayerInstance.Physics.transform.position.y;

        if (depth >= 0)
            depthSlider.value = Mathf.Lerp(depthZeroPosition, 1, Mathf.InverseLerp(0, maxDepth, depth));
        else
            depthSlider.value = Mathf.Lerp(0, depthZeroPosition, Mathf.InverseLerp(minDepth, 0, depth));


        depthText.text = Mathf.RoundToInt(-depth) + " M";
        depthDescriptionText.text = Keywords.GetDepthDescription(depth);

       
    }

    /// <summary>
    /// LateUpdate runs after the frame's Update calls, so the overlays track where the models ended
    /// up this frame.
    /// </summary>
    void LateUpdate ()
    {
        if (!Application.isPlaying && !executeInEditMode)
            return;

        lungFadeGroup.transform.position = MathTools.GetCanvasPosition(lungFadeGroup.transform, WhalePlayer.PlayerInstance.LungModel, true);
        stomachFadeGroup.transform.position = MathTools.GetCanvasPosition(stomachFadeGroup.transform, WhalePlayer.PlayerInstance.StomachModel.transform, true);

        var dist = stomachFadeGroup.transform.position - lungFadeGroup.transform.position;
        var centerPost = (stomachFadeGroup.transform.position + lungFadeGroup.transform.position) / 2;

        // Overlays closer than the minimum are spread evenly about their midpoint to exactly that
        // distance. If they coincide, the zero direction leaves both at the midpoint.
        if (dist.magnitude < overlayMinDistance)
        {
            dist.Normalize();
            lungFadeGroup.transform.position = centerPost - dist * overlayMinDistance / 2;
            stomachFadeGroup.transform.position = centerPost + dist * overlayMinDistance / 2;
        }
    }
}
