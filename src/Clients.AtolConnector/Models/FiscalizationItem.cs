/*
 * One fiscal line; Amount is the sum after discount, e.g. Sum 100 and Discount 15 give 85.
 */
namespace Clients.AtolConnector.Models
{
	public class FiscalizationItem
	{
		public decimal Sum { get; set; }

		public decimal Discount { get; set; }

		public decimal? VatPercent { get; set; }

		public decimal Amount => Sum - Discount;
	}
}
