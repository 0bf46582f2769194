namespace Plugin.SailPlay.App.Models
{
    /// <summary>What SailPlay's marketing actions calculated for the order.</summary>
    public class MarketingActionCalcData
    {
        public decimal Points { get; set; }
    }
}
