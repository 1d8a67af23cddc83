/*
 * Each frame, destroys the particle system's object once it stops playing.
 */
using UnityEngine;

public class ParticalAutoDestruct : MonoBehaviour {
    public ParticleSystem Partical;
    private void Update() {
        if(Partical != null && !Partical.isPlaying) {
            Destroy(Partical.gameObject);
        }
    }
}
