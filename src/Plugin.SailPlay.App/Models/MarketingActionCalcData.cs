/*
 * Stored on an order as JSON under the key MarketingActionCalcData; Points goes into the Reiss
 * message.
 */
namespace Plugin.SailPlay.App.Models
{
    public class MarketingActionCalcData
    {
        public decimal Points { get; set; }
    }
}
