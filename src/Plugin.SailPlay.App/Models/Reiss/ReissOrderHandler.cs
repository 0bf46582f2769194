/*
 * Order message built by GetOrderForReiss: lines with their discounted sums, the total, and phone
 * and points, which may be null.
 */
using System.Collections.Generic;

namespace Plugin.SailPlay.App.Models.Reiss
{
    public class ReissOrderHandler
    {
        public int OrderNumber { get; set; }

        public List<ReissOrderItem> Items { get; set; }

        public decimal Sum { get; set; }

        public string GuestPhone { get; set; }

        public decimal? Points { get; set; }
    }

    public class ReissOrderItem
    {
        public string Name { get; set; }

        public decimal Amount { get; set; }

        public decimal Sum { get; set; }
    }
}
