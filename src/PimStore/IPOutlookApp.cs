using System;
using System.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsMobile.PocketOutlook;
using VarEnum = InTheHand.Runtime.InteropServices.VarEnum;

namespace InTheHand.PimStore
{
    /// <summary>
    /// The PIM application object, made by its class factory.
    /// </summary>
    internal class IPOutlookApp : ComObject
    {
        internal static readonly Guid CLSID_Application = new Guid("05058F23-20BE-11D2-8F18-0000F87A4335");

        internal IPOutlookApp()
            : base(ComObject.CoCreateInstance(CLSID_Application))
        {
        }

        public void Logon(int hwnd)
        {
            base.Invoke(28, new object[] { hwnd });
        }

        public void Logoff()
        {
            base.Invoke(32);
        }

        public void GetDefaultFolder(FolderType olFolder, out IFolder ppIFolder)
        {
            ppIFolder = (IFolder)Marshal2.GetTypedObjectForIUnknown(Call(40, (int)olFolder), typeof(IFolder));
        }

        public void CreateItem(ItemType olItem, out IntPtr ppPOlItem)
        {
            ppPOlItem = Call(44, (int)olItem);
        }

        public void GetItemFromOid(int oid, out IntPtr ppPOlItem)
        {
            ppPOlItem = Call(48, oid);
        }

        private IntPtr Call(int offset, int arg)
        {
            GCHandle handle = GCHandleHelper.Alloc(IntPtr.Zero);

            try
            {
                base.Invoke(offset, new object[] { arg, handle });
                return (IntPtr)handle.Target;
            }
            finally
            {
                handle.Free();
            }
        }
    }

    internal class IFolder : ComObject
    {
        public void get_Items(out IPOutlookItemCollection ppolItems)
        {
            IntPtr pItems = (IntPtr)base.PropertyGet(28, VarEnum.VT_UNKNOWN);
            ppolItems = (IPOutlookItemCollection)Marshal2.GetTypedObjectForIUnknown(pItems, typeof(IPOutlookItemCollection));
        }

        public void AddItemToInfraredFolder(ItemType olItem, object polItem)
        {
            base.Invoke(40, new object[] { (int)olItem, Marshal2.GetIUnknownForObject(polItem) });
        }

        public void SendToInfrared()
        {
            base.Invoke(44);
        }
    }

    internal class IPOutlookItemCollection : ComObject
    {
        public void get_Count(out int pnCount)
        {
            pnCount = (int)base.PropertyGet(32, VarEnum.VT_I4);
        }

        /// <summary>
        /// Gets the item at a one-based index.
        /// </summary>
        public void Item(int iIndex, out IntPtr ppolItem)
        {
            GCHandle handle = GCHandleHelper.Alloc(IntPtr.Zero);

            try
            {
                base.Invoke(44, new object[] { iIndex, handle });
                ppolItem = (IntPtr)handle.Target;
            }
            finally
            {
                handle.Free();
            }
        }
    }

    /// <summary>
    /// A task; its operations go through <see cref="IItem"/>.
    /// </summary>
    internal class ITask : ComObject
    {
    }

    /// <summary>
    /// An appointment; its operations go through <see cref="IItem"/>.
    /// </summary>
    internal class IAppointment : ComObject
    {
    }
}
