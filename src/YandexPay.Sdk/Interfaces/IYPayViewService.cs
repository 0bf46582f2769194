/*
 * Lets the host application supply the confirm view; the example prints a console line instead.
 */
namespace YandexPay.Sdk.Interfaces
{
	public interface IYPayViewService
	{
		void ShowPaymentConfirmView();
	}
}
