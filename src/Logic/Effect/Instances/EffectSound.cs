/*
 * Plays the effect step's sound clip once at start when nParam[0] is positive, then removes
 * itself. {0:000} pads the number to three digits, so 7 loads Data/snd007.
 */
using UnityEngine;

// Plays the sound Data/snd<nParam[0]> of the effect step.
public class EffectSound : EffectBase {

    protected override void OnStart() {
        if (m_EffectData != null && m_EffectData.nParam[0] > 0) {
            AudioClip clip = GData.dataLoadManager.LoadAsAudioClip(string.Format("Data/snd{0:000}", m_EffectData.nParam[0]));
            if (clip != null) {
                NGUITools.PlaySound(clip);
            }
        }
        Destroy(this);
    }
}
