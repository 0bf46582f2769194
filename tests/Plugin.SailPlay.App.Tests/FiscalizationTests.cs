using Plugin.SailPlay.App.Extensions.Order;
using Xunit;

namespace Plugin.SailPlay.App.Tests
{
    public class FiscalizationTests
    {
        [Fact]
        public void ClosedYandexPayOrdersAreSentOnceAndMarked()
        {
            var host = Given.Host(c => c.FiscalizeYandexPayment = true);
            using (new SailPlayPlugin())
            {
                Given.WaitFor(() => host.Order(1).GetExternalData<bool>("Fiscalized?") && host.Order(2).GetExternalData<bool>("Fiscalized?"));
            }

            var sent = Given.Received("[atol]");
            Assert.Equal(2, sent.Length);
            Assert.Contains(sent, x => x.Contains("-000000000001\",\"Order\":{\"Number\":\"1\"") && x.Contains("\"Email\":\"guest@example.com\"},\"Amount\":510.0,\"StoreDepartmentId\":\"7\"," +
                "\"VatGroups\":[{\"VatPercent\":20,\"Amount\":360.0,\"VatSum\":60.0},{\"VatPercent\":10,\"Amount\":150.0,\"VatSum\":13.64}]"));
            // without the SailPlay discount payment the item's discount is not taken off
            Assert.Contains(sent, x => x.Contains("\"Amount\":200.0,\"StoreDepartmentId\":\"7\",\"VatGroups\":[{\"VatPercent\":20,\"Amount\":200.0,\"VatSum\":33.33}]"));
            Assert.False(host.Order(3).GetExternalData<bool>("Fiscalized?"));
        }

        [Theory]
        [InlineData("/atol", "[atol] 409", true)]
        [InlineData("/none", "[404] /none/fiscalization/advance", false)]
        public void AConflictMarksTheOrderAndAnErrorLeavesItUnmarked(string connectorPath, string answer, bool marked)
        {
            var host = Given.Host(c => { c.FiscalizeYandexPayment = true; c.AtolConnectorUrl = Given.Url + connectorPath; });
            host.Orders.RemoveAll(x => x.Number == 1);
            Given.Servers.ExternalIds.Add($"ORDER-{host.Order(2).Id}");
            using (new SailPlayPlugin())
            {
                Given.WaitFor(() => Given.Received(answer).Length == 1);
            }

            Assert.Equal(marked, host.Order(2).GetExternalData<bool>("Fiscalized?"));
        }
    }
}
