/*
 * Reiss channel contract: a subject that takes order-change events, plus starting the client and
 * sending an order message.
 */
using System.Reactive.Subjects;
using Plugin.SailPlay.App.Models.Reiss;

namespace Plugin.SailPlay.App.Interfaces
{
    public interface IReissClientService
    {
        ISubject<RxOrderEvent> SendOrder { get; }

        void StartClient();

        void SendMessage(ReissOrderHandler message);
    }
}
