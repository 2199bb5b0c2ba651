/*
 * Stores an ordered entry list; Add, Clone and the copy constructor store fresh Entry copies, but
 * the list constructor keeps the given objects.
 */
using System.Collections.Generic;

using System.Windows.Forms;

namespace Localization_Editor {
	public class Localization {
		public List<Entry> _Entrys;

		public int Count() {
			return _Entrys.Count;
		}

		public Localization() {
			this._Entrys = new List<Entry>();
		}
		public Localization(List<Entry> entrys) {
			this._Entrys = new List<Entry>(entrys);
		}
		public Localization(Localization localization) {
			this._Entrys = new List<Entry>();
			foreach (Entry e in localization._Entrys) {
				this._Entrys.Add(new Entry(e));
			}
		}

		public void Clear() {
			this._Entrys.Clear();
			// Any outside holder of the old list sees it emptied, not reused.
			this._Entrys = new List<Entry>();
		}

		public void Add(Entry entry) {
			this._Entrys.Add(new Entry(entry));
		}

		public void Clone(Localization Localization) {
			// Cloning from itself yields an empty list, as this runs first.
			this.Clear();
			foreach (Entry e in Localization._Entrys) {
				// Add stores a copy, so the source list is never touched.
				this.Add(e);
			}
		}
	}
}
