using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace BrinozaTools
{
	/// <summary>
	/// The loaded loca table. A loca file holds one &lt;text id="Section.ID"&gt; element per text.
	/// </summary>
	public class ILocaManager
	{
		private static ILocaManager instance;

		private Dictionary<string, string> texts = new Dictionary<string, string>();

		public static ILocaManager Instance()
		{
			if (instance == null)
			{
				instance = new ILocaManager();
			}
			return instance;
		}

		/// <summary>
		/// Unknown ids give null.
		/// </summary>
		public string this[string _id]
		{
			get
			{
				string text;
				texts.TryGetValue(_id, out text);
				return text;
			}
		}

		/// <summary>
		/// Replaces the loaded texts with those of one loca file.
		/// </summary>
		public void LoadFromText(byte[] _data)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(_data));

			texts.Clear();
			foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("text"))
			{
				texts[element.GetAttribute("id")] = element.InnerText;
			}
		}

		/// <summary>
		/// Every character the loaded texts use, each once.
		/// </summary>
		public string GetUsedCharacterSet()
		{
			return new string(string.Concat(texts.Values).Distinct().ToArray());
		}
	}
}
