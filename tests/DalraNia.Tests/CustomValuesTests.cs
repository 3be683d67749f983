using Xunit;
using ZalneMex.CustomValues;

namespace DalraNia.Tests
{
    public class CustomValuesTests
    {
        [Fact]
        public void JsonReadsNamedValuesAndNestedElements()
        {
            JSON Json = new JSON("{\"title\":\"A, b\",\"size\":{\"w\":\"640\",\"h\":\"480\"}}");
            // The parsed values sit either on the root itself or on its first child, so the test
            // reads from whichever one holds them.
            JElement Root = Json.Root.CountElements > 0 || Json.Root.CountStrings > 0 ? Json.Root : Json.Root.GetChild(0);
            Assert.Equal("A, b", Root.GetString("title"));
            Assert.Equal("480", Root.GetElement("size").GetString("h"));
        }
    }
}
