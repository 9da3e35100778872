// Stand-in for the I18NPortable package, which NuGet does not serve: texts from the embedded
// Locales/<locale>.txt files ("key = value" lines), with a fallback language.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace I18NPortable
{
	public interface II18N
	{
		string this[string key] { get; }
		List<PortableLanguage> Languages { get; }
		PortableLanguage Language { get; set; }
		II18N SetFallbackLocale(string pLocale);
		II18N Init(Assembly pAssembly);
	}

	public class PortableLanguage
	{
		public string Locale { get; set; }
		internal Dictionary<string, string> Texts = new Dictionary<string, string>();
	}

	public class I18N : II18N
	{
		public static II18N Current { get; } = new I18N();

		string gFallbackLocale;

		public List<PortableLanguage> Languages { get; } = new List<PortableLanguage>();
		public PortableLanguage Language { get; set; }

		public string this[string key]
		{
			get
			{
				string vText;
				if (Language != null && Language.Texts.TryGetValue(key, out vText))
				{
					return vText;
				}
				PortableLanguage vFallback = Languages.FirstOrDefault(x => x.Locale == gFallbackLocale);
				return vFallback != null && vFallback.Texts.TryGetValue(key, out vText) ? vText : key;
			}
		}

		public II18N SetFallbackLocale(string pLocale)
		{
			gFallbackLocale = pLocale;
			return this;
		}

		/// <summary>
		/// I18NPortable's Init also chooses a language from the device culture or the fallback.
		/// This one leaves Language unset until it is assigned.
		/// </summary>
		public II18N Init(Assembly pAssembly)
		{
			Languages.Clear();
			foreach (string vName in pAssembly.GetManifestResourceNames().Where(x => x.Contains(".Locales.") && x.EndsWith(".txt")))
			{
				string[] vParts = vName.Split('.');
				var vLanguage = new PortableLanguage { Locale = vParts[vParts.Length - 2] };
				using (var vReader = new StreamReader(pAssembly.GetManifestResourceStream(vName)))
				{
					string vLine;
					while ((vLine = vReader.ReadLine()) != null)
					{
						int vEquals = vLine.IndexOf('=');
						if (vEquals > 0)
						{
							vLanguage.Texts[vLine.Substring(0, vEquals).Trim()] = vLine.Substring(vEquals + 1).Trim();
						}
					}
				}
				Languages.Add(vLanguage);
			}
			return this;
		}
	}
}
