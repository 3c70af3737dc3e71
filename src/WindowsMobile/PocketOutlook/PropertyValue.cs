/*
 * Moves one property, an id plus a value, between managed code and a native buffer. Byte arrays
 * are handled as blobs and every other value as a variant.
 */
using System;
using System.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices;
using InTheHand.MAPI;
using VarEnum = InTheHand.Runtime.InteropServices.VarEnum;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    [CLSCompliant(false)]
    internal class PropertyValue
    {
        uint id;
        object value;

        public PropertyValue(uint id, object value)
        {
            this.id = id;
            this.value = value;
        }

        public static PropertyValue FromHGlobal(IntPtr ptr)
        {
            uint id = (uint)Marshal.PtrToStructure(ptr, typeof(uint));
            object value = null;

            // Id and type are read from the same address, so the type is the low 16 bits of the id
            // read as Int16, which matches the Type property.
            VarEnum vType = (VarEnum)Marshal.ReadInt16(ptr);

            switch (vType)
            {
                case VarEnum.VT_BLOB:
                    // Read a byte[] value stored as a blob
                    int length = Marshal.ReadInt32(ptr, 8);
                    // A blob keeps its length at offset 8 and its data pointer at offset 12; the
                    // data is copied into a new managed array, and the native buffer is left
                    // untouched.
                    IntPtr pData = Marshal2.ReadIntPtr(ptr, 12);

                    byte[] data = new byte[length];
                    Marshal.Copy(pData, data, 0, length);

                    value = data;

                    break;
                default:
                    value = Marshal2.GetObjectForNativeVariant(ptr);
                    break;
            }

            return new PropertyValue(id, value);
        }

        public uint ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public VarEnum Type
        {
            // For example, an id of 0x00010003 gives Type 3.
            get { return (VarEnum)(this.id & 0xFFFF); }
        }

        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public void ToHGlobal(IntPtr ptr)
        {
            // Write a byte[] value as a blob
            if (this.value is byte[])
            {
                byte[] data = (byte[])this.value;

                Marshal.StructureToPtr(this.id, ptr, false);
                // Leave VarType set to VT_Blob
                Marshal.WriteInt32(ptr, 8, data.Length);

                // This buffer is not freed here; it stays with whoever owns the written structure.
                IntPtr pData = Marshal2.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, pData, data.Length);
                Marshal.WriteInt32(ptr, 12, pData.ToInt32());
            }
            else
            {
                Marshal.StructureToPtr(this.id, ptr, false);
                Marshal2.GetNativeVariantForObject(this.value, ptr);
            }
        }
    }
}
