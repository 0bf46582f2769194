using System;
using Clients.LocalChanel.Infrastructure;
using Plugin.SailPlay.App.Models.Reiss;
using Plugin.SailPlay.App.Services;
using Xunit;

namespace Plugin.SailPlay.App.Tests
{
    public class ReissTests
    {
        [Fact]
        public void AChangedOrderReachesReissOnce()
        {
            var host = Given.Host();
            using (new SailPlayPlugin())
            {
                for (var i = 0; i < 3; i++) host.RaiseOrderChanged(host.Order(1).Id);
                Given.WaitFor(() => Given.Received("[reiss]").Length > 0);
                System.Threading.Thread.Sleep(500);
            }

            Assert.Equal("[reiss] {\"OrderNumber\":1,\"Items\":[{\"Name\":\"Latte\",\"Amount\":2.0,\"Sum\":360.0},{\"Name\":\"Croissant\"," +
                "\"Amount\":1.0,\"Sum\":150.0}],\"Sum\":510.0,\"GuestPhone\":\"79001234567\",\"Points\":25.0}", Assert.Single(Given.Received("[reiss]")));
        }

        [Fact]
        public void AnUnknownOrderIsLoggedToTheHost()
        {
            var host = Given.Host();
            PluginContext.IikoLogger = host;
            using (var service = new ReissClientService(new PipeClient(Given.Pipe), host))
            {
                service.SendOrder.OnNext(new RxOrderEvent { OrderId = Guid.NewGuid() });
                Given.WaitFor(() => host.Output.Contains("[log] [ERROR] Error sending order"));
            }
        }
    }
}
