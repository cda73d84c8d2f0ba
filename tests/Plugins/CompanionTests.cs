using System;
using FenlaLia.Plugins.Companion;
using Xunit;

namespace Dratavo.Tests.Plugins
{
	public class CompanionTests
	{
		[Fact]
		public void DebuggingStartRefusesAnEmptyProcessName()
		{
			Assert.Throws<ArgumentNullException>(() => Debugging.Start(""));
		}
	}
}
