/*
 * A word paired with a list of integer positions, which starts empty.
 */
using System.Collections.Generic;

namespace Localization_Editor
{
    public class StringWithIndex
    {
        public string Word;
        public List<int> Index = new List<int>();
    }
}
