/*
 * Searches for devices by sending a control message to an address the user enters, on two ports,
 * then listening over UDP for replies for one second. The user must check the enable box and enter
 * an address that parses before Connect disables the inputs and starts the search. When the timer
 * ticks, the listener closes, a notice appears if nothing answered, and the window closes. Callers
 * then read the last reply from Data and the searched address from Address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace Holders
{
	/// <summary>
	/// Interaction logic for Installer.xaml
	/// </summary>
	public partial class DeviceSearchWindow : Window
	{
		private IPAddress groupIP;
		private UdpTransport listener;
		private IPEndPoint primaryEndPoint;
		private IPEndPoint secondaryEndPoint;
		/// <summary>
		/// Stays null until a reply with a message arrives, and the timer relies on that to tell
		/// that no device answered.
		/// </summary>
		private IList<Object> systems;
		private DispatcherTimer timer;

		public DeviceSearchWindow()
		{
			InitializeComponent();
		}

		public DeviceSearchWindow( Window parent ) : this()
		{
			WindowOwner.SetOwner( this, parent );

			// Loaded is not hooked in the designer, so no configuration or network code runs
			// there.
			if ( DesignerProperties.GetIsInDesignMode( this ) )
				return;

			Loaded += On_Loaded;
		}

		public IList<Object> Data
		{
			get { return systems; }
		}

		/// <summary>
		/// The address the search went to, where the devices in Data answered.
		/// </summary>
		public IPAddress Address
		{
			get { return groupIP; }
		}

		private void On_Loaded( object sender, RoutedEventArgs e )
		{
			ProfileBinding.Apply( this, AppConfig.Profile.Password );
			Fill_Form();
		}

		private void Fill_Form()
		{
			statusText.Text = Lookup( 16924 );
			enableCheckBox.Content = Lookup( 16928 );
			connectButton.Content = Lookup( 16932 );
			footerText.Text = Lookup( 16936 );
		}

		private static String Lookup( Int32 token )
		{
			// The token goes through KeyFactory to get an index into the configured text table.
			return VirtualControllerMap.Tables.Textos[KeyFactory.GetInt32( token )];
		}

		private void enableCheckBox_Click( object sender, RoutedEventArgs e )
		{
			addressGrid.Visibility = enableCheckBox.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
		}

		private Boolean Validate_Form()
		{
			var isValid = enableCheckBox.IsChecked == true;
			if ( isValid )
			{
				isValid = IPAddress.TryParse( addressTextBox.Text.Trim(), out groupIP );

				if ( !isValid )
				{
					DialogHelper.ShowInfo( this, Lookup( 16952 ) );
				}
			}

			return isValid;
		}

		private void connectButton_Click( object sender, RoutedEventArgs e )
		{
			// With the box unchecked, Connect closes the window without a search, so Data stays
			// null.
			if ( enableCheckBox.IsChecked != true )
			{
				Close();
				return;
			}

			if ( !Validate_Form() )
				return;

			Start_Discovery();
		}

		private void Start_Discovery()
		{
			// The inputs are never enabled again, because the window closes when the search ends.
			Set_Enabled( false );

			searchPanel.Visibility = Visibility.Visible;

			primaryEndPoint = new IPEndPoint( groupIP, KeyFactory.GetInt32( 16964 ) );
			secondaryEndPoint = new IPEndPoint( groupIP, KeyFactory.GetInt32( 16968 ) );

			listener = new UdpTransport( TransportType.Udp, IPAddress.Any, KeyFactory.GetInt32( 16976 ), false );
			listener.IsGroupIPAddressSpecified = false;

			listener.EntryReceived += Listener_OnReceive;

			// The listener is opened before the requests are sent, so replies arriving right away
			// are not missed.
			listener.Open();

			TransportRegistry.Socket = listener.Socket;

			var message = new ControlMessage( primaryEndPoint, Messages.Get( 44472 ), (MessageArguments)null );
			// Both endpoints share the address and differ only in port.
			message.Send( primaryEndPoint );
			message.Send( secondaryEndPoint );

			timer = new DispatcherTimer();

			timer.Interval = TimeSpan.FromMilliseconds( 1_000 );
			timer.Tick += new EventHandler( Timer_Tick );
			timer.Start();
		}

		private void Timer_Tick( Object sender, EventArgs e )
		{
			try
			{
				// Errors from stopping or closing are swallowed, so the window still reports and
				// closes.
				timer.Stop();
				timer = null;

				listener.Close();
			}
			catch ( Exception )
			{ }

			if ( systems == null )
			{
				// none responded
				DialogHelper.ShowInfo( this, Lookup( 16996 ) );
			}

			Close();
		}

		private void Listener_OnReceive( Object sender, EntryEventArgs e )
		{
			if ( e.Message != null )
			{
				// Each reply overwrites the previous one, so Data holds only the last reply's
				// data.
				systems = e.Message.Data;
			}
		}

		private void Set_Enabled( Boolean enabled )
		{
			enableCheckBox.IsEnabled = enabled;
			addressTextBox.IsEnabled = enabled;
			connectButton.IsEnabled = enabled;
		}
	}
}
