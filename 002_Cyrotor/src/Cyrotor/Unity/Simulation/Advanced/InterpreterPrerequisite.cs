using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation.Advanced
{
	/// <summary>
	/// Passes when the interpreter expression, e.g. "$Count(Room/Hero) ge 2", is true for the object;
	/// Inverted flips the result.
	/// </summary>
	public class InterpreterPrerequisite : Prerequisite
	{
		private string expression;

		private object[] rpn;

		[XmlText]
		public string XmlSerializableExpression
		{
			get
			{
				return this.expression;
			}
			set
			{
				this.expression = value;
				this.rpn = Interpreter.InfixTransform(value);
			}
		}

		public override bool Check(SimulationObject simulationObject)
		{
			return this.Check(new InterpreterContext(simulationObject));
		}

		public override bool Check(InterpreterContext context)
		{
			bool result = (bool)Convert.ChangeType(Interpreter.Execute(this.rpn, context), typeof(bool));
			return base.Inverted ? !result : result;
		}
	}
}
