/*
 * Plays background music from the GameObject's AudioSource and keeps it across scene loads with
 * DontDestroyOnLoad.
 */
namespace melritec.unity {
    using UnityEngine;

    public partial class BaseMusic : MonoBehaviour {
        [HideInInspector]
        public static BaseMusic BaseInstance;

        protected AudioSource m_CurMusic;

        protected virtual void Awake() {
            BaseInstance = this;
        }

        /// <summary>
        /// m_CurMusic is fetched here, so Stop, isPlay and Play throw if they are called before
        /// Start has run.
        /// </summary>
        private void Start() {
            Object.DontDestroyOnLoad(gameObject);
            m_CurMusic = GetComponent<AudioSource>();
            Play();
        }

        public virtual void Stop() {
            m_CurMusic.Stop();
        }

        public bool isPlay() {
            return m_CurMusic.isPlaying;
        }

        public void Play() {
            m_CurMusic.volume = 0;
            // Integer Random.Range excludes its maximum, so playback starts at a whole second from
            // 0 to 29.
            m_CurMusic.time = Random.Range(0, 30);
            m_CurMusic.Play();
            StartCoroutine(FadeIn());
        }
    }
}
