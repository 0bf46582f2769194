/*
 * Runs the subclass's Elapsed on a thread-pool timer, first at once and then every period, logging
 * its exceptions instead of rethrowing them. Run and Dispose lock the same instance, so Dispose
 * waits for a running Elapsed, and the disposed flag stops any tick that fires later.
 */
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
	public abstract class BaseWorker : IDisposable
	{
		private readonly string _name;
		private readonly TimeSpan _period;
		private Timer _timer;
		private bool _disposed;

		protected ILogger Logger { get; }

		protected BaseWorker(string name, TimeSpan period, ILogger logger)
		{
			_name = name;
			_period = period;
			Logger = logger;
		}

		public abstract void Elapsed();

		public void Start()
		{
			_timer = new Timer(_ => Run(), null, TimeSpan.Zero, _period);
		}

		private void Run()
		{
			// TryEnter does not wait, so a tick that fires while the previous Elapsed still runs
			// is dropped, not queued.
			if (!Monitor.TryEnter(this))
			{
				return;
			}

			try
			{
				if (_disposed)
				{
					return;
				}

				Logger.Information("Worker {Name} elapsed", _name);
				Elapsed();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Worker {Name} failed", _name);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>Waits for a running Elapsed to end; none runs after.</summary>
		public void Dispose()
		{
			lock (this)
			{
				_disposed = true;
				_timer?.Dispose();
			}
		}
	}
}
