namespace Holders
{
	internal class ProgressWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		private static int GWL_STYLE;
		private static int WS_SYSMENU;

		private VirtualControllerBase controller;
		private bool disableDeactivated;

		internal System.Windows.Controls.Grid RootGrid;
		internal System.Windows.Controls.Border ContentBorder;
		private bool contentLoaded;
		
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
		private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);
		internal ProgressWindow(VirtualControllerBase controller)
		{
			InitializeComponent();
			this.controller = controller;
			Loaded += new System.Windows.RoutedEventHandler(Window_Loaded);
			Activated += new System.EventHandler(Window_Activated);
			MouseDown += new System.Windows.Input.MouseButtonEventHandler(Window_MouseButtonDown);
			Deactivated += new System.EventHandler(Window_Deactivated);
		}
		
		private void Window_MouseButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.controller.ResetLastRouting();
		}
		
		/// <summary>
		/// Set before the controller makes the editor take the focus: while set, losing the focus
		/// does not switch following off.
		/// </summary>
		public bool DeshabilitarDeactivated
		{
			get
			{
				return this.disableDeactivated;
			}
			set
			{
				this.disableDeactivated = value;
			}
		}
		
		/// <summary>Takes the focus back once the editor has followed, and clears DeshabilitarDeactivated.</summary>
		internal void Reactivate()
		{
			this.Activate();
			this.DeshabilitarDeactivated = false;
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Title = 
			AppConfig.Profile.Password;
			System.IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			SetWindowLong(handle, KeyFactory.GetInt32(16816), 
                GetWindowLong(handle, KeyFactory.GetInt32(16820)) & KeyFactory.GetInt32(16824));
			System.Windows.Rect workArea = System.Windows.SystemParameters.WorkArea;
			if ((int)this.controller.MixerDevice.Modelo == 0)
			{
				this.Left = workArea.Right - 
                    this.Width;
				this.Top = workArea.Bottom - 
                    this.Height;
				return;
			}
			this.Left = workArea.Right - 
                this.Width;
			this.Top = 
				KeyFactory.GetDouble(16828);
		}
		
		private void Window_Activated(object sender, System.EventArgs e)
		{
			this.ContentBorder.Visibility = 
				(System.Windows.Visibility)
				KeyFactory.GetInt32(16836);
			this.RootGrid.Visibility = 
				(System.Windows.Visibility)
				KeyFactory.GetInt32(16840);
			this.controller.IsEnabled =
				KeyFactory.GetInt32(16844) != 0;
		}

		private void Window_Deactivated(object sender, System.EventArgs e)
		{
			if (this.DeshabilitarDeactivated)
			{
				return;
			}
			this.ContentBorder.Visibility = 
				(System.Windows.Visibility)
				KeyFactory.GetInt32(16848);
			this.RootGrid.Visibility = 
				(System.Windows.Visibility)
				KeyFactory.GetInt32(16852);
			this.controller.IsEnabled =
				KeyFactory.GetInt32(16856) != 0;
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this.contentLoaded)
			{
				return;
			}
			this.contentLoaded = 
				KeyFactory.GetInt32(16860) != 0;
			System.Uri resourceLocator = 
				new System.Uri
				(Messages.GetString(44268), (System.UriKind)
				KeyFactory.GetInt32(16864));
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}
		
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == KeyFactory.GetInt32(16868))
			{
				this.RootGrid = (
					System.Windows.Controls.Grid)target;
				return;
			}
			if (connectionId == KeyFactory.GetInt32(16872))
			{
				this.ContentBorder = 
					(System.Windows.Controls.Border)target;
				return;
			}
			this.contentLoaded = KeyFactory.GetInt32(16876) != 0;
		}
	}
}
