/*
 * Runs the blowhole's timed bubbling: StartBubbling sets a countdown, Update drives the particle
 * emitter from it and raises OnBubblesStopped once, on the frame the countdown passes zero.
 */
using System;
using UnityEngine;

public class WhaleBlowhole : MonoBehaviour
{
    [SerializeField] private WhaleBubbleParticles bubbleEffect = default;
    public float BubbleCountDown { get; private set; }
    public bool IsBubbleing { get { return BubbleCountDown > 0; } }

    public event Action OnBubblesStopped;

    public void StartBubbling(float countdown)
    {
        this.BubbleCountDown = countdown;
    }

    public void Update()
    {
        // Emission follows the countdown before this frame's decrement, so the last positive frame
        // still emits.
        bubbleEffect.DoEmission = BubbleCountDown > 0;

        bool value = BubbleCountDown > 0;
        // The countdown keeps falling below zero, so the transition test fires only once per
        // StartBubbling; StartBubbling(0) never raises the event.
        BubbleCountDown -= Time.deltaTime;
        bool nextValue = BubbleCountDown > 0;

        if (value == true && nextValue == false)
        {
            if (OnBubblesStopped != null)
            {
                OnBubblesStopped();
            }
        }
    }
}
