using Xunit;
namespace Dratavo.Tests { public class Smoke { [Fact] public void Runs() { Assert.Equal(2, 1 + 1); } } }
