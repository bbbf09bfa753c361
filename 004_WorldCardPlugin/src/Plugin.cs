using System;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using Act.UI;
using Act.UI.Core;
using Act.Framework;
using Act.UI.Designer.Layout;
using Act.UI.LayoutDesigner;

namespace WorldCard.Plugin
{
	/// <summary>
	///	 Plugin Class
	/// </summary>
	public class Plugin : IPlugin
	{
		// const declarations
		private const string CONNECTED_MENU				= "Connected Menus";
		private const string CONTACT_DETAIL_TOOLBAR		= "Contact Detail Toolbar";
		private const string CONTACT_LIST_TOOLBAR		= "Contact List Toolbar";
		private const string ACT2010_TOOLBAR			= "ACT! Toolbar";
		private const string m_URN						= "act-ui://com.act/application/menu/tools/launchwc"; 
		private const string m_Text						= "Scan Business Cards";
		private const string m_ToolTip					= "Scan Business Cards";
		private	const string m_CompanyName				= "Sollano";
		private const string m_ProductName				= "WorldCard";
		// private member fields
		private ActApplication m_ActApplication			= null;
		private System.Drawing.Icon m_Icon				= null;
		private ISWin32API m_Win32API					= null;
		private string m_WorldCardPath					= null;
		private bool	bFirstLoaded					= false;

		public Plugin()
		{
			m_Win32API = new ISWin32API();
			// The subscription is made in the constructor, so refresh signals are delivered as
			// soon as the hidden window exists.
			m_Win32API.ACTRefreshLoadedViews += new Event_ACTRefreshViews(m_Win32API_ACTRefreshLoadedViews);
		}

		/// <summary>
		/// Called when the plugin is loaded.
		/// </summary>
		/// <param name="in_ActApplication"></param>
		public void OnLoad( ActApplication in_ActApplication )
		{
			// If the icon resource is missing, m_Icon stays null and every item is added as text
			// only.
			try
			{
			   // Set the icon property of the plugin.
			   m_Icon = Resources.WorldCard_Logo;
			}

			catch
			{
			   // No icon to set.
			   m_Icon = null;
			}

			m_ActApplication = in_ActApplication;
			in_ActApplication.AfterLogon += new EventHandler(AfterLogon);
			in_ActApplication.BeforeLogoff += new EventHandler(BeforeLogoff);
			in_ActApplication.ViewLoaded += new ViewEventHandler(in_ActApplication_ViewLoaded);
			in_ActApplication.CurrentViewChanged += new EventHandler(SwitchView);
		}

		private void in_ActApplication_ViewLoaded(object sender, ViewEventArgs e)
		{
			// Only the first load of the contact detail view switches the layout. Later loads
			// leave the user's choice alone until the command is clicked again.
			if( !bFirstLoaded && 
				(m_ActApplication.CurrentViewName.CompareTo("Act.UI.IContactDetailView") == 0) 
				)
			{
				ChangeLayout();
				bFirstLoaded = true;
			}
		}

		/// <summary>
		/// Plugin unloaded when ACT! Exit
		/// </summary>
		public void OnUnLoad()
		{
		   // m_Icon is the only resource this plugin disposes here.
		   if ( m_Icon != null )
		   {
			  m_Icon.Dispose();
		   }
		}
		/// <summary>
		/// Before User Logout, Remove the Menu item and toolbar button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BeforeLogoff(object sender, EventArgs e)
		{
			// Each call revokes the same URN command, so revoking more than once must be
			// tolerated.
			RemoveMenuItem( m_URN ); 
			RemoveToolbarItem( CONTACT_DETAIL_TOOLBAR, m_URN );
			RemoveToolbarItem( CONTACT_LIST_TOOLBAR, m_URN );
		}

		/// <summary>
		/// Workaround to fix the problem when Adresses view is closed, our toolbar is missing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SwitchView(object sender, EventArgs e)
		{
		   // If there are no toolbars to place on the menu, then exit.
		   CommandBar[] commandBars = m_ActApplication.CurrentView.GetCommandBarCollection();

		   // A view without command bars gives no place to add the button.
		   if ( commandBars == null )
		   {
			  return;
		   }

		   for (int i = 0; i < commandBars.GetLength(0); i++)
		   {
			  if(commandBars[i] != null)
			  {
				 CommandHandler handler = new CommandHandler(CommandBarControl_Click);

				 // Add the command to the Tools menu.
				 if (MenuItemExists( m_URN ) )
				 {
					RemoveMenuItem(m_URN);
				 }
				 AddMenuItem( m_URN, m_Text, m_ToolTip, handler ); 

				 switch ( commandBars[i].Name )
				 {
				 case CONTACT_DETAIL_TOOLBAR:
					handler = new CommandHandler(CommandBarControl_Click);
					// continue skips to the next command bar and passes over the break below.
					if( ToolbarItemExists(CONTACT_DETAIL_TOOLBAR, m_URN) )
					{
					   // Button already added, done with this loop.
					   continue;
					}
					else
					{
					   // Button never added, add it.
					   AddToolbarItem( CONTACT_DETAIL_TOOLBAR, m_URN, m_Text, m_ToolTip, handler );
					}

					break;

				 case CONTACT_LIST_TOOLBAR:
					if (MenuItemExists( m_URN ) )
					{
					   RemoveMenuItem(m_URN);
					}
					AddMenuItem( m_URN, m_Text, m_ToolTip, handler );
					if( !ToolbarItemExists(CONTACT_LIST_TOOLBAR, m_URN) )
					{
					   AddToolbarItem( CONTACT_LIST_TOOLBAR, m_URN, m_Text, m_ToolTip, handler );
					}
					break;

				 default:
					break;
				 }
			  }
		   }
		}

		/// <summary>
		/// After User Logon, add the Menu item and toolbar button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AfterLogon(object sender, EventArgs e)
		{
		   CommandHandler handler = new CommandHandler(CommandBarControl_Click);

		   // Add the command to the Tools menu.
		   if (MenuItemExists( m_URN ) )
		   {
			  RemoveMenuItem(m_URN);
		   }
		   // The menu and both toolbars share one URN and handler. Removing before adding keeps a
		   // repeated logon from leaving duplicate items.
		   AddMenuItem( m_URN, m_Text, m_ToolTip, handler ); 

		   // Add the command to the Contact Detail Toolbar.
		   if (ToolbarItemExists(CONTACT_DETAIL_TOOLBAR, m_URN) )
		   {
			  // RemoveToolbarItem revokes the shared URN command, including the one AddMenuItem
			  // just registered. The AddToolbarItem that follows registers it again, so every
			  // remove here must be followed by an add.
			  RemoveToolbarItem(CONTACT_DETAIL_TOOLBAR, m_URN);
		   }
		   AddToolbarItem( CONTACT_DETAIL_TOOLBAR, m_URN, m_Text, m_ToolTip, handler );

		   // Add the command to the Contact List Toolbar.
		   if (ToolbarItemExists(CONTACT_LIST_TOOLBAR, m_URN) )
		   {
			  RemoveToolbarItem(CONTACT_LIST_TOOLBAR, m_URN);
		   }
		   AddToolbarItem( CONTACT_LIST_TOOLBAR, m_URN, m_Text, m_ToolTip, handler );

		   // Register for changes to the locks
		   m_ActApplication.ActFramework.Database.BeforeDatabaseLock += new Act.Framework.Database.DatabaseLockHandler(BeforeDatabaseLock);
		}

		private void BeforeDatabaseLock( object sender, Act.Framework.Database.DatabaseLockInformation databaseLockInformation )
		{
		}

		/// <summary>
		/// The layout is switched before the scan signal is posted, so the detail view is already
		/// in the scanning layout when results arrive.
		/// </summary>
		private void CommandBarControl_Click( string Text )
		{
		   string sErrorMessage =  "Could not find Scan Manager. Please launch Scan Manager.";
		   string sTitle = m_CompanyName + " " + m_ProductName;

		   // Change the layout of the Address/Detail view.
		   ChangeLayout();

		   // Get the handle to the current address detail view and pass it to Scan Manager
		   m_Win32API.LaunchWCExpress(((Control)m_ActApplication).Handle, sTitle, sErrorMessage);
		}

		private void m_Win32API_ACTRefreshLoadedViews()
		{
		   // This runs from WndProc on the thread that created the hidden window.
		   m_ActApplication.RefreshLoadedViews();
		}

		private void AddMenuItem( string in_URN, string in_Text, string in_ToolTip, CommandHandler in_Handler )
		{
		   // Add the menu item.
		   CommandBarButton menuItem = null;

		   // Without an icon, the item is shown as text so it still has a visible label.
		   if (m_Icon == null)
		   {
				menuItem = new CommandBarButton(
				in_Text,				// Text
				in_ToolTip,				// ToolTip
				null,					// Help
				in_URN,					// URN
				m_Icon,					// Icon
				CommandBarControl.ItemDisplayStyle.Text,	// Display
				true					// Visible
				);
		   }
		   else
		   {
				menuItem = new CommandBarButton(
				in_Text,				// Text
				in_ToolTip,				// ToolTip
				null,					// Help
				in_URN,					// URN
				m_Icon,					// Icon
				CommandBarControl.ItemDisplayStyle.Picture,	// Display
				true					// Visible
				);
		   }

		   if (menuItem != null)
		   {
			  // The menu item is added under the node found at the parent URN in the connected
			  // menus.
			  CommandBarControl ourMenu =
				 m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].ControlCollection[GetParentControlURN( in_URN )];

			  // Register the code to call when this control raised its Click event
			  m_ActApplication.RegisterCommand( in_URN, new CommandHandler( in_Handler.Invoke ), RegisterType.Handler );

			  // Add the item to the Tools menu
			  ourMenu.AddSubItem( menuItem );
		   }
		}

		private bool MenuItemExists( string in_URN )
		{
		   if (m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].ControlCollection[in_URN] == null)
		   {
			  return false;
		   }
		   else
		   {
			  return true; 
		   }
		}

		private string GetParentControlURN( string in_URN )
		{
		   return in_URN.Substring( 0, in_URN.LastIndexOf( "/" ) );
		}

		private void RemoveMenuItem( string in_URN )
		{
		   // Revoke our menu item from the handler
		   m_ActApplication.RevokeCommand( in_URN );

		   // Now remove our menu item
		   CommandBarControl ourMenuItem =
			  m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].ControlCollection[in_URN];

		   m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].ControlCollection[GetParentControlURN( in_URN )].RemoveSubItem( ourMenuItem );
		}

		private void AddToolbarItem( string in_ToolbarName, string in_URN, string in_Text, string in_ToolTip, CommandHandler in_Handler )
		{
		   // Add the toolbar button.
		   CommandBarButton toolbarButton = null;
		   // Toolbar buttons use Icon style when an icon exists, and Text style otherwise.
		   if (m_Icon == null)
		   {
				toolbarButton = new CommandBarButton(
				in_Text,				// Text
				in_ToolTip,				// ToolTip
				null,					// Help
				in_URN,					// URN
				m_Icon,					// Icon
				CommandBarControl.ItemDisplayStyle.Text,	// Display
				true					// Visible
				);
		   }
		   else
		   {
				toolbarButton = new CommandBarButton(
				in_Text,				// Text
				in_ToolTip,				// ToolTip
				null,					// Help
				in_URN,					// URN
				m_Icon,					// Icon
				CommandBarControl.ItemDisplayStyle.Icon,	// Display
				true					// Visible
				);
		   }

		   try
		   {
			  if (toolbarButton != null)
			  {
				 // Register the code to call when this control raised its Click event.
				 m_ActApplication.RegisterCommand( in_URN, new CommandHandler( in_Handler.Invoke ), RegisterType.Handler );

				 // Add the button to the toolbar.
				 m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection.Add( toolbarButton );
			  }
		   }
		   catch( Exception )
		   {
		   }
		}

		private bool ToolbarItemExists( string in_ToolbarName, string in_URN )
		{
		   // Controls are looked up by URN, not by caption.
		   return m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection.Contains( in_URN );
		}

		private void RemoveToolbarItemFromView( IView view, string in_ToolbarName, string in_URN )
		{
		   try
		   {
			  CommandBarControl ourToolbarButton =
					  m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection[in_URN];

					  m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection.Remove( ourToolbarButton );
		   }
		   catch
		   {
		   }
		}

		private void RemoveToolbarItem( string in_ToolbarName, string in_URN )
		{
		   try
		   {
			  // Revoke our toolbar button from the handler
			  m_ActApplication.RevokeCommand( in_URN );

			  // Now remove our toolbar button
			  CommandBarControl ourToolbarButton =
				 m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection[in_URN];

			  m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection.Remove( ourToolbarButton );
		   }
		   catch( Exception )
		   {
		   }
		}

		private string GetPathFromRegistry()
		{
			RegistryKey subKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WorldCard60\\Main");
			// A missing key gives an empty path instead of null.
			if(subKey == null) return string.Empty;
			try
			{
				// Registry value names are not case-sensitive, so "PATH" reads the same value as
				// "Path". A value that is not a string fails the cast and yields an empty string.
				return (string)subKey.GetValue("Path".ToUpper(), string.Empty);
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// change layout automatically when selete Plug-in Tab and back.
		/// </summary>
		private void ChangeLayout()
		{
		   UILayoutDesignerManager layoutDesigner = m_ActApplication.UILayoutDesignerManager;

		   // A layout matches when its file name, without the extension, ends with m_ProductName
		   // in any case. If the current layout already matches, nothing changes. If none matches,
		   // the current layout stays. Otherwise the first match found is applied.
		   if (!Path.GetFileNameWithoutExtension(layoutDesigner.GetCurrentLayout(LayoutType.Detail).fileName).EndsWith(m_ProductName, StringComparison.CurrentCultureIgnoreCase))
		   {
			  LayoutFileInfo[] layouts = layoutDesigner.GetAvailableLayouts(LayoutType.Detail);
			  foreach (LayoutFileInfo layout in layouts)
			  {
				 string targetLayout = layout.fileName;

				 if (Path.GetFileNameWithoutExtension(targetLayout).EndsWith(m_ProductName, StringComparison.CurrentCultureIgnoreCase))
				 {
					layoutDesigner.SetCurrentLayout(layout);
					break;
				 }
			  }
		   }
		}
	}

	/// <summary>
	/// Raised when ACT! should refresh its loaded views.
	/// </summary>
	public delegate void Event_ACTRefreshViews();
	internal class ISWin32API : NativeWindow, IDisposable
	{
		#region Class Constant and Member

		private	const string			PLUGIN_CAPTION			= "WCExpressPlugin";
		private	const string			WCEXPRESS_WINDOW_NAME		= "WCExpressWnd";
		private const string			WCEXPRESS_EXE			= "WCExpress.exe";
		private const string			MSG_SCAN_TO_ACT			= "WCExpressScanToACT";
		private const string			MSG_ACT_REFRESH_LOADED_VIEWS	= "ACTRefreshLoadedViews";
		private		bool				m_Disposed				= false;
		/// <summary>
		/// Zero means "not yet registered". RegisterWindowMessage also returns 0 on failure, so a
		/// failed registration is retried on the next access.
		/// </summary>
		private		uint				m_MSGID_SCAN_TO_ACT		= 0;
		private		uint				m_MSGID_ACT_REFRESH_LOADED_VIEWS= 0;

		[System.Runtime.InteropServices.DllImport("user32.dll")]
			private static extern UInt32 RegisterWindowMessage( 
			String lpString);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
			private static extern IntPtr FindWindow(	
			String lpClassName, 
			String lpWindowName
			);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
			private static extern Int32 PostMessage(	
			IntPtr hWnd, 
			UInt32 Msg,
			IntPtr wParam,
			IntPtr lParam
			);

		public event Event_ACTRefreshViews ACTRefreshLoadedViews;

		protected override void WndProc(ref Message m)
		{
			// Every message, whether it matched or not, is still passed to base.WndProc.
			if (m.Msg == this.MSGID_ACT_REFRESH_LOADED_VIEWS)
			{
				if(ACTRefreshLoadedViews != null)
					ACTRefreshLoadedViews();
			}

			base.WndProc(ref m);
		}
		#endregion
		#region Class Constructor

		public ISWin32API()
		{
			CreateParams cp = new CreateParams();
			cp.Caption = PLUGIN_CAPTION;
			// The handle is created here, so the window can receive messages as soon as the plugin
			// is constructed. Without a visible style it is never shown.
			this.CreateHandle(cp);
		}
		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		private void Dispose(bool in_Disposing)
		{
			if ( !m_Disposed )
			{
				if ( !this.Handle.Equals( IntPtr.Zero ) )
				{
					this.ReleaseHandle();
				}
			}

			// The flag is set on every call, so a second Dispose does nothing.
			m_Disposed = true;
		}

		~ISWin32API()
		{
			Dispose( false );
		}
		#endregion
		#region Win32 API Wrapper Function

		private uint MSGID_SCAN_TO_ACT
		{
			get
			{
				if( this.m_MSGID_SCAN_TO_ACT == 0 )
				{
					// The same string yields the same message ID in every process of the session.
					// This is how both applications agree on the ID without sharing a constant.
					m_MSGID_SCAN_TO_ACT = RegisterWindowMessage(MSG_SCAN_TO_ACT); 
				}

				return m_MSGID_SCAN_TO_ACT;
			}
		}

		private uint MSGID_ACT_REFRESH_LOADED_VIEWS
		{
			get
			{
				if( this.m_MSGID_ACT_REFRESH_LOADED_VIEWS == 0 )
				{
					m_MSGID_ACT_REFRESH_LOADED_VIEWS = RegisterWindowMessage(MSG_ACT_REFRESH_LOADED_VIEWS); 
				}
				return m_MSGID_ACT_REFRESH_LOADED_VIEWS;
			}
		}

		public void LaunchWCExpress(IntPtr in_ACTHandle, string in_Title, string in_ErrorMessage)
		{
			IntPtr wcExpressWnd = IntPtr.Zero;

			// Get window handle
			wcExpressWnd = FindWindow(null, WCEXPRESS_WINDOW_NAME);
			if(in_ACTHandle.Equals(IntPtr.Zero))
			{
				MessageBox.Show("in_ACTHandle is null", "in_ACTHandle");
			}

			// PostMessage returns without waiting for the other application. The contact manager's
			// handle goes in both wParam and lParam.
			if(wcExpressWnd.Equals(IntPtr.Zero))
			{
				MessageBox.Show("LaunchWCExpress error" + in_ErrorMessage, in_Title);
			}
			else
				PostMessage(wcExpressWnd, MSGID_SCAN_TO_ACT, in_ACTHandle, in_ACTHandle);
		}
		#endregion
	}//end-class
}
