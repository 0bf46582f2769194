/*
 * Every 10 minutes, checks connectivity by pinging two hosts. Each failed check records its time,
 * and when a later check succeeds, every recorded time is logged as a warning and the list is
 * cleared. Outages are therefore reported only after the connection returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Awesome.Worker.Base;
using Serilog;

namespace Plugin.SailPlay.App.Workers
{
    public class InternetConnectionCheckWorker : BaseWorker
    {
        /// <summary>
        /// Grows by one entry per failed tick and is emptied on the first successful one.
        /// </summary>
        private readonly List<DateTime> _timeOfLostPings;

        public InternetConnectionCheckWorker() : base(nameof(InternetConnectionCheckWorker), TimeSpan.FromMinutes(10), Log.Logger)
        {
            _timeOfLostPings = new List<DateTime>();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                if (IsInternetAvailable())
                {
                    _timeOfLostPings.ForEach(item =>
                    {
                        Log.Warning("The Internet was not available at the time of the check: {TimeOfLostPing}", item);
                    });
                    _timeOfLostPings.Clear();
                }
                else
                {
                    _timeOfLostPings.Add(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        internal bool IsInternetAvailable()
        {
            string[] hosts =
            {
                    "www.google.com",
                    "www.sailplay.com"
            };

            // Any is lazy, so the second host is pinged only if the first one doesn't answer.
            return hosts.Select(IsHostAvailable).Any(item => item);
        }

        internal bool IsHostAvailable(string hostName)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // A reply with a status other than Success, such as a timeout, counts as
                    // unavailable. Only PingException, which also covers name resolution failures,
                    // is turned into false here; other exceptions reach the catch in Elapsed.
                    var reply = ping.Send(hostName);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }
    }
}
