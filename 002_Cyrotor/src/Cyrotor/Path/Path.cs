/*
 * Parses a slash-separated path string into one PathTokens entry per segment and uses it to search
 * a graph of T objects. Whitespace is stripped before splitting, so "a / b" yields segments "a"
 * and "b". Each query method builds a PathNavigator with a callback that receives each matching
 * object and answers Continue to keep searching or Break to stop, then starts traversal at segment
 * 0. ValidateTagsAt checks one segment against an object's Tags, honouring per-token global and
 * inverted bits.
 */
namespace Cyrotor.Path {
	using System;
	using System.Collections.Generic;
	using System.Text;
	public class Path<T> where T : IPathCompliant<T> {
		/// <summary>
		/// One parsed segment per slash-separated part of the path, in order.
		/// </summary>
		PathTokens[] tokens;
		public Path(string path) {
			this.ValidateString(path);
			path = path.Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
			// Split keeps empty parts, so an empty path or a trailing slash still yields a
			// segment.
			string[] stringTokens = path.Split(new char[] { '/' });
			this.tokens = new PathTokens[stringTokens.Length];
			for (int i = 0; i < stringTokens.Length; i++) {
				this.ValidateString(stringTokens[i]);
				if (i > 0) {
					stringTokens[i].Replace(".", string.Empty);
				}
				this.tokens[i] = new PathTokens();
				this.tokens[i].Parse(stringTokens[i]);
			}
		}
		public static StaticString Root = (StaticString)"...";
		public static StaticString FirstParent = (StaticString)"..";
		public static StaticString Parent = (StaticString)".";
		public int Length {
			get {
				return this.tokens.Length;
			}
		}
		public PathTokens this[int index] {
			get {
				return this.tokens[index];
			}
		}
		public bool ContainsAt(StaticString comparable, int pathIndex) {
			if (pathIndex < 0 || pathIndex >= this.tokens.Length) {
				throw new ArgumentOutOfRangeException("pathIndex", "Invalid path index value '" + pathIndex + "'");
			}
			return this.tokens[pathIndex].Contains(comparable);
		}
		/// <summary>
		/// Counts every object the navigator reports by always answering Continue; unlike the other
		/// queries it has no shortcut for an empty token array.
		/// </summary>
		public int CountValidatedObjects(T start) {
			int count = 0;
			PathNavigator<T> pathNavigator = new PathNavigator<T>(
				delegate (T foundItem) {
					count++;
					return PathNavigator<T>.Result.Continue;
				},
			false);
			pathNavigator.Traverse(start, this, 0);
			return count;
		}
		/// <summary>
		/// No tokens returns start itself; otherwise the first match breaks the traversal and is
		/// returned, or default(T) if nothing matched.
		/// </summary>
		public T GetFirstValidatedObject(T start) {
			if (this.tokens == null || this.tokens.Length == 0) {
				return start;
			}
			T result = default(T);
			PathNavigator<T> pathNavigator = new PathNavigator<T>(
				delegate (T foundItem) {
					result = foundItem;
					return PathNavigator<T>.Result.Break;
				},
			false);
			pathNavigator.Traverse(start, this, 0);
			return result;
		}
		/// <summary>
		/// Collects all matches in the order the navigator reports them; no tokens gives an empty
		/// array.
		/// </summary>
		public T[] GetValidatedObjects(T start) {
			if (this.tokens == null || this.tokens.Length == 0) {
				return new T[0];
			}
			List<T> results = new List<T>();
			PathNavigator<T> pathNavigator = new PathNavigator<T>(
				delegate (T foundItem) {
					results.Add(foundItem);
					return PathNavigator<T>.Result.Continue;
				},
			false);
			pathNavigator.Traverse(start, this, 0);
			return results.ToArray();
		}
		/// <summary>
		/// True when there are no tokens or at least one object matches; stops at the first match.
		/// </summary>
		public bool IsSimulationObjectValid(T start) {
			if (this.tokens == null || this.tokens.Length == 0) {
				return true;
			}
			bool result = false;
			PathNavigator<T> pathNavigator = new PathNavigator<T>(
				delegate (T foundItem) {
					result = true;
					return PathNavigator<T>.Result.Break;
				}
			, false);
			pathNavigator.Traverse(start, this, 0);
			return result;
		}
		/// <summary>
		/// Joins segment strings with slashes; whitespace stripped in the constructor is not
		/// restored.
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < this.tokens.Length; i++) {
				if (i > 0) {
					builder.Append("/");
				}
				builder.Append(this.tokens[i].ToString());
			}
			return builder.ToString();
		}
		/// <summary>
		/// Every token in the segment must hold: token i reads its flags from byte i / 8, bit i %
		/// 8, so token 10 uses bit 2 of byte 1. A global token is checked with GlobalTagsContains
		/// and the others against tags, and an inverted bit flips the result. The first failure
		/// returns false; an empty segment returns true.
		/// </summary>
		public bool ValidateTagsAt(Tags tags, int pathIndex) {
			if (pathIndex < 0 || pathIndex >= this.tokens.Length) {
				throw new ArgumentOutOfRangeException("pathIndex", "Invalid path index value '" + pathIndex + "'");
			}
			PathTokens referenceTokens = this[pathIndex];
			for (int i = 0; i < referenceTokens.Length; i++) {
				int bitfieldIndex = i / 8;
				int itemIndex = i % 8;
				bool contains;
				if (referenceTokens.GetGlobalBit(itemIndex, bitfieldIndex)) {
					contains = this.GlobalTagsContains(referenceTokens[i]);
				}
				else {
					contains = tags.Contains(referenceTokens[i]);
				}
				bool inverted = referenceTokens.GetInvertedBit(itemIndex, bitfieldIndex);
				if (inverted) {
					contains = !contains;
				}
				if (!contains) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// The base lookup finds no global tags, so here a global token passes only when inverted;
		/// subclasses can override it.
		/// </summary>
		protected virtual bool GlobalTagsContains(StaticString tag) {
			return false;
		}
		void ValidateString(string input) {
			input.Replace(" ", string.Empty);
			input.Replace("\n", string.Empty);
			input.Replace("\t", string.Empty);
		}
	}
}
