namespace Plugin.SailPlay.App.Models
{
    /// <summary>The SailPlay guest checked in on the order.</summary>
    public class CheckinData
    {
        public string Phone { get; set; }
    }
}
