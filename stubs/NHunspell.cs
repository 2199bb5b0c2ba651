// Stand-in for the NHunspell library, whose native Windows DLLs do not run under Mono. Only the
// members the spell checker calls, handing the work on to WeCantSpell.Hunspell.
using System;
using System.Collections.Generic;
using System.Linq;
using WeCantSpell.Hunspell;

namespace NHunspell
{
    public class Hunspell : IDisposable
    {
        private WordList Words;

        public Hunspell(string affFile, string dicFile)
        {
            Words = WordList.CreateFromFiles(dicFile, affFile);
        }

        public bool Spell(string word)
        {
            return Words.Check(word);
        }

        public List<string> Suggest(string word)
        {
            return Words.Suggest(word).ToList();
        }

        public bool Add(string word)
        {
            return Words.Add(word);
        }

        public void Dispose()
        {
            Words = null;
        }
    }
}
