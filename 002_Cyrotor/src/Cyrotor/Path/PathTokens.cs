/*
 * Parses a comma-separated token list into StaticStrings and records, in two packed bit arrays,
 * whether each token carried a '!' or '#' prefix. It can also print the list back. Parse must run
 * before any other member, because only Parse creates the arrays.
 */
using System;
using System.Text;
using UnityEngine;

namespace Cyrotor.Path
{
	public class PathTokens
	{
		private StaticString[] pathTokens;

		/// <summary>
		/// One bit per token: token i lives in byte i / 8, bit i % 8, so token 10 is byte 1, bit 2.
		/// </summary>
		private byte[] invertedTokens;

		private byte[] globalTokens;

		private const char Separator = ',';

		public PathTokens()
		{
		}

		#region Properties

		public bool IsNullOrEmpty
		{
			get
			{
				return this.pathTokens.Length == 0;
			}
		}

		public int Length
		{
			get
			{
				return this.pathTokens.Length;
			}
		}

		public StaticString this[int index]
		{
			get
			{
				return this.pathTokens[index];
			}
		}

		#endregion
		#region Method

		public bool Contains(StaticString tag)
		{
			for (int i = 0; i < this.pathTokens.Length; i++)
			{
				if (this.pathTokens[i] == tag)
				{
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			int byteIndex = 0, bitIndex = 0;
			for (int i = 0; i < this.pathTokens.Length; i++)
			{
				byteIndex = i / 8;
				bitIndex = i % 8;
				if (i > 0)
				{
					sb.Append(Separator);
				}
				// Flags are written back as '!' then '#', whatever order the parsed text used.
				if (this.GetInvertedBit(bitIndex, byteIndex))
				{
					sb.Append("!");
				}
				if (this.GetGlobalBit(bitIndex, byteIndex))
				{
					sb.Append("#");
				}
				sb.Append(this.pathTokens[i].ToString());
			}
			return sb.ToString();
		}

		internal void Parse(string tokens)
		{
			// Empty entries are dropped, so "a,,b" gives two tokens.
			string[] values = tokens.Split(new char[] { Separator }, System.StringSplitOptions.RemoveEmptyEntries);
			this.pathTokens = new StaticString[values.Length];

			// Nine tokens need ceil(9 / 8) = 2 bytes per flag array.
			int size = Mathf.CeilToInt(values.Length / 8f);
			this.invertedTokens = new byte[size];
			this.globalTokens = new byte[size];
			bool recheck = false;
			int prefixLength = 0;
			int byteIndex = 0, bitIndex = 0;
			for (int i = 0; i < values.Length; i++)
			{
				byteIndex = i / 8;
				bitIndex = i % 8;
				prefixLength = 0;
				// Prefixes may repeat and mix in any order, as in "#!tag"; the loop consumes them
				// until another character appears.
				do
				{
					recheck = false;
					switch (values[i][prefixLength])
					{
						case '!':
							recheck = true;
							prefixLength++;
							this.SetBit(this.invertedTokens, true, bitIndex, byteIndex);
							break;
						case '#':
							recheck = true;
							prefixLength++;
							this.SetBit(this.globalTokens, true, bitIndex, byteIndex);
							break;
						default:
							break;
					}
				} while (recheck);

				// slow, but not done very very often
				if (prefixLength > 0)
				{
					// The stored token excludes its prefixes; the string converts to a
					// StaticString implicitly.
					this.pathTokens[i] = values[i].Substring(prefixLength);
				}
				else
				{
					this.pathTokens[i] = values[i];
				}
			}
		}

		internal bool GetGlobalBit(int bitIndex, int byteIndex)
		{
			return this.GetBit(this.globalTokens, bitIndex, byteIndex);
		}

		internal bool GetInvertedBit(int bitIndex, int byteIndex)
		{
			return this.GetBit(this.invertedTokens, bitIndex, byteIndex);
		}

		private bool GetBit(byte[] tab, int bitIndex, int byteIndex)
		{
			byte value = tab[byteIndex];
			return (value & (1 << bitIndex)) > 0;
		}

		private void SetBit(byte[] tab, bool value, int bitIndex, int byteIndex)
		{
			byte current = tab[byteIndex];
			tab[byteIndex] = (byte)(current | (1 << bitIndex));
		}

		#endregion
	}
}
