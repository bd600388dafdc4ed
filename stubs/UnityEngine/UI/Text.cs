// Stand-in for Unity's UI Text (UnityEngine.UI): a label; when its text changes it prints "[UI] <object path>: <text>"
// (the path is the object names from the root joined with "/"), which is the stand-in's screen.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField]
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				if (gameObject is not null && gameObject.IsInScene) Console.Out.WriteLine("[UI] " + PathOf(transform) + ": " + v);
			}
		}

		static string PathOf(Transform t)
		{
			List<string> names = new List<string>();
			for (; t is not null; t = t.m_Parent) names.Insert(0, t.m_GameObject.m_Name);
			return string.Join("/", names);
		}
	}
}
