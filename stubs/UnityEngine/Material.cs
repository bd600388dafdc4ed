// Stand-in for Unity's Material (UnityEngine): a named set of shader float properties (SetFloat).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		internal Material(string name)
		{
			m_Name = name;
		}

		public Material(Material source)
		{
			m_Name = source.m_Name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
	}
}
