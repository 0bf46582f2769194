/*
 * Pushed into SendOrder on each OrderChanged notification; it carries only the order id.
 */
using System;

namespace Plugin.SailPlay.App.Models.Reiss
{
    public class RxOrderEvent
    {
        public Guid OrderId { get; set; }
    }
}
