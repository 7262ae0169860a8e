/*
 * Installs one process-wide crash handler that catches exceptions from the Windows Forms UI thread
 * and from the AppDomain's unhandled-exception event. Start creates the single shared instance,
 * whose constructor subscribes both events, and Stop disposes it, which unsubscribes them. Either
 * event leads to RecordCrash, which writes a report through ErrorReport, shows ErrorDisplay
 * modally and then exits the application.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Firefly.CrashReporting
{

	public class CrashHandler : IDisposable
	{
		private static CrashHandler _globalInstance;
		private bool disposed;

		public static void Start()
		{
			// A second Start keeps the existing instance, so the handlers are never subscribed
			// twice.
			if( _globalInstance == null )
			{
				_globalInstance = new CrashHandler();
			}
		}

		public static void Stop()
		{
			// Cleared, so a later Start installs the handlers again.
			if( _globalInstance != null )
			{
				_globalInstance.Dispose();
				_globalInstance = null;
			}
		}

		private CrashHandler()
		{
			Application.ThreadException += new ThreadExceptionEventHandler(ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);
		}

		void ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			RecordCrash( e.Exception );
		}

		void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// An ExceptionObject that is not an Exception becomes null here and is passed on as
			// null.
			RecordCrash( e.ExceptionObject as Exception );
		}

		private static void RecordCrash( Exception exception )
		{
			ErrorReport.CreateReport( exception );

			ErrorDisplay dlg = new ErrorDisplay();
			// ShowDialog blocks until the user closes the dialog, and the application exits
			// afterwards whichever button was used.
			dlg.ShowDialog();
			dlg.Dispose();
			Application.Exit();
		}

		public void Dispose()
		{
			Dispose( true );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( !disposed )
			{
				disposed = true;

				if( disposing )
				{
					// A new delegate removes the earlier one because delegates compare equal by
					// target and method.
					Application.ThreadException -= new ThreadExceptionEventHandler(ThreadException);
					AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(UnhandledException);

					GC.SuppressFinalize( this );
				}
			}
		}
		
		~CrashHandler()
		{
			Dispose( false );
		}
	}
}
