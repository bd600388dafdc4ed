// Stand-in for Unity's UI Slider (UnityEngine.UI): a value kept between 0 and 1 (Unity's default range).
namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		[SerializeField]
		float m_Value;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}
}
