// Stand-in for iikoFront's plug-in API (Resto.Front.Api): what the cashier is shown.
namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);
    }
}
