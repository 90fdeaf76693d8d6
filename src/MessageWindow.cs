namespace Holders
{
public class MessageWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		
		private static int GWL_STYLE;
		private static int WS_SYSMENU;
		private ConfiguracionXR configuration;
		internal System.Windows.Controls.Label MessageLabel;
		internal System.Windows.Controls.Label DetailLabel;
		private bool contentLoaded;
		
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
		private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);
		
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);
		
		public MessageWindow(ConfiguracionXR configuration)
		{
			this.InitializeComponent();
			this.configuration = configuration;
			this.MessageLabel.Content = "";
			this.DetailLabel.Content = "";
			this.Loaded += new System.Windows.RoutedEventHandler(Window_Loaded);
		}
		
		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Title = AppConfig.Profile.Password;
			System.IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			SetWindowLong(handle, 
				KeyFactory.GetInt32(16880), 
				GetWindowLong
				(handle, KeyFactory.GetInt32(16884)
					) & KeyFactory.GetInt32(16888));
			System.Windows.Rect workArea = System.Windows.SystemParameters.WorkArea;
			if ((int)this.configuration.ModeloMezclador == 0)
			{
				this.Left = workArea.Right - this.Width;
				this.Top = workArea.Bottom - this.Height;
				return;
			}
			this.Left = workArea.Right - this.Width;
			this.Top = KeyFactory.GetDouble(16892);
		}

		internal void ShowMessage(ChannelSync message)
		{
			MessageWindow.MessageUpdate update = new MessageWindow.MessageUpdate();
			update.owner = this;
			update.message = message;
			this.Dispatcher.Invoke(new System.Action(update.UpdateLabels), new object[KeyFactory.GetInt32(16900)]);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this.contentLoaded)
			{
				return;
			}
			this.contentLoaded = KeyFactory.GetInt32(16904) != 0;
			System.Uri resourceLocator = new System.Uri(Messages.GetString(44393), (System.UriKind)KeyFactory.GetInt32(16908));
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}
		
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == KeyFactory.GetInt32(16912))
			{
				this.MessageLabel = (System.Windows.Controls.Label)target;
				return;
			}
			if (connectionId == KeyFactory.GetInt32(16916))
			{
				this.DetailLabel = (System.Windows.Controls.Label)target;
				return;
			}
			this.contentLoaded = KeyFactory.GetInt32(16920) != 0;
		}
		
		private sealed class MessageUpdate
		{
			public MessageWindow owner;
			public ChannelSync message;
			public MessageUpdate()
			{
			}
			internal void UpdateLabels()
			{
				this.owner.MessageLabel.Content = this.message.EffectName;

				this.owner.DetailLabel.Content = this.message.Detail;
			}
		}
	}
}
