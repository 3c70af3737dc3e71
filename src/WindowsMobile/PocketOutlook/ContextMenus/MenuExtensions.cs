using System;
using InTheHand.MAPI;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.WindowsMobile.PocketOutlook.ContextMenus
{
    /// <summary>
    /// Represents the method that will handle the ItemSelected event of a
    /// <see cref="MenuExtension"/>.
    /// </summary>
    /// <param name="sender">The menu extension where the event handler is attached.</param>	
    /// <param name="e">A <see cref="MenuExtensionEventArgs"/> 
    /// that contains the event data.</param>	
    public delegate void MenuExtensionEventHandler(object sender, MenuExtensionEventArgs e);

    /// <summary>
    /// Specifies whether the menu extension should be displayed in the main view,
    /// card view, or both.
    /// </summary>
    [Flags]
    public enum ExtensibleMenu
    {
        /// <summary>
        /// The main view of a calendar item.
        /// </summary>
        CalendarMain = 0x00000002,
        /// <summary>
        /// The card view of a calendar item.
        /// </summary>
        CalendarCard = 0x00000004,
        /// <summary>
        /// The main view of a contact item.
        /// </summary>
        ContactsMain = 0x00000008,
        /// <summary>
        /// The card view of a contact item.
        /// </summary>
        ContactsCard = 0x00000010,
        /// <summary>
        /// The main view of a task item.
        /// </summary>
        TasksMain = 0x00000020,
        /// <summary>
        /// The card view of a task item.
        /// </summary>
        TasksCard = 0x00000040
    }
}
