/*
 * Pickup display that queues its idle animation and fades out after a fixed time. The delay is the
 * pickup clip plus IdleAnimationRotateCount idle loops plus 0.2 s; for example, 1 s + 3 × 0.5 s +
 * 0.2 s = 2.7 s. Fadeout cross-fades and destroys the object when the fade clip ends.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity.cosmo
{
    public class BonusInfo : MonoBehaviour
    {
        private const float fadeDelay = 0.2f;

        public BonusInfoParam Type;
        public int DropChance;
        public bool isPositive = true;

        public float IdleAnimationRotateCount = 3f;

        void Start()
        {
            StartCoroutine(Fading());
            animation.CrossFadeQueued("powerup_idle");
        }

        private IEnumerator Fading()
        {
            yield return new WaitForSeconds(animation["powerup_pickup"].length +
                animation["powerup_idle"].length * IdleAnimationRotateCount +
                fadeDelay);

            Fadeout();
        }

        public void Fadeout()
        {
            animation.CrossFade("powerup_fade"); 	
            Destroy(gameObject, animation["powerup_fade"].length);
        }
    }
}
