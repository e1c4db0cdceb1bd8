using Xunit;

namespace SOLNOTEC.Tests
{
    public class BuildTests
    {
        [Fact]
        public void Builds() { Assert.Equal("5", al.mb(5)); }
    }
}
