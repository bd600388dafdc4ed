// Stand-in for Unity's Behaviour (UnityEngine): a component that can be enabled and disabled (scripts get OnEnable/OnDisable).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && !m_Destroyed && m_GameObject is not null) EngineHost.RefreshBehaviour(mb);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && !m_Destroyed && m_GameObject is not null && m_GameObject.IsLive; }
		}
	}
}
