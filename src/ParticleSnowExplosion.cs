/*
 * Removes its own object 0.2 seconds after the particle system's duration ends.
 */
using UnityEngine;

public class ParticleSnowExplosion : MonoBehaviour
{
    void Start()
    {
        var ps = GetComponent<ParticleSystem>();
        Destroy(gameObject, ps.main.duration + .2f);
    }

    void Update()
    {

    }

}
