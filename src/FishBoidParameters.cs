/*
 * Serializable group of sight and steering ranges, weights for the steering influences, and a turn
 * rate for fish boids, shown inline in the Inspector of any component that holds it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class FishBoidParameters {
    public float alignmentRange = 1;
    public float separationRange = 0.2f;
    public float sightRange = 0.4f;
   
    public float currentDirectionWeight = 1;
    public float alignmentWeight = 1;
    public float cohesionWeight = 1;
    public float separationWeight = 1;
    public float randomWeight = 1;
    public float targetWeight = 1;
    public float avoidWeight =1;
   
    public float turnLerpRate = 90;
}
