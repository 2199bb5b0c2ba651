/*
 * Holds one localization row as key, text and color strings, defaulting unset fields to empty
 * strings.
 */
namespace Localization_Editor {
	public class Entry {
		public string textKey, textValue, color;

		public Entry() {
			this.textKey = "";
			this.textValue = "";
			this.color = "";
		}
		public Entry(string key, string text) {
			this.textKey = key;
			this.textValue = text;
			this.color = "";
		}
		/// <summary>
		/// Color comes first here, unlike the field order of the other overloads.
		/// </summary>
		public Entry(string color, string key, string text) {
			this.textKey = key;
			this.textValue = text;
			this.color = color;
		}
		public Entry(Entry Entry) {
			this.textKey = Entry.textKey;
			this.textValue = Entry.textValue;
			this.color = Entry.color;
		}

	}
}
