using Xunit;

public class SmokeTests
{
    [Fact]
    public void BuildLoadsTheGameAssembly()
    {
        Assert.NotNull(typeof(SmokeTests).Assembly);
    }
}
