/*
 * Map bonus that, on destruction, unregisters from BonusManager and marks itself destroyed. If the
 * end button and its spawn controller both exist, it adds an end-button callback that increments
 * the controller's CurrentDelay, and it also stores that handler on the controller.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class Bonus : BaseBonus
    {
        public BonusInfoParam HideBonus;
        protected override void Destruct()
        {
            // удалим объект бонуса из менеджера
            BonusManager.Instance.RemoveBonusObject(this);

            m_WasDestroyed = true;

            if (InputManager.Instance.bEnd == null || Spawn == null) return;

            UIButtonClick clb = InputManager.Instance.bEnd.GetComponent<UIButtonClick>();

            UIButtonClick.MouseUpClickHeadler handler = null;
            handler = () =>
                     {   
                         Spawn.CurrentDelay++;
                         return;
                     };

            Spawn.callBackRef = handler;
            clb.AddCallback(handler);

        }
    }
}
