// Stand-in for the bloom image effect (Unity standard assets): it keeps its threshold and draws nothing.
namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : UnityEngine.MonoBehaviour
	{
		public float threshold = 0.3f;
	}
}
