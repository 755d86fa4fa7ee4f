/*
 * SetHealth and ShowPossibleDemage store the numbers and redraw, and HidePossibleDmg clears the
 * preview; the sprites are looked up once, on the first redraw. Health fills to the share left
 * after the previewed damage, while Damage fills to the whole current share, so the gap between
 * them shows the loss.
 */
namespace melritec.unity {
    using UnityEngine;

    // World-space health bar of a unit or building. A child sprite named "Health" is filled to
    // the current share of health; a child sprite named "Damage" shows the part that the selected
    // unit's shot would take off.
    public class HealthBarController : MonoBehaviour {
        public UISprite healthSprite;
        public UISprite damageSprite;

        public int curHealth;
        public int maxHealth;
        public int possibleDamage;

        private bool m_SpritesFound;

        private void Awake() {
            FindSprites();
            HidePossibleDmg();
        }

        public void SetHealth(int cur, int max) {
            curHealth = cur;
            maxHealth = max;
            UpdateBar();
        }

        public void ShowPossibleDemage(int damage, int curHealth) {
            this.curHealth = curHealth;
            // Raising the maximum keeps the shares within 0..1 when current health is above the
            // stored maximum.
            if (maxHealth < curHealth) {
                maxHealth = curHealth;
            }
            // The preview is clamped to 0..curHealth, with negative health counted as 0; for
            // example, damage 30 on 20 health previews 20.
            possibleDamage = Mathf.Clamp(damage, 0, Mathf.Max(curHealth, 0));
            UpdateBar();
        }

        public void HidePossibleDmg() {
            possibleDamage = 0;
            UpdateBar();
        }

        private void UpdateBar() {
            FindSprites();
            float cur = Share(curHealth);
            if (healthSprite != null) {
                // Example: cur 60, max 100, damage 25 gives Health 0.35 and Damage 0.6.
                healthSprite.fillAmount = Share(curHealth - possibleDamage);
            }
            // Skipped when both fields hold the same sprite, or this would overwrite the health
            // fill.
            if (damageSprite != null && damageSprite != healthSprite) {
                damageSprite.fillAmount = cur;
                damageSprite.gameObject.SetActive(possibleDamage > 0);
            }
        }

        private float Share(int value) {
            // A maximum of zero or less gives an empty bar instead of a division by zero.
            if (maxHealth <= 0) {
                return 0f;
            }
            return Mathf.Clamp((float)value / maxHealth, 0f, 1f);
        }

        private void FindSprites() {
            if (m_SpritesFound) {
                return;
            }
            // The flag is set before the search, so the search runs at most once even when nothing
            // is found.
            m_SpritesFound = true;
            if (healthSprite != null && damageSprite != null) {
                return;
            }
            // true includes inactive children, since the Damage sprite is deactivated while no
            // damage is previewed.
            UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites) {
                if (healthSprite == null && sprite.name == "Health") {
                    healthSprite = sprite;
                } else if (damageSprite == null && sprite.name == "Damage") {
                    damageSprite = sprite;
                }
            }
            // Fallback: the first sprite that is not the Damage sprite becomes the health bar.
            if (healthSprite == null) {
                foreach (UISprite sprite in sprites) {
                    if (sprite != damageSprite) {
                        healthSprite = sprite;
                        break;
                    }
                }
            }
        }
    }
}
