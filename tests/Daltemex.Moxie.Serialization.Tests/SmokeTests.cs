using Daltemex.Moxie.Serialization;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void NullSerializerServiceRefuses()
    {
        object result; string[] errors;
        Assert.False(new NullSerializerService().TrySerialize("x", typeof(string), out result, out errors, null));
    }
}
