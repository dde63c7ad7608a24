/*
 * Static helpers that clone the confetti or smoke-ring prefab at a world position, keeping the
 * prefab's own rotation. They go through the instance assigned in Awake, so the last component to
 * wake is the one used.
 */
using DG.Tweening;
using UnityEngine;

public class ParticleController : MonoBehaviour {

    public static ParticleController instance;

    public GameObject particle_confetti;
    public GameObject particle_smokeRing;

    void Awake() {
        instance = this;
    }

    public static void SpawnConfetti(Vector3 position) {
        Instantiate(instance.particle_confetti, position, instance.particle_confetti.transform.rotation);
    }

    public static void SpawnSmokeRing(Vector3 position) {
        Instantiate(instance.particle_smokeRing, position, instance.particle_smokeRing.transform.rotation);
    }
}
