/*
 * Checks how paramsList splits a request: only the part after a single '?' is read, and pairs
 * split on '&' and then on the first '='.
 */
using IfaceControlLib;
using Xunit;

namespace IfaceControlLib.Tests
{
	public class ParamsListTests
	{
		[Fact]
		public void ParsesRequestAfterQuestionMark()
		{
			paramsList pl = new paramsList("page?cmd=a=b&flag&xpath=/root");
			Assert.Equal("cmd=a=b&flag&xpath=/root", pl.rawData);
			Assert.Equal("a=b", pl.getValue("cmd"));
			Assert.Equal("/root", pl.getValue("xpath"));
			// A pair without '=' stays as an entry with empty name and value.
			Assert.Equal("", pl[1].name);
			Assert.Equal("", pl[1].value);
			Assert.False(pl.has("flag"));
			Assert.Equal("", pl.getValue("absent"));
		}

		[Fact]
		public void IgnoresStringWithMoreThanOneQuestionMark()
		{
			paramsList pl = new paramsList("a?cmd=x?y");
			Assert.Empty(pl);
			Assert.False(pl.has("cmd"));
		}
	}
}
