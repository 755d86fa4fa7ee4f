/*
 * Exposes the last awakened Music through Instance, after BaseMusic's own Awake.
 */
namespace melritec.unity.cosmo
{
	public class Music : BaseMusic
	{
		public static Music Instance;

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}
	}
}
