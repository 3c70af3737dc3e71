/*
 * Lets an application add an entry to the context menus of the personal information manager apps
 * and receive the selected items through Click. Each registration is a registry subkey, named by
 * its launch id, that holds the menu, the caption and optionally a command and parameters. Adding
 * the first Click handler creates a MenuMessageWindow named after the launch id, and that window's
 * MenuClicked is forwarded to Click. A transient registration gets a fresh GUID id and its key is
 * deleted when the last handler is removed or on Dispose. A persistent one, made by
 * EnableApplicationLauncher or loaded by id, stays in the registry.
 */
using System;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using InTheHand.Win32;
using InTheHand.WindowsCE;

namespace InTheHand.WindowsMobile.PocketOutlook.ContextMenus
{
	/// <summary>
	/// Provides the ability to link an external application to the context menus
	/// in the mail, calendar, tasks and contacts applications, and to register/unregister
	/// those menu links.
	/// </summary>
	public class MenuExtension : IApplicationLauncher, IDisposable
	{
		/// <summary>
		/// Every launch id is a subkey under this path in HKEY_LOCAL_MACHINE, and a launcher counts
		/// as enabled only while that subkey exists.
		/// </summary>
		private const string registryBase = @"SOFTWARE\InTheHand\MenuExtensions\";

		/// <summary>
		/// Written to the "Menu" registry value as an integer. The parameterless constructor leaves
		/// it at the enum's default.
		/// </summary>
		private ExtensibleMenu menu;
		MenuMessageWindow messageWindow;
		private event MenuExtensionEventHandler privateClick;
		/// <summary>
		/// Read only when the message window is first created. Construct sets it to the inverse of
		/// useFormThread.
		/// </summary>
		private bool useCustomMessagePump = false;
		/// <summary>
		/// Decides whether removing the last Click handler or disposing deletes the registry key:
		/// the key is deleted only while this is false.
		/// </summary>
		private bool persistent = false;
		/// <summary>
		/// Stays null until a registration or a successful Load. Transient registrations set it to
		/// a GUID string.
		/// </summary>
		private string applicationLaunchId;
		private string applicationToLaunch;
		private string applicationArguments = string.Empty;
		private string text;

		/// <summary>
		/// Initializes a new instance of the MenuExtension class.
		/// </summary>
		public MenuExtension()
		{
			text = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the MenuExtension class using the specified text and menu.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="menu"></param>
		public MenuExtension(string text, ExtensibleMenu menu)
		{
			this.text = text;
			this.menu = menu;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuExtension"/> using applicationLaunchId.
		/// </summary>
		/// <param name="applicationLaunchId">Registered ID of an external application that will be started when the user taps on the context menu for this application.</param>
		public MenuExtension(string applicationLaunchId)
		{
			// Construct throws ApplicationLauncherEnableException if no key exists for this id. It
			// passes true for useFormThread, so this instance creates its window on the caller's
			// thread.
			this.applicationArguments = string.Empty;
			Construct(applicationLaunchId, true);
		}

		/// <summary>
		/// Raises the click event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected void OnClick(MenuExtensionEventArgs e)
		{
			if (privateClick != null)
			{
				privateClick(this, e);
			}
		}

		/// <summary>
		/// Event that is raised when the user clicks the context menu.
		/// </summary>
		public event MenuExtensionEventHandler Click
		{
			add
			{
				privateClick += value;
				// The window and the transient registration are created only for the first
				// subscriber. RegisterTransient must run before the title is set, because it
				// assigns the id used in that title.
				if (messageWindow == null)
				{
					messageWindow = MenuMessageWindow.Create(this.useCustomMessagePump);
					messageWindow.MenuClicked += new MenuExtensionEventHandler(this.MessageWindow_MenuClicked);
					if (!persistent)
						this.RegisterTransient();
					messageWindow.Text = "MenuExtension_" + applicationLaunchId;
				}
			}
			remove
			{
				privateClick -= value;
				// Only when the last handler is gone is the window disposed and a transient key
				// deleted, with its id, so that Dispose does not delete it again. A persistent key
				// survives.
				if (privateClick == null && messageWindow != null)
				{
					messageWindow.Dispose();
					messageWindow = null;
					if (!persistent && this.ApplicationLaunchId != null)
					{
						Unregister(applicationLaunchId);
						applicationLaunchId = null;
					}
				}
			}
		}

		/// <summary>
		/// Disable the application launcher feature and release the menu hook.
		/// </summary>
		public void DisableApplicationLauncher()
		{
			if (applicationLaunchId != null)
			{
				// Deletes the current key and registers a new transient one under a fresh GUID.
				// The new key holds only the menu and the caption, and persistent becomes false.
				Unregister(applicationLaunchId);
				this.RegisterTransient();
			}
		}

		/// <summary>
		/// Enable the application launcher feature and assign a launch ID to the registry value.
		/// </summary>
		/// <param name="applicationLaunchId">The launch ID to assign</param>
		public void EnableApplicationLauncher(string applicationLaunchId)
		{
			// Uses the entry assembly's code base as the command path, with no parameters.
			EnableApplicationLauncher(applicationLaunchId, InTheHand.Reflection.Assembly2.GetEntryAssembly().GetName().CodeBase, string.Empty);
		}

		/// <summary>
		/// Enable the application launcher feature and assign a launch ID to the registry value.
		/// </summary>
		/// <param name="applicationLaunchId">The launch ID to assign.</param>
		/// <param name="applicationFileName">The path and name of the application to launch.</param>
		public void EnableApplicationLauncher(string applicationLaunchId, string applicationFileName)
		{
			EnableApplicationLauncher(applicationLaunchId, applicationFileName, string.Empty);
		}

		/// <summary>
		/// Enable the application launcher feature and assign a launch ID to the registry value.
		/// </summary>
		/// <param name="applicationLaunchId">The launch ID to assign</param>
		/// <param name="applicationFileName">The path and name of the application to launch.</param>
		/// <param name="arguments">Parameters to pass to the application.</param>
		public void EnableApplicationLauncher(string applicationLaunchId, string applicationFileName, string arguments)
		{
			if (applicationLaunchId == null)
			{
				throw new ArgumentNullException("applicationLaunchId", "applicationLaunchId cannot be null.");
			}
			// A transient registration's own key is deleted first. Example: with transient id G,
			// enabling "App" deletes G, then any existing "App" key, then recreates "App" with the
			// new values.
			if (!persistent)
				if (this.ApplicationLaunchId != null && IsApplicationLauncherEnabled(this.ApplicationLaunchId))
					Unregister(ApplicationLaunchId);
			if (IsApplicationLauncherEnabled(this.ApplicationLaunchId))
			{
				Unregister(this.ApplicationLaunchId);
			}
			// Deleting an existing key under the new id makes sure stale Command or Params values
			// do not survive the new registration.
			if (IsApplicationLauncherEnabled(applicationLaunchId))
			{
				Unregister(applicationLaunchId);
			}
			RegisterPersistent(applicationLaunchId, applicationFileName, arguments);
			// Renames an existing window so its title follows the new id.
			if (messageWindow != null)
				messageWindow.Text = "MenuExtension_" + applicationLaunchId;
		}

		/// <summary>
		/// Returns a value that indicates if the application launcher feature is enabled.
		/// </summary>
		/// <param name="applicationLaunchId">The application name used to register to call this application.</param>
		/// <returns></returns>
		public static bool IsApplicationLauncherEnabled(string applicationLaunchId)
		{
			// A null id is never enabled. The key is only opened to test that it exists, then
			// closed.
			if (applicationLaunchId != null)
			{
				RegistryKey root = Registry.LocalMachine.OpenSubKey(registryBase + applicationLaunchId);
				if (root != null)
				{
					root.Close();
					return true;
				}
			}
			return false;
		}

		#region Properties

		/// <summary>
		/// Gets the application launcher Parameters value as a string.
		/// </summary>
		public string ApplicationArguments
		{
			get { return applicationArguments; }
		}

		/// <summary>
		/// Gets the application launcher launch ID string.
		/// </summary>
		public string ApplicationLaunchId
		{
			get { return applicationLaunchId; }
		}

		/// <summary>
		/// Gets the string of the drive and filename of the application to launch.
		/// </summary>
		public string ApplicationToLaunch
		{
			get { return applicationToLaunch; }
		}

		/// <summary>
		/// Gets or sets the text displayed on the context menu.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		#endregion // Properties

		#region Helper Methods

		/// <summary>
		/// Takes ownership of root and closes it. Command and Params are written only when
		/// non-empty, so a transient registration stores just Menu and the caption, the latter in
		/// the default value.
		/// </summary>
		void Register(RegistryKey root, string applicationFileName, string arguments)
		{
			if (root != null)
			{
				if ((applicationFileName != null) && (applicationFileName.Length != 0))
				{
					applicationToLaunch = applicationFileName;
					root.SetValue("Command", applicationFileName);
				}
				root.SetValue("Menu", (int)menu);
				root.SetValue("", text);
				if ((arguments != null) && (arguments.Length != 0))
				{
					applicationArguments = arguments;
					root.SetValue("Params", arguments);
				}
				root.Close();
			}
		}

		void RegisterPersistent(string applicationLaunchId, string applicationFileName, string arguments)
		{
			// CreateSubKey opens the base key, creating it first if it does not exist.
			RegistryKey meRoot = Registry.LocalMachine.CreateSubKey(registryBase);
			// The id is stored before the key is written, so the fields reflect the new id even if
			// writing fails.
			this.applicationLaunchId = applicationLaunchId;
			RegistryKey root = meRoot.CreateSubKey(applicationLaunchId);
			persistent = true;
			Register(root, applicationFileName, arguments);
			meRoot.Close();
		}

		void RegisterTransient()
		{
			RegistryKey meRoot = Registry.LocalMachine.CreateSubKey(registryBase);
			// A new GUID each time, so every transient registration gets its own key.
			Guid guid = Guid2.NewGuid();
			applicationLaunchId = guid.ToString();
			RegistryKey root = meRoot.CreateSubKey(applicationLaunchId);
			persistent = false;
			Register(root, null, null);
			meRoot.Close();
		}

		void Construct(string applicationLaunchId)
		{
			Construct(applicationLaunchId, true);
		}

		void Construct(string applicationLaunchId, bool useFormThread)
		{
			useCustomMessagePump = !useFormThread;
			if (!IsApplicationLauncherEnabled(applicationLaunchId))
			{
				throw new ApplicationLauncherEnableException();
			}
			Load(applicationLaunchId);
			persistent = true;
		}

		/// <summary>
		/// Values missing from the key leave the matching fields unchanged. The id is recorded only
		/// if the key was found.
		/// </summary>
		void Load(string applicationLaunchId)
		{
			RegistryKey meRoot = Registry.LocalMachine.OpenSubKey(registryBase + applicationLaunchId);
			if (meRoot != null)
			{
				object o;

				o = meRoot.GetValue("Command");
				if (o != null)
					applicationToLaunch = (string)o;
				o = meRoot.GetValue("Params");
				if (o != null)
					applicationArguments = (string)o;
				o = meRoot.GetValue("");
				if (o != null)
					text = o.ToString();
				meRoot.Close();
				this.applicationLaunchId = applicationLaunchId;
			}
		}

		/// <summary>
		/// Any failure, whether the base key or the subkey cannot be found or the delete fails, is
		/// reported as ApplicationLauncherEnableException.
		/// </summary>
		static void Unregister(string applicationLaunchId)
		{
			try
			{
				RegistryKey root = Registry.LocalMachine.OpenSubKey(registryBase);
				try
				{
					root.DeleteSubKey(applicationLaunchId, true);
				}
				finally
				{
					root.Close();
				}
			}
			catch (Exception)
			{
				throw new ApplicationLauncherEnableException();
			}
		}

		#endregion // Helper Methods

		void MessageWindow_MenuClicked(object sender, MenuExtensionEventArgs e)
		{
			OnClick(e);
		}


		#region Dispose Pattern

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		~MenuExtension()
		{
			Dispose(false);
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		/// <param name="disposing"></param>
		protected void Dispose(bool disposing)
		{
			// Persistent keys are kept. Only a transient key with an id is removed, with its id, so
			// that a second Dispose does not delete it again.
			if (!persistent && this.ApplicationLaunchId != null)
			{
				Unregister(applicationLaunchId);
				applicationLaunchId = null;
			}
			if (messageWindow != null)
				messageWindow.Dispose();
		}

		/// <summary>
		/// Standard Dispose.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion // Dispose Pattern

	}
}
