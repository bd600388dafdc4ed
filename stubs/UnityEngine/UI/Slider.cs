// Stand-in for Unity's UI Slider (UnityEngine.UI): a value kept between its minimum and maximum (0 and 1).
namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		[SerializeField]
		float m_MinValue;
		[SerializeField]
		float m_MaxValue = 1f;
		[SerializeField]
		float m_Value;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
	}
}
