using System;
using WebInterface;
using Xunit;

public class GuidTextConverterTests
{
    [Fact]
    public void DecodeGivesBackTheEncodedGuidAndEmptyForOtherLengths()
    {
        string guid = Guid.NewGuid().ToString();

        Assert.Equal(guid, GuidTextConverter.Decode(GuidTextConverter.Encode(guid)));
        // Sixteen bytes make a GUID, so fifteen must decode to empty.
        Assert.Equal("", GuidTextConverter.Decode(Convert.ToBase64String(new byte[15])));
    }
}
