/*
 * Keeps blowhole bubbles underwater: emission runs only while DoEmission is set and the emitter
 * sits below the local wave height. Each frame, every live particle is clamped to 0.1 below the
 * wave height at its own position.
 */
using UnityEngine;

public class WhaleBubbleParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem system = default;
    public bool DoEmission { get; set; }

    ParticleSystem.Particle[] p;

    void Start ()
    {
        // The buffer is sized once from maxParticles, so one array is reused every frame.
        p = new ParticleSystem.Particle[system.main.maxParticles];
    }

    void Update ()
    {
        bool isActiveEmission = DoEmission && system.transform.position.y < WaterSurfaceController.GetWaveHeightAt(system.transform.position);
        ParticleSystem.EmissionModule emission = system.emission;
        emission.enabled = isActiveEmission;

        int numParticlesAlive = system.GetParticles(p);

        for (int i = 0; i < numParticlesAlive; i++)
        {
            float waveHeight = WaterSurfaceController.GetWaveHeightAt(p[i].position);
            Vector3 newPosition = p[i].position;
            if (newPosition.y > waveHeight - 0.1f)
            {
                newPosition.y = waveHeight - 0.1f;
            }
            p[i].position = newPosition;
        }

        // Writing back only the live count leaves the number of particles unchanged; only their
        // positions are adjusted.
        system.SetParticles(p, numParticlesAlive);
    }
}
