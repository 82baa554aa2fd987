/*
 * Carries the simulation object that expressions run against, plus a table of named register
 * values. Interpreter functions and Execute read registers through Contains and Get, while callers
 * maintain them with Register and Unregister. Evaluate resolves text that may contain $ escape
 * sequences: an exact register name returns that value, a token that is a single escape sequence
 * returns its raw value, and otherwise each resolvable sequence is replaced in the text by its
 * string form.
 */
using System;
using System.Collections.Generic;
namespace Cyrotor.Unity.Simulation.Advanced
{
	public class InterpreterContext
	{
		private Dictionary<StaticString, object> registers = new Dictionary<StaticString, object>();

		public SimulationObject SimulationObject
		{
			get;
			set;
		}

		public InterpreterContext(SimulationObject simulationObject)
		{
			this.SimulationObject = simulationObject;
		}

		public void Clear()
		{
			this.registers.Clear();
		}

		public bool Contains(string key)
		{
			return this.registers.ContainsKey((StaticString)key);
		}

		/// <summary>
		/// With register x = 5, "Hp$Var(x)" becomes "Hp5". A token that is exactly "$Var(x)"
		/// returns the value 5 itself, not a string.
		/// </summary>
		public object Evaluate(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return token;
			}
			object value = false;
			if (this.registers.TryGetValue((StaticString)token, out value))
			{
				return value;
			}
			int start = 0;
			int end = 0;
			while (Interpreter.HasEscapeSequence(token, start))
			{
				object escapeSequence = this.FindEscapeSequence(token, ref start, ref end);
				object sequenceValue = null;
				if (escapeSequence is Interpreter.Function)
				{
					Interpreter.Function function = escapeSequence as Interpreter.Function;
					sequenceValue = function.Evaluate(this);
				}
				else if (escapeSequence is Interpreter.Variable)
				{
					Interpreter.Variable variable = escapeSequence as Interpreter.Variable;
					if (this.registers.ContainsKey((StaticString)variable.Key))
					{
						sequenceValue = this.registers[(StaticString)variable.Key];
					}
				}
				// The token was one whole escape sequence, so its raw value is returned, or false
				// when it resolved to nothing.
				if (end >= token.Length && start == 0)
				{
					if (sequenceValue == null)
					{
						return false;
					}
					return sequenceValue;
				}
				else if (sequenceValue != null)
				{
					string oldValue = token.Substring(start, end - start);
					string newValue = sequenceValue.ToString();
					token = token.Replace(oldValue, newValue);
					end = 0;
				}
				start = end;
			}
			return token;
		}

		/// <summary>
		/// The default is used only when Evaluate yields null, which happens for a null token or a
		/// register that holds null.
		/// </summary>
		public object Evaluate(string token, object defaultValue)
		{
			object value = this.Evaluate(token);
			if (value != null)
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a missing key; callers check
		/// Contains first.
		/// </summary>
		public object Get(string key)
		{
			return this.registers[(StaticString)key];
		}

		/// <summary>
		/// Adds a new name or overwrites the existing value.
		/// </summary>
		public void Register(string name, object value)
		{
			if (!this.registers.ContainsKey((StaticString)name))
			{
				this.registers.Add((StaticString)name, value);
			}
			else
			{
				this.registers[(StaticString)name] = value;
			}
		}

		/// <summary>
		/// Removing a name that is not registered does nothing.
		/// </summary>
		public void Unregister(string name)
		{
			if (this.registers.ContainsKey((StaticString)name))
			{
				this.registers.Remove((StaticString)name);
			}
		}

		/// <summary>
		/// Moves start to the next '$'; ParseEscapeSequence then advances end just past the closing
		/// ')'.
		/// </summary>
		private object FindEscapeSequence(string expression, ref int start, ref int end)
		{
			start = expression.IndexOf("$", start);
			end = start;
			return Interpreter.ParseEscapeSequence(expression, ref end);
		}
	}
}
