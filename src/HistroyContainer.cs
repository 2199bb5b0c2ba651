/*
 * Groups copied grid rows, each holding key, text, color and index, with a ChangeState value.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Localization_Editor {
	public class HistroyContainer {
		public List<EntryInGrid> ChangedEntrys;
		public ChangeState Alteration;

		/// <summary>
		/// Only the row list is initialized; Alteration keeps its type's default until assigned.
		/// </summary>
		public HistroyContainer(){
			ChangedEntrys = new List<EntryInGrid>();
		}
	}
	public class EntryInGrid {
		public string Text, Key, Color;
		public int Index;

		public EntryInGrid(){}
		public EntryInGrid(string Key, string Text, string Color, int Index){
			this.Text = Text;
			this.Key = Key;
			this.Color = Color;
			this.Index = Index;
		}
	}
}
