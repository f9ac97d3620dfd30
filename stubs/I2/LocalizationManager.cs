// Stand-in for I2 Localization (I2.Loc): one language source, English only, read on first use from the terms file
// the game ships (Localization/Terms.tsv beside the program: "Category/Term<TAB>text" a line).
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static List<LanguageSourceData> sources;

		public static List<LanguageSourceData> Sources => sources ??= new List<LanguageSourceData> { LanguageSourceData.Read(Path.Combine(AppContext.BaseDirectory, "Localization", "Terms.tsv")) };

		// The first source holding the term answers; an unknown term gives null.
		public static string GetTranslation(string Term)
		{
			foreach (var source in Sources)
				if (source.ContainsTerm(Term)) return source.GetTermData(Term).Languages[0];
			return null;
		}
	}

	public class LanguageSourceData
	{
		readonly Dictionary<string, TermData> terms = new Dictionary<string, TermData>();

		internal static LanguageSourceData Read(string file)
		{
			var source = new LanguageSourceData();
			foreach (var line in File.ReadLines(file))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) source.AddTerm(line.Substring(0, tab)).Languages[0] = line.Substring(tab + 1).Replace("\\n", "\n");
			}
			return source;
		}

		public bool ContainsTerm(string term) => terms.ContainsKey(term);
		public TermData GetTermData(string term) => terms.TryGetValue(term, out var data) ? data : null;

		public TermData AddTerm(string term)
		{
			if (!terms.TryGetValue(term, out var data)) terms[term] = data = new TermData { Languages = new string[1] };
			return data;
		}
	}

	public class TermData
	{
		public string[] Languages;
	}
}
