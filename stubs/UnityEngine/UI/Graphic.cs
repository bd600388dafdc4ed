// Stand-in for Unity's UI Graphic (UnityEngine.UI): the base of UI elements that show something (nothing is drawn);
// colour and a material of its own (each element gets its own instance).
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField]
		Color m_Color = Color.white;
		Material m_Material;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material(GetType().Name + " Material")); }
			set { m_Material = value; }
		}
	}
}
