/*
 * Each frame, scales this object uniformly by alphaCurve sampled at its distance from the main
 * camera. A curve value of 0 shrinks the object to nothing, and a value of 1 leaves unit scale.
 */
using UnityEngine;
using DG.Tweening;
using FullSerializer;
using ExtraMath;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;


public class FadeWithDistance : MonoBehaviour
{

    public GameObject meshRendererHolder;
    public AnimationCurve alphaCurve;

    void Update()
    {

        float depth = Vector3.Distance(transform.position, Camera.main.transform.position);

        float alpha = alphaCurve.Evaluate(depth);

        transform.localScale = (Vector3.one) * alpha;
    }
}
