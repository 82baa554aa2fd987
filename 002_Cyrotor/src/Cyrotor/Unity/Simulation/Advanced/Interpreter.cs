/*
 * Evaluates small text expressions against a simulation object. Tokenize splits a string into
 * numbers, quoted text, operator words, parentheses and $Name(argument) escape sequences; each
 * escape sequence becomes a Function built through the Functions table, or a Variable if the name
 * is not registered there. InfixTransform reorders those tokens into postfix order with a
 * shunting-yard pass driven by operatorsByPrecedence. Execute then walks the postfix array on a
 * stack, applying delegates from the operators table and evaluating functions and variables
 * against an InterpreterContext. Every static table is filled by the static constructor, and
 * Execute never modifies the array it is given, so one postfix array can be run against many
 * contexts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrotor.Path;
using UnityEngine;
namespace Cyrotor.Unity.Simulation.Advanced
{
	public abstract class Interpreter
	{
		/// <summary>
		/// Turns the text between the parentheses of an escape sequence into a token object; the
		/// Functions table maps each escape name to one of these.
		/// </summary>
		public delegate object FunctionParser(string token);

		/// <summary>
		/// Combines two stack values into one; "not" is the one operator called with a null left
		/// operand.
		/// </summary>
		private delegate object Operator(object left, object right);

		/// <summary>
		/// A named value looked up in the context registers when Execute reaches it; if the name is
		/// not registered, Execute pushes the key string itself.
		/// </summary>
		public class Variable
		{
			public string Key
			{
				get;
				set;
			}

			public Variable(string key)
			{
				this.Key = key;
			}
		}

		/// <summary>
		/// An escape-sequence token whose value is computed against the context each time Execute
		/// reaches it, not when it is parsed.
		/// </summary>
		public abstract class Function
		{
			public abstract object Evaluate(InterpreterContext context);
		}

		/// <summary>
		/// $Count(path) yields whatever the path's CountValidatedObjects returns for the context's
		/// simulation object.
		/// </summary>
		public class FunctionCount : Function
		{
			private SimulationPath path;

			public FunctionCount(string token)
			{
				if (string.IsNullOrEmpty(token))
				{
					throw new System.ArgumentNullException(token);
				}
				this.path = new SimulationPath(token);
			}

			public override object Evaluate(InterpreterContext context)
			{
				return this.path.CountValidatedObjects(context.SimulationObject);
			}
		}

		/// <summary>
		/// $Path(path) yields the result of the path's IsSimulationObjectValid for the context's
		/// simulation object.
		/// </summary>
		public class FunctionPath : Function
		{
			private SimulationPath path;

			public FunctionPath(string token)
			{
				if (string.IsNullOrEmpty(token))
				{
					throw new System.ArgumentNullException(token);
				}
				this.path = new SimulationPath(token);
			}

			public override object Evaluate(InterpreterContext context)
			{
				return this.path.IsSimulationObjectValid(context.SimulationObject);
			}
		}

		/// <summary>
		/// $Descriptor(Type) or $Descriptor(path:Type) yields the name of the object's descriptor
		/// of that type as a string.
		/// </summary>
		public class FunctionDescriptor : Function
		{
			private StaticString descriptorType;

			private SimulationPath simulationPath;

			public FunctionDescriptor(string token)
			{
				if (string.IsNullOrEmpty(token))
				{
					throw new System.ArgumentNullException(token);
				}
				// "Type" gives one part and sets only the type; "Path:Type" sets both; ":Type"
				// leaves the path null, so the context object itself is used. Any parts after the
				// second are ignored.
				string[] array = token.Split(new char[] { ':' });
				if (array.Length == 1)
				{
					this.descriptorType = (StaticString)array[0];
				}
				else
				{
					if (!string.IsNullOrEmpty(array[0]))
					{
						this.simulationPath = new SimulationPath(array[0]);
					}
					this.descriptorType = (StaticString)array[1];
				}
			}

			public override object Evaluate(InterpreterContext context)
			{
				// An empty descriptor type, an unresolved path or a missing descriptor all yield
				// an empty string.
				if (!StaticString.IsNullOrEmpty(this.descriptorType))
				{
					SimulationObject simulationObject = context.SimulationObject;
					if (this.simulationPath != null)
					{
						simulationObject = this.simulationPath.GetFirstValidatedObject(simulationObject);
					}
					SimulationDescriptor descriptorFromType = (simulationObject != null) ? simulationObject.GetDescriptorFromType(this.descriptorType) : null;
					if (descriptorFromType != null)
					{
						// The type prefix is stripped from the name: type "Color" with name
						// "ColorRed" returns "Red", while a name that does not start with the type
						// is returned whole.
						string text = (string)descriptorFromType.Name;
						if (text.StartsWith((string)this.descriptorType))
						{
							text = text.Substring(this.descriptorType.ToString().Length);
						}
						return text;
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// $Property(Name) or $Property(path:Name) yields a property value. A context register with
		/// the same name takes precedence over the object.
		/// </summary>
		public class FunctionProperty : Function
		{
			private SimulationPath simulationPath;

			private StaticString propertyName;

			public FunctionProperty(string token)
			{
				// Splits on ':' with the same rules as FunctionDescriptor; there is no empty check
				// here.
				string[] array = token.Split(new char[] { ':' });
				if (array.Length == 1)
				{
					this.propertyName = (StaticString)array[0];
				}
				else
				{
					if (!string.IsNullOrEmpty(array[0]))
					{
						this.simulationPath = new SimulationPath(array[0]);
					}
					this.propertyName = (StaticString)array[1];
				}
			}

			public override object Evaluate(InterpreterContext context)
			{
				// Only the property name is looked up, so for "Owner:Health" a register called
				// "Health" is returned and the path part is not used.
				if (context.Contains((string)this.propertyName))
				{
					return context.Get((string)this.propertyName);
				}
				return this.Evaluate(context.SimulationObject);
			}

			/// <summary>
			/// Resolves the path from the given object and reads the property. FunctionLinkProperty
			/// calls this overload directly with the object stored in a register.
			/// </summary>
			public object Evaluate(SimulationObject context)
			{
				SimulationObject simulationObject = context;
				if (this.simulationPath != null)
				{
					simulationObject = this.simulationPath.GetFirstValidatedObject(simulationObject);
				}
				if (simulationObject != null)
				{
					int propertyIndex = simulationObject.GetPropertyIndex(this.propertyName);
					if (propertyIndex >= 0)
					{
						// A dirty property is refreshed before it is read, so the returned value
						// reflects its current inputs.
						if (simulationObject.IsPropertyDirty(propertyIndex))
						{
							simulationObject.PropertyRefresh(propertyIndex);
						}
						return simulationObject.Properties[propertyIndex].Value;
					}
				}
				// The warning names the starting object, not the one the path resolved to. The
				// null result becomes int 0 when Execute uses it as a binary operand.
				Diagnostics.LogWarning("Interpreter can't get the property {0} on simulation object {1}.", new object[]
				{
					this.propertyName,
					context.Name
				});
				return null;
			}
		}

		/// <summary>
		/// $PropertyFilteredCount(path:Prop;op;rhs) counts the objects reached along the path whose
		/// property compares true against rhs, for example "Units:Health;lt;10".
		/// </summary>
		public class FunctionPropertyFilteredCount : Function
		{
			/// <summary>
			/// Parses "path:Property" with the same ':' rules as FunctionProperty. GetValue
			/// resolves the path from the given object and yields 0 when no object is found.
			/// </summary>
			private class PathWithProperty
			{
				public StaticString PropertyName
				{
					get;
					private set;
				}

				public SimulationPath SimulationPath
				{
					get;
					private set;
				}

				public PathWithProperty(string token)
				{
					string[] array = token.Split(new char[] { ':' });
					if (array.Length == 1)
					{
						this.PropertyName = (StaticString)array[0];
					}
					else
					{
						if (!string.IsNullOrEmpty(array[0]))
						{
							this.SimulationPath = new SimulationPath(array[0]);
						}
						this.PropertyName = (StaticString)array[1];
					}
				}

				public float GetValue(SimulationObject context)
				{
					if (this.SimulationPath != null)
					{
						context = this.SimulationPath.GetFirstValidatedObject(context);
					}
					return (context != null) ? context.GetPropertyValue(this.PropertyName) : 0f;
				}
			}

			/// <summary>
			/// The left side of the comparison: its path selects which objects are visited, and its
			/// property is read on each of them.
			/// </summary>
			private Interpreter.FunctionPropertyFilteredCount.PathWithProperty pathWithProperty;

			/// <summary>
			/// Looked up in the operators table by the middle part of the argument.
			/// </summary>
			private Interpreter.Operator comparisonOperator;

			/// <summary>
			/// Either a float constant or a PathWithProperty that is read relative to each visited
			/// object.
			/// </summary>
			private object value;

			/// <summary>
			/// Shared between Evaluate and the navigator callback; reset at the start of every
			/// Evaluate and incremented by FoundFunction.
			/// </summary>
			private int count;

			public FunctionPropertyFilteredCount(string token)
			{
				// Exactly three ';' parts are expected: left side, operator name, right side.
				string[] array = token.Split(new char[] { ';' });
				Diagnostics.Assert(array.Length == 3);
				this.pathWithProperty = new Interpreter.FunctionPropertyFilteredCount.PathWithProperty(array[0]);
				// The operator must be a key in the operators table, such as "lt" or "ge"; any
				// other name throws here, when the expression is tokenized.
				if (!Interpreter.operators.ContainsKey((StaticString)array[1]))
				{
					throw new System.InvalidOperationException("The operator does not exists. Operator = " + array[1]);
				}
				this.comparisonOperator = Interpreter.operators[(StaticString)array[1]];
				float constant = 0f;
				// The right side is parsed with the invariant culture, so "10" or "2.5" becomes a
				// constant. Anything else, such as "MaxHealth" in "Health;lt;MaxHealth", is read
				// as another path and property.
				if (float.TryParse(array[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out constant))
				{
					this.value = constant;
				}
				else
				{
					Interpreter.FunctionPropertyFilteredCount.PathWithProperty pathWithProperty = new Interpreter.FunctionPropertyFilteredCount.PathWithProperty(array[2]);
					this.value = pathWithProperty;
				}
			}

			public override object Evaluate(InterpreterContext context)
			{
				this.count = 0;
				// FoundFunction is called for each object the navigator reaches while traversing
				// from the context object along the left side's path.
				SimulationPathNavigator simulationPathNavigator = new SimulationPathNavigator(new Func<SimulationObject, PathNavigator<SimulationObject>.Result>(this.FoundFunction), true);
				simulationPathNavigator.Traverse(context.SimulationObject, this.pathWithProperty.SimulationPath, 0);
				return this.count;
			}

			private PathNavigator<SimulationObject>.Result FoundFunction(SimulationObject simObject)
			{
				// Objects that lack the property are skipped and never counted.
				int propertyIndex = simObject.GetPropertyIndex(this.pathWithProperty.PropertyName);
				if (propertyIndex >= 0)
				{
					float propertyValue = simObject.GetPropertyValue(this.pathWithProperty.PropertyName);
					float comparedValue = 0f;
					if (this.value is float)
					{
						comparedValue = (float)this.value;
					}
					else if (this.value is Interpreter.FunctionPropertyFilteredCount.PathWithProperty)
					{
						Interpreter.FunctionPropertyFilteredCount.PathWithProperty pathWithProperty = this.value as Interpreter.FunctionPropertyFilteredCount.PathWithProperty;
						// A right-side path resolves from the visited object, so each object is
						// compared against its own value.
						comparedValue = pathWithProperty.GetValue(simObject);
					}
					object comparison = this.comparisonOperator(propertyValue, comparedValue);
					// Only a boolean true result counts; an arithmetic operator such as "+"
					// returns a float and never adds to the count.
					if (comparison is bool && (bool)comparison)
					{
						this.count++;
					}
				}
				// Continue is always returned, so the traversal is never stopped early.
				return PathNavigator<SimulationObject>.Result.Continue;
			}
		}

		/// <summary>
		/// $LinkProperty(var;path:Prop) reads a property on the SimulationObject held in the
		/// context register named var.
		/// </summary>
		public class FunctionLinkProperty : Function
		{
			private Interpreter.FunctionProperty functionProperty;

			private Interpreter.Variable variable;

			public FunctionLinkProperty(string token)
			{
				string[] array = token.Split(new char[] { ';' });
				// With any count other than two parts, both fields stay null and Evaluate yields
				// 0.
				if (array.Length != 2)
				{
					Diagnostics.LogWarning("The function 'LinkProperty' should have 2 parameter separate by ';'.", new object[0]);
					return;
				}
				this.variable = new Interpreter.Variable(array[0]);
				this.functionProperty = new Interpreter.FunctionProperty(array[1]);
			}

			public override object Evaluate(InterpreterContext context)
			{
				// Yields int 0 when parsing failed or the register is absent, and null when the
				// register holds something other than a SimulationObject.
				if (this.functionProperty == null || this.variable == null || !context.Contains(this.variable.Key))
				{
					return 0;
				}
				object obj = context.Get(this.variable.Key);
				if (obj is SimulationObject)
				{
					return this.functionProperty.Evaluate(obj as SimulationObject);
				}
				return null;
			}
		}

		/// <summary>
		/// Maps the name between '$' and '(' to its parser; it is public, so other code can
		/// register more escape names.
		/// </summary>
		public static Dictionary<StaticString, Interpreter.FunctionParser> Functions;

		/// <summary>
		/// Higher numbers bind tighter. Only InfixTransform reads this table, and a word missing
		/// from it is treated as an operand.
		/// </summary>
		private static Dictionary<StaticString, int> operatorsByPrecedence;

		/// <summary>
		/// Execute applies these; a StaticString that is not a key here is pushed as a plain value.
		/// </summary>
		private static Dictionary<StaticString, Interpreter.Operator> operators;

		/// <summary>
		/// Parenthesis tokens are StaticString instances compared with == during InfixTransform.
		/// </summary>
		private static StaticString leftParenthesis;

		private static StaticString rightParenthesis;

		private static object FunctionParserCount(string token)
		{
			return new Interpreter.FunctionCount(token);
		}

		private static object FunctionParserPath(string token)
		{
			return new Interpreter.FunctionPath(token);
		}

		private static object FunctionParserDescriptor(string token)
		{
			return new Interpreter.FunctionDescriptor(token);
		}

		private static object FunctionParserProperty(string token)
		{
			return new Interpreter.FunctionProperty(token);
		}

		private static object FunctionParserLinkProperty(string token)
		{
			return new Interpreter.FunctionLinkProperty(token);
		}

		private static object FunctionParserPropertyFilteredCount(string token)
		{
			return new Interpreter.FunctionPropertyFilteredCount(token);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so these names can be added only once; the
		/// static constructor makes that single call.
		/// </summary>
		private static void InitializeFunctions()
		{
			Interpreter.Functions.Add((StaticString)"Count", new Interpreter.FunctionParser(Interpreter.FunctionParserCount));
			Interpreter.Functions.Add((StaticString)"Path", new Interpreter.FunctionParser(Interpreter.FunctionParserPath));
			Interpreter.Functions.Add((StaticString)"Property", new Interpreter.FunctionParser(Interpreter.FunctionParserProperty));
			Interpreter.Functions.Add((StaticString)"Descriptor", new Interpreter.FunctionParser(Interpreter.FunctionParserDescriptor));
			Interpreter.Functions.Add((StaticString)"LinkProperty", new Interpreter.FunctionParser(Interpreter.FunctionParserLinkProperty));
			Interpreter.Functions.Add((StaticString)"PropertyFilteredCount", new Interpreter.FunctionParser(Interpreter.FunctionParserPropertyFilteredCount));
		}

		/// <summary>
		/// True when a '$' appears anywhere at or after startIndex.
		/// </summary>
		public static bool HasEscapeSequence(string expression, int startIndex)
		{
			return expression.IndexOf("$", startIndex) >= 0;
		}

		public static bool IsAlpha(char character)
		{
			return character >= 'a' && character <= 'z';
		}

		/// <summary>
		/// ASCII digits only; '.' and '-' are not digits, so "-3" tokenizes as the word "-"
		/// followed by "3".
		/// </summary>
		public static bool IsNumber(char character)
		{
			return character >= '0' && character <= '9';
		}

		public static bool IsEscapeSequence(char character)
		{
			return character == '$';
		}

		/// <summary>
		/// Runs a postfix array on a value stack and returns the value left on top.
		/// </summary>
		public static object Execute(object[] rpn, InterpreterContext context)
		{
			try
			{
				if (rpn == null)
				{
					throw new System.ArgumentNullException("rpn");
				}
				if (rpn.Length != 0)
				{
					Stack<object> stack = new Stack<object>();
					object obj = null;
					for (int i = 0; i < rpn.Length; i++)
					{
						obj = rpn[i];
						// A null entry throws, and the outer catch turns that into a false result.
						if (obj == null)
						{
							throw new System.InvalidOperationException();
						}
						// A StaticString found in the operators table is applied; one that is not
						// found falls through to the final else and is pushed as itself.
						if (obj is StaticString)
						{
							Interpreter.Operator @operator;
							StaticString key = obj as StaticString;
							Interpreter.operators.TryGetValue(key, out @operator);
							if (@operator != null)
							{
								// Delegate equality compares target and method, so a new delegate
								// to OperatorNot equals the stored one. "not" pops one value; with
								// an empty stack it reaches the binary branch and throws.
								if (@operator == new Interpreter.Operator(Interpreter.OperatorNot) && 1 <= stack.Count)
								{
									object left = stack.Pop();
									object right = @operator(null, left);
									stack.Push(right);
									continue;
								}
								if (2 <= stack.Count)
								{
									// The right operand is popped first because it was pushed
									// last: "8 3 -" computes 8 - 3 = 5.
									object right2 = stack.Pop();
									object left2 = stack.Pop();
									// A null operand, such as a missing property, is replaced with
									// int 0.
									right2 = (right2 ?? 0);
									left2 = (left2 ?? 0);
									try
									{
										object value = @operator(left2, right2);
										stack.Push(value);
									}
									catch (System.Exception ex)
									{
										Diagnostics.LogError("Interperter has encountered an error while parsing operation: '{1}' {2} '{3}': {0}\n", new object[]
										{
											ex.ToString(),
											left2,
											@operator.GetType(),
											right2
										});
									}
									continue;
								}
								// Fewer than two operands for a binary operator ends execution
								// with a false result.
								throw new System.InvalidOperationException("token = " + obj);
							}
						}
						if (obj is Interpreter.Function)
						{
							Interpreter.Function function = obj as Interpreter.Function;
							// Functions are evaluated here, at execution time, so they see the
							// current state of the context.
							stack.Push(function.Evaluate(context));
						}
						else if (obj is Interpreter.Variable)
						{
							Interpreter.Variable variable = obj as Interpreter.Variable;
							if (context.Contains(variable.Key))
							{
								stack.Push(context.Get(variable.Key));
							}
							else
							{
								// An unregistered variable pushes its key string as a value.
								stack.Push(variable.Key);
							}
						}
						else
						{
							// Number literals are still strings at this point; each operator
							// converts them with Convert.ChangeType.
							stack.Push(obj);
						}
					}
					// Only the top value is returned; the postfix array "1 2" returns 2.
					if (stack.Count != 0)
					{
						return stack.Pop();
					}
				}
			}
			catch (System.Exception ex2)
			{
				Diagnostics.LogError("Error while executing the rpn. Exception:\n{0}", new object[]
				{
					ex2.ToString()
				});
			}
			// False is also the result for empty input, an empty final stack and any caught
			// exception.
			return false;
		}

		/// <summary>
		/// Returns null when Tokenize failed.
		/// </summary>
		public static object[] InfixTransform(string expression)
		{
			object[] array = Interpreter.Tokenize(expression);
			if (array != null)
			{
				return Interpreter.InfixTransform(array);
			}
			return null;
		}

		/// <summary>
		/// Operands go straight to the output queue; operators wait on the stack until one that
		/// binds less tightly, a parenthesis or the end arrives. For "2+3*4" the output is 2 3 4 *
		/// +.
		/// </summary>
		public static object[] InfixTransform(object[] tokens)
		{
			Queue<object> queue = new Queue<object>();
			Stack<StaticString> stack = new Stack<StaticString>();
			try
			{
				object obj = null;
				for (int i = 0; i < tokens.Length; i++)
				{
					obj = tokens[i];
					// A plain string here is either a number literal or quoted text.
					if (obj is string || obj is Interpreter.Variable || obj is Interpreter.Function)
					{
						queue.Enqueue(obj);
					}
					else if (obj is StaticString)
					{
						StaticString staticString = obj as StaticString;
						if (Interpreter.operatorsByPrecedence.ContainsKey(staticString))
						{
							// The loop stops at '(' because parentheses are not in the precedence
							// table.
							while (stack.Count != 0 && Interpreter.operatorsByPrecedence.ContainsKey(stack.Peek()))
							{
								// Equal levels group left to right: "8-3-2" gives (8-3)-2 = 3, and
								// "2+3*4" gives 14. "^" and the prefix "not" pop only strictly
								// higher levels, so "2^3^2" is 2^(3^2) and "not not a" keeps its
								// operand.
								bool rightToLeft = staticString == (StaticString)"^" || staticString == (StaticString)"not";
								if (stack.Count <= 0 || Interpreter.operatorsByPrecedence[staticString] > Interpreter.operatorsByPrecedence[stack.Peek()] || (rightToLeft && Interpreter.operatorsByPrecedence[staticString] == Interpreter.operatorsByPrecedence[stack.Peek()]))
								{
									break;
								}
								StaticString staticString2 = stack.Pop();
								queue.Enqueue(staticString2);
							}
							stack.Push(staticString);
						}
						else if (staticString == Interpreter.leftParenthesis)
						{
							stack.Push(staticString);
						}
						else if (staticString == Interpreter.rightParenthesis)
						{
							// ')' moves operators to the output until the matching '(', which the
							// next Pop discards. An unmatched ')' empties the stack, the Pop
							// throws, and the catch returns null.
							while (stack.Count > 0 && stack.Peek() != Interpreter.leftParenthesis)
							{
								queue.Enqueue(stack.Pop());
							}
							stack.Pop();
						}
						else
						{
							// A word that is neither an operator nor a parenthesis becomes an
							// operand.
							queue.Enqueue(obj);
						}
					}
				}
				// Draining stops at a leftover '(' from an unclosed group, so operators below it
				// are not emitted.
				while (stack.Count > 0 && Interpreter.operatorsByPrecedence.ContainsKey(stack.Peek()))
				{
					queue.Enqueue(stack.Pop());
				}
				object[] array = new object[queue.Count];
				int index = 0;
				while (queue.Count > 0)
				{
					array[index] = queue.Dequeue();
					index++;
				}
				return array;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// index must point at '$'. For "$Property(Health)+1" at index 0: '(' is at 9 and ')' at
		/// 16, the key is "Property", the argument is "Health", and index becomes 17. The argument
		/// ends at the first ')' after '(', so nested parentheses are not supported; ';' and ':'
		/// pass through unchanged.
		/// </summary>
		public static object ParseEscapeSequence(string expression, ref int index)
		{
			int openIndex = expression.IndexOf('(', index);
			int closeIndex = expression.IndexOf(')', openIndex);
			string argument = expression.Substring(openIndex + 1, closeIndex - openIndex - 1);
			StaticString key = (StaticString)expression.Substring(index + 1, openIndex - index - 1);
			index = closeIndex + 1;
			if (Interpreter.Functions.ContainsKey(key))
			{
				return Interpreter.Functions[key](argument);
			}
			// An unregistered escape name gives a Variable keyed by the argument, so
			// "$Var(Target)" reads register "Target".
			return new Interpreter.Variable(argument);
		}

		/// <summary>
		/// Splits an expression into tokens in infix order; returns null if any step throws.
		/// </summary>
		public static object[] Tokenize(string expression)
		{
			if (expression == null)
			{
				throw new System.ArgumentNullException();
			}
			try
			{
				List<object> list = new List<object>();
				// Spaces and tabs are removed everywhere, including inside quotes, so "a b"
				// becomes "ab".
				expression = expression.Replace(" ", string.Empty);
				expression = expression.Replace("\t", string.Empty);
				int i = 0;
				while (i < expression.Length)
				{
					if (Interpreter.IsEscapeSequence(expression[i]))
					{
						list.Add(Interpreter.ParseEscapeSequence(expression, ref i));
					}
					else if (expression[i] == '(' || expression[i] == ')')
					{
						list.Add(new StaticString(expression.Substring(i++, 1)));
					}
					else
					{
						// Quoted text becomes a plain string operand; a missing closing quote
						// stops tokenizing and keeps the tokens found so far.
						if (expression[i] == '\'')
						{
							int closingQuote = expression.IndexOf('\'', i + 1);
							if (closingQuote == -1)
							{
								break;
							}
							list.Add(expression.Substring(i + 1, closingQuote - i - 1));
							i = closingQuote + 1;
						}
						else
						{
							// '!' is rewritten to the word "not".
							if (expression[i] == '!')
							{
								list.Add(new StaticString("not"));
								i++;
							}
							else
							{
								int start = i;
								// A number runs over digits, with '.' allowed after the first
								// character, and is kept as a string; "3.5.1" stays one token.
								if (Interpreter.IsNumber(expression[i]))
								{
									do
									{
										i++;
									}
									while (i < expression.Length && (Interpreter.IsNumber(expression[i]) || (i != start && expression[i] == '.')));
									list.Add(expression.Substring(start, i - start));
								}
								else
								{
									// A word runs until a digit or one of $ ( ) ' !, so operators
									// need one of those around them: "2+3" splits into "2", "+",
									// "3", but "x+y" is a single word and "1+-2" gives the word
									// "+-".
									do
									{
										i++;
									}
									while (i < expression.Length && (!Interpreter.IsNumber(expression[i]) && "$()'!".IndexOf(expression[i]) == -1));
									list.Add(new StaticString(expression.Substring(start, i - start)));
								}
							}
						}
					}
				}
				return list.ToArray();
			}
			catch (System.Exception ex)
			{
				Diagnostics.LogError("[OptimizedInterpreter2] Tokenize: Exception caught:" + ex.ToString(), new object[0]);
			}
			return null;
		}

		/// <summary>
		/// Nonzero numbers convert to true; strings must be "True" or "False", and other text makes
		/// Convert throw.
		/// </summary>
		private static object OperatorNot(object left, object right)
		{
			Diagnostics.Assert(left == null, "Unary operator can't have left operand", new object[0]);
			return !(bool)System.Convert.ChangeType(right, typeof(bool));
		}

		private static object OperatorAnd(object left, object right)
		{
			return (bool)System.Convert.ChangeType(left, typeof(bool)) && (bool)System.Convert.ChangeType(right, typeof(bool));
		}

		private static object OperatorOr(object left, object right)
		{
			return (bool)System.Convert.ChangeType(left, typeof(bool)) || (bool)System.Convert.ChangeType(right, typeof(bool));
		}

		/// <summary>
		/// a andnot b is a and (not b); ornot is a or (not b).
		/// </summary>
		private static object OperatorAndNot(object left, object right)
		{
			return Interpreter.OperatorAnd(left, Interpreter.OperatorNot(null, right));
		}

		private static object OperatorOrNot(object left, object right)
		{
			return Interpreter.OperatorOr(left, Interpreter.OperatorNot(null, right));
		}

		/// <summary>
		/// If either side is a float both are compared as floats, so "3" eq 3.0 is true. Otherwise,
		/// if either side is an int, both are compared as ints; two strings fall back to Equals, so
		/// 'abc' eq 'abc' is true.
		/// </summary>
		private static object OperatorEq(object left, object right)
		{
			if (left is float || right is float)
			{
				return (float)System.Convert.ChangeType(left, typeof(float)) == (float)System.Convert.ChangeType(right, typeof(float));
			}
			if (left is int || right is int)
			{
				return (int)System.Convert.ChangeType(left, typeof(int)) == (int)System.Convert.ChangeType(right, typeof(int));
			}
			return left.Equals(right);
		}

		/// <summary>
		/// Ordering comparisons always convert both sides to float.
		/// </summary>
		private static object OperatorGe(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) >= (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorGt(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) > (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorLe(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) <= (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorLt(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) < (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorNe(object left, object right)
		{
			if (left is float || right is float)
			{
				return (float)System.Convert.ChangeType(left, typeof(float)) != (float)System.Convert.ChangeType(right, typeof(float));
			}
			if (left is int || right is int)
			{
				return (int)System.Convert.ChangeType(left, typeof(int)) != (int)System.Convert.ChangeType(right, typeof(int));
			}
			return !left.Equals(right);
		}

		/// <summary>
		/// Arithmetic results are boxed floats; float division by zero gives infinity or NaN rather
		/// than an exception.
		/// </summary>
		private static object OperatorAdd(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) + (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorSub(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) - (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorMult(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) * (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorDiv(object left, object right)
		{
			return (float)System.Convert.ChangeType(left, typeof(float)) / (float)System.Convert.ChangeType(right, typeof(float));
		}

		private static object OperatorPow(object left, object right)
		{
			return UnityEngine.Mathf.Pow((float)System.Convert.ChangeType(left, typeof(float)), (float)System.Convert.ChangeType(right, typeof(float)));
		}

		/// <summary>
		/// min and max are infix binary operators: "3 min 5" yields 3.
		/// </summary>
		private static object OperatorMin(object left, object right)
		{
			return System.Math.Min((float)System.Convert.ChangeType(left, typeof(float)), (float)System.Convert.ChangeType(right, typeof(float)));
		}

		private static object OperatorMax(object left, object right)
		{
			return System.Math.Max((float)System.Convert.ChangeType(left, typeof(float)), (float)System.Convert.ChangeType(right, typeof(float)));
		}

		/// <summary>
		/// Levels: 5 for ^ * /, 4 for + -, 3 for min max eq ne not, 2 for gt ge lt le, 1 for or
		/// ornot, 0 for and andnot. "a or b and c" therefore groups as (a or b) and c, and "1 eq 1
		/// gt 0" groups as (1 eq 1) gt 0.
		/// </summary>
		static Interpreter()
		{
			Interpreter.Functions = new Dictionary<StaticString, Interpreter.FunctionParser>();
			Dictionary<StaticString, int> dictionary = new Dictionary<StaticString, int>();
			dictionary.Add((StaticString)"+", 4);
			dictionary.Add((StaticString)"-", 4);
			dictionary.Add((StaticString)"^", 5);
			dictionary.Add((StaticString)"*", 5);
			dictionary.Add((StaticString)"/", 5);
			dictionary.Add((StaticString)"min", 3);
			dictionary.Add((StaticString)"max", 3);
			dictionary.Add((StaticString)"gt", 2);
			dictionary.Add((StaticString)"ge", 2);
			dictionary.Add((StaticString)"lt", 2);
			dictionary.Add((StaticString)"le", 2);
			dictionary.Add((StaticString)"eq", 3);
			dictionary.Add((StaticString)"ne", 3);
			dictionary.Add((StaticString)"not", 3);
			dictionary.Add((StaticString)"andnot", 0);
			dictionary.Add((StaticString)"and", 0);
			dictionary.Add((StaticString)"or", 1);
			dictionary.Add((StaticString)"ornot", 1);
			Interpreter.operatorsByPrecedence = dictionary;
			Interpreter.operators = new Dictionary<StaticString, Interpreter.Operator>();
			Interpreter.leftParenthesis = new StaticString("(");
			Interpreter.rightParenthesis = new StaticString(")");
			// Every operator needs an entry in both tables: a word missing here is pushed as a
			// plain value by Execute, and a word missing from the precedence table is treated as
			// an operand by InfixTransform.
			Interpreter.operators.Add((StaticString)"not", new Interpreter.Operator(Interpreter.OperatorNot));
			Interpreter.operators.Add((StaticString)"and", new Interpreter.Operator(Interpreter.OperatorAnd));
			Interpreter.operators.Add((StaticString)"or", new Interpreter.Operator(Interpreter.OperatorOr));
			Interpreter.operators.Add((StaticString)"andnot", new Interpreter.Operator(Interpreter.OperatorAndNot));
			Interpreter.operators.Add((StaticString)"ornot", new Interpreter.Operator(Interpreter.OperatorOrNot));
			Interpreter.operators.Add((StaticString)"gt", new Interpreter.Operator(Interpreter.OperatorGt));
			Interpreter.operators.Add((StaticString)"ge", new Interpreter.Operator(Interpreter.OperatorGe));
			Interpreter.operators.Add((StaticString)"lt", new Interpreter.Operator(Interpreter.OperatorLt));
			Interpreter.operators.Add((StaticString)"le", new Interpreter.Operator(Interpreter.OperatorLe));
			Interpreter.operators.Add((StaticString)"eq", new Interpreter.Operator(Interpreter.OperatorEq));
			Interpreter.operators.Add((StaticString)"ne", new Interpreter.Operator(Interpreter.OperatorNe));
			Interpreter.operators.Add((StaticString)"+", new Interpreter.Operator(Interpreter.OperatorAdd));
			Interpreter.operators.Add((StaticString)"-", new Interpreter.Operator(Interpreter.OperatorSub));
			Interpreter.operators.Add((StaticString)"*", new Interpreter.Operator(Interpreter.OperatorMult));
			Interpreter.operators.Add((StaticString)"/", new Interpreter.Operator(Interpreter.OperatorDiv));
			Interpreter.operators.Add((StaticString)"^", new Interpreter.Operator(Interpreter.OperatorPow));
			Interpreter.operators.Add((StaticString)"min", new Interpreter.Operator(Interpreter.OperatorMin));
			Interpreter.operators.Add((StaticString)"max", new Interpreter.Operator(Interpreter.OperatorMax));
			Interpreter.InitializeFunctions();
		}
	}
}
