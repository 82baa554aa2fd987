using System;
using System.Collections.Generic;
namespace Cyrotor.Unity.Simulation.Advanced
{
	/// <summary>
	/// Named registers plus the simulation object that functions read from.
	/// </summary>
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
		/// Returns the register value when token is a register name. Otherwise each "$Name(arg)" is
		/// replaced by its value's text; a token that is exactly one sequence returns the value
		/// itself, or false when it resolves to null.
		/// </summary>
		public object Evaluate(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return token;
			}
			object obj = false;
			if (this.registers.TryGetValue((StaticString)token, out obj))
			{
				return obj;
			}
			int i = 0;
			int num = 0;
			while (Interpreter.HasEscapeSequence(token, i))
			{
				object obj2 = this.FindEscapeSequence(token, ref i, ref num);
				object obj3 = null;
				if (obj2 is Interpreter.Function)
				{
					Interpreter.Function function = obj2 as Interpreter.Function;
					obj3 = function.Evaluate(this);
				}
				else if (obj2 is Interpreter.Variable)
				{
					Interpreter.Variable variable = obj2 as Interpreter.Variable;
					if (this.registers.ContainsKey((StaticString)variable.Key))
					{
						obj3 = this.registers[(StaticString)variable.Key];
					}
				}
				if (num >= token.Length && i == 0)
				{
					if (obj3 == null)
					{
						return false;
					}
					return obj3;
				}
				else if (obj3 != null)
				{
					string oldValue = token.Substring(i, num - i);
					string newValue = obj3.ToString();
					token = token.Replace(oldValue, newValue);
					// The string changed length, so scanning restarts from the front; unresolved
					// sequences are stepped over and stay as written.
					num = 0;
				}
				i = num;
			}
			return token;
		}

		/// <summary>
		/// defaultValue applies only to a null token or a register holding null.
		/// </summary>
		public object Evaluate(string token, object defaultValue)
		{
			object obj = this.Evaluate(token);
			if (obj != null)
			{
				return obj;
			}
			return defaultValue;
		}

		/// <summary>
		/// Throws when key is absent; check Contains first.
		/// </summary>
		public object Get(string key)
		{
			return this.registers[(StaticString)key];
		}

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

		public void Unregister(string name)
		{
			if (this.registers.ContainsKey((StaticString)name))
			{
				this.registers.Remove((StaticString)name);
			}
		}

		private object FindEscapeSequence(string expression, ref int start, ref int end)
		{
			start = expression.IndexOf("$", start);
			end = start;
			return Interpreter.ParseEscapeSequence(expression, ref end);
		}
	}
}
