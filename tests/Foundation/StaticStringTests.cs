/*
 * Checks StaticString: equal text built at run time or from a literal compares equal, shares a
 * hash and converts back to the text. Ordering follows the text, and null or empty text equals
 * StaticString.Empty.
 */
using Cyrotor;
using Xunit;

namespace Tests
{
	public class StaticStringTests
	{
		[Fact]
		public void SameTextSharesOneHandle()
		{
			// Built by concatenation so that its text is a different string object from b's
			// literal.
			var a = new StaticString("Hero_" + 1);
			var b = new StaticString("Hero_1");
			Assert.True(a == b);
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			Assert.NotEqual(a, new StaticString("Hero_2"));
			Assert.True(new StaticString("Alpha").CompareTo(new StaticString("Beta")) < 0);
			Assert.Equal("Hero_1", (string)a);
		}

		[Fact]
		public void NullOrEmptyTextIsEmpty()
		{
			Assert.True(new StaticString((string)null) == StaticString.Empty);
			Assert.True(new StaticString(string.Empty) == StaticString.Empty);
			Assert.True(StaticString.IsNullOrEmpty(null));
			Assert.True(StaticString.IsNullOrEmpty(new StaticString("")));
			Assert.False(StaticString.IsNullOrEmpty(new StaticString("x")));
		}
	}
}
