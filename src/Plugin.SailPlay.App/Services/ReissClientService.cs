/*
 * Sends orders to a local pipe client. Order events pushed into SendOrder are throttled per order,
 * the order is read again and turned into a message, and the message goes out through the pipe
 * client. The constructor wires this pipeline and then starts the client. Dispose ends the
 * subscription. SendMessage is a separate path that sends a ready-made message with no lookup or
 * throttling.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Clients.LocalChanel.Infrastructure;
using Clients.LocalChanel.Interfaces;
using Plugin.SailPlay.App.Extensions.Order.Reiss;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Interfaces;
using Plugin.SailPlay.App.Models.Reiss;
using Resto.Front.Api;
using ReactiveUI;

namespace Plugin.SailPlay.App.Services
{
    public class ReissClientService : IReissClientService, IDisposable
    {
        /// <summary>
        /// Holds the SendOrder subscription; disposing it stops order sending.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private const int VerboseDefaultValue = 1;

        private readonly IPipeClient _client;
        private readonly ILog _logger;
        private readonly IOperationService _operationService;

        /// <summary>
        /// The pipeline is subscribed to the subject created in the constructor, so a subject
        /// assigned here later is not listened to.
        /// </summary>
        public ISubject<RxOrderEvent> SendOrder { get; set; }

        public ReissClientService(IPipeClient client, IOperationService operationService)
        {
            _client = client;
            _logger = PluginContext.IikoLogger;
            _operationService = operationService;
            
            SendOrder = new Subject<RxOrderEvent>();
            // Throttling runs per OrderId: events for one order that come within 200 ms collapse
            // to the last one. For example, events at 0, 100 and 150 ms lead to one send about 200
            // ms after the third, and other orders are not delayed.
            SendOrder
                .WhereNotNull()
                .GroupBy(x => x.OrderId)
                .SelectMany(x => x.Throttle(TimeSpan.FromMilliseconds(200)))
                .Subscribe(SendOrderHandler).DisposeWith(_disposables);
            
            StartClient();
        }

        private void SendOrderHandler(RxOrderEvent orderEventHandle)
        {
            try
            {
                // The order is read again at send time, so the message reflects the order's latest
                // state and not the event. A missing order raises an exception, which is caught
                // below.
                var order = _operationService.TryGetOrderById(orderEventHandle.OrderId);
                if(order is null) throw new Exception("Order not found");
                var checkinData = order.GetCheckinData();
                var message = order.GetOrderForReiss(checkinData, order.GetMarketingActionCalcData());
                _client.SendMessage(message);
            }
            catch (Exception e )
            {
                // Failures are only logged, so one bad order doesn't end the subscription for
                // later events.
                _logger?.InfoFormat("[ERROR] Error sending order", e);
            }
        }

        public void StartClient()
        {
            _client.StartClient();
        }

        public void SendMessage(ReissOrderHandler message)
        {
            Observable.StartAsync(async () =>
            {
                _client.SendMessage(message);
            });
        }

        public void Dispose()
        {
            _disposables?.Dispose();
        }
    }
}
