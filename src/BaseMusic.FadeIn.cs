namespace melritec.unity {
    using System.Collections;
    using UnityEngine;
    using melritec.unity.cosmo;

    // The other part of BaseMusic: Play starts the track silent and FadeIn raises it to the
    // music volume.
    public partial class BaseMusic {
        private const float FadeInTime = 2.0f;

        private IEnumerator FadeIn() {
            float t = 0;
            while (t < FadeInTime) {
                t += Time.deltaTime;
                m_CurMusic.volume = Mathf.Lerp(0, GameSettings.MusicVolume, t / FadeInTime);
                yield return null;
            }
            m_CurMusic.volume = GameSettings.MusicVolume;
        }
    }
}
