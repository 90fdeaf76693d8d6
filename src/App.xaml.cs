/*
 * Starts the application by showing a splash screen, initializing configuration and allowing only
 * one running instance through a named mutex. It then checks the connection settings and opens
 * either the main stage window or a conflict window that lists the conflicts.
 */
using System;
using System.Threading;
using System.Windows;

namespace Holders
{
	public class App : Application
	{
		/// <summary>
		/// Kept in a static field so the mutex stays referenced for the life of the process.
		/// </summary>
		private static Mutex mutex = null;
		private static String mutexName = Messages.Get( 44073 );

		protected override void OnStartup( StartupEventArgs e )
		{
			base.OnStartup( e );

			var settings = EvbeRo.Properties.Settings.Default;

			AppConfig.Initialize( settings, new VirtualControllerMap(), new Type[] { typeof( ConfiguracionXR ), typeof( MidiControllerSettings ) } );

			mutex = new Mutex( false, mutexName, out var isNewInstance );

			// When another process already holds a mutex of this name, this instance shows a
			// message and shuts down instead of opening any window.
			if ( !isNewInstance )
			{
				var message = Messages.Get( 44566 );
				// The message text depends on the saved startup option.
				if ( settings.StartupOptions == Messages.Get( 14204 ) )
				{
					message = Messages.Get( 44637 );
				}

				MessageBox.Show( message, DialogHelper.Caption, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None );

				Current.Shutdown();

				return;
			}

			var status = AppConfig.ConnectionSettings.Check( out var conflicts );

			// Both Success and NoConflicts open the stage window, and any other status shows the
			// conflicts instead.
			if ( status == StatusCode.Success || status == StatusCode.NoConflicts )
			{
				new StageWindow().Show();
				return;
			}

			new ConflictWindow( conflicts ).Show();
		}

		[STAThread]
		public static void Main()
		{
			var splashScreen = new SplashScreen( Messages.Get( 44704 ) );
			// Passing true closes the splash screen automatically once the application has loaded.
			splashScreen.Show( true );
			new App().Run();
		}
	}
}
