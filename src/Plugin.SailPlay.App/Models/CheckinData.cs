/*
 * Stored on an order as JSON under the key CheckinData; the phone is the guest's.
 */
namespace Plugin.SailPlay.App.Models
{
    public class CheckinData
    {
        public string Phone { get; set; }
    }
}
