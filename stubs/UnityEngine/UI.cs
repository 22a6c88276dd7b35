// Stands in for the engine's uGUI controls (Dropdown, InputField, Text): they keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Dropdown : MonoBehaviour
	{
		[System.Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;
			public string text { get { return m_Text; } set { m_Text = value; } }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		int m_Value;
		public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); this.value = m_Value; } }
		// Kept within the options, as the control keeps it.
		public int value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1)); } }
		public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }
		public void AddOptions(List<string> options) { foreach (string s in options) { m_Options.Add(new OptionData(s)); } }
	}

	public class InputField : MonoBehaviour
	{
		string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Text : MonoBehaviour
	{
		public string text { get; set; }
	}
}
