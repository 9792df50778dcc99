/*
 * Emits particles at a rate read from the ParticleSystem's own emission curve, keeping the
 * fractional remainder between frames. In child mode the shape module is turned off, and before
 * each single emission the emitter is moved onto a random child of childHolder, so particles
 * appear at those points. In normal mode the shape is on and whole particles are emitted in place.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EmitInChildren : MonoBehaviour
{
    [SerializeField]
    private Transform childHolder;

    private ParticleSystem pSystem;
    private float particlesToEmitThisFrame;
    
    [SerializeField]
    private bool emitNormallyInstead = false;
    [SerializeField]
    private float emitionMultiplierForLowQ = 0.33f;

    private void Awake()
    {
        pSystem = GetComponent<ParticleSystem>();
        
        if (emitNormallyInstead)
        {
            EmitNormally();
        }
        else
        {
            EmitInChildrenTransforms();

        }
    }

    public void EmitNormally()
    {
        ParticleSystem.ShapeModule shape = pSystem.shape;
        shape.enabled = true;
        emitNormallyInstead = true;
    }
    
    public void EmitInChildrenTransforms()
    {
        ParticleSystem.ShapeModule shape = pSystem.shape;
        shape.enabled = false;
        emitNormallyInstead = false;
    }

    private void Update()
    {      
        particlesToEmitThisFrame += pSystem.emission.rateOverTime.Evaluate(Time.time) * Time.deltaTime;

        if (!emitNormallyInstead)
        {
            // At 10 per second and 0.016 seconds per frame, about 0.16 builds up each frame. One
            // particle is emitted once the total passes 1, and the rest carries over.
            while (particlesToEmitThisFrame > 1)
            {
                particlesToEmitThisFrame--;
                transform.position = childHolder.GetChild(UnityEngine.Random.Range(0, childHolder.childCount)).position;
                pSystem.Emit(1);
            }
        }
        else
        {
            // Only whole particles are emitted; the fraction carries over, so for example 2.4
            // emits 2 and keeps 0.4.
            int particlesToEmit = Mathf.FloorToInt(particlesToEmitThisFrame);

            if (particlesToEmit > 0)
            {
                pSystem.Emit(particlesToEmit);
            }
            
            particlesToEmitThisFrame = particlesToEmitThisFrame - particlesToEmit;
        }
    }
}
