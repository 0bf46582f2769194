/*
 * Int extensions for cache lifetimes, e.g. 1.Days() is one day and 30.Seconds() is 30 seconds.
 */
using System;

namespace Plugin.Sdk.Models.CacheOptions
{
	public static class CacheOptionsExtensions
	{
		public static TimeSpan Seconds(this int value) => TimeSpan.FromSeconds(value);

		public static TimeSpan Days(this int value) => TimeSpan.FromDays(value);
	}
}
