namespace melritec.unity
{
    // The other part of BaseBonus: the step that Bonus overrides when the bonus is picked up or
    // removed.
    public partial class BaseBonus
    {
        protected virtual void Destruct()
        {
            m_WasDestroyed = true;
        }
    }
}
