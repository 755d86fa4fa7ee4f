using UnityEngine;

namespace melritec.unity
{
    // The other part of BaseBuilding: the health bar and pop-up steps that Building overrides.
    public partial class BaseBuilding
    {
        protected virtual void InitHealthBar()
        {
        }

        public virtual void ShowPopUpText(string text, Color color)
        {
        }
    }
}
