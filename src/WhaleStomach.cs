/*
 * Holds a stomach fill level between 0 and 1. The level drains over time and rises with each fish
 * eaten. Each frame it drives the stomach material: a distance value blended from the whale's
 * orientation, and a fill colour taken from a gradient at the current level.
 */
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

public class WhaleStomach : MonoBehaviour
{
    public float Fillness
    {
        get
        {
            return stomachFillAmount;
        }
    }

    public float FillTime
    {
        get { return stomachFillTime; }
    }

    public Material StomachMaterial
    {
        get
        {
            if (Application.isPlaying)
            {
                // In play mode .material gives a per-renderer copy, so the shader edits below
                // leave the shared asset alone; edit mode writes to the shared material.
                return stomachRenderer.material;
            }
            else
            {
                return stomachRenderer.sharedMaterial;
            }
        }
    }

    [SerializeField, Range(0f, 1f)] private float stomachFillAmount;
    [SerializeField] private float stomachFillTime = 3600f;

    [SerializeField] private float stomachSizeWhenFlat = 0.4f;
    [SerializeField] private float stomachSizeWhenSide = 0.8f;
    [SerializeField] private float stomachSizeWhenTall = 1.2f;
    
    [SerializeField] private MeshRenderer stomachRenderer;

    [SerializeField, ReadOnly] private float stomachDistance;
    [SerializeField, ReadOnly] private float stomachDistanceAffectorTall;
    [SerializeField, ReadOnly] private float stomachDistanceAffectorSide;

    [SerializeField] private Gradient colourGradient;
    
    [SerializeField] private Color emptyColor = Color.grey;

    [SerializeField] private float fillnessPerFish = 0.01f;

    private void Update()
    {
        // A full stomach drains in stomachFillTime seconds, which is an hour with the default
        // 3600.
        stomachFillAmount = Mathf.Clamp01(stomachFillAmount - Time.deltaTime / stomachFillTime);

        // 0 when the whale faces level and 1 when it points straight up or down.
        stomachDistanceAffectorTall = Mathf.Abs(Vector3.Angle(Vector3.up, transform.forward) - 90f) / 90f;
        // 0 when the whale is upright or upside down and 1 when it is rolled onto its side.
        stomachDistanceAffectorSide = (1f - Mathf.Abs(Vector3.Angle(Vector3.up, transform.up) - 90f) / 90f);

        stomachDistance =
            Mathf.Lerp(stomachSizeWhenFlat, stomachSizeWhenSide, stomachDistanceAffectorSide);
        // Blends flat toward side, then toward tall. With defaults, level and upright gives 0.4,
        // rolled on its side gives 0.8, and nose straight up gives 1.2.
        stomachDistance = Mathf.Lerp(stomachDistance, stomachSizeWhenTall, stomachDistanceAffectorTall);

        StomachMaterial.SetFloat("_Distance", stomachDistance);
        
        Color listColour = colourGradient.Evaluate(stomachFillAmount);

        StomachMaterial.SetColor("_FillColor", listColour);
        StomachMaterial.SetColor("_EmptyColor", emptyColor);
    }

    public void RegisterFishInMouth(Fish f)
    {
        Debug.Log("ate fish");
        Destroy(f.gameObject);
        // With the default 0.01 per fish, 100 fish fill an empty stomach, ignoring drain; the
        // clamp holds it at 1 after that.
        stomachFillAmount = Mathf.Clamp01(stomachFillAmount + fillnessPerFish);
    }
}
