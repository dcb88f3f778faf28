/*
 * Contract to save a sequence of PassPhraseData, supply default entries and resolve a pass phrase.
 */
using System.Collections.Generic;

namespace Daltemex.SystemManager
{
	public interface IPassPhraseProvider
    {
		void SavePassPhrases(IEnumerable<PassPhraseData> list);
		IEnumerable<PassPhraseData> GetDefaultPassPhrases();
		void ResolvePassPhrase();
	}
}
