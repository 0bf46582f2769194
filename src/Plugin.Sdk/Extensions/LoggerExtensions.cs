using Serilog;

namespace Plugin.Sdk.Extensions
{
	public static class LoggerExtensions
	{
		/// <summary>Marks the events so that a Sentry sink skips them.</summary>
		public static ILogger WithoutSentry(this ILogger logger)
		{
			// The mark is the property WithoutSentry set to true. Only a sink that filters on it
			// skips the event.
			return logger.ForContext("WithoutSentry", true);
		}
	}
}
