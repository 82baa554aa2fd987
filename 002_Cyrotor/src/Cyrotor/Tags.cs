using System.Collections.Generic;

namespace Cyrotor
{
	/// <summary>
	/// The tags of an object, written as text separated by spaces.
	/// </summary>
	public class Tags
	{
		private readonly List<StaticString> tags = new List<StaticString>();

		public int Length
		{
			get { return this.tags.Count; }
		}

		public StaticString this[int index]
		{
			get { return this.tags[index]; }
		}

		public void AddTag(StaticString tag)
		{
			this.tags.Add(tag);
		}

		public bool Contains(StaticString tag)
		{
			return this.tags.Contains(tag);
		}

		/// <summary>
		/// Adds each non-empty word of the text.
		/// </summary>
		public void ParseTags(string text)
		{
			string[] words = text.Split(String.ExtendedSeparators, System.StringSplitOptions.RemoveEmptyEntries);
			for (int index = 0; index < words.Length; index++)
			{
				this.tags.Add(new StaticString(words[index]));
			}
		}

		/// <summary>
		/// Removes one occurrence, so a tag added twice stays until removed twice.
		/// </summary>
		public void RemoveTag(StaticString tag)
		{
			this.tags.Remove(tag);
		}

		public void TrimExcess()
		{
			this.tags.TrimExcess();
		}

		public override string ToString()
		{
			return StaticString.Join(" ", this.tags.ToArray());
		}
	}
}
