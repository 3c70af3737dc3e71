using System;
using System.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices;
using InTheHand.Runtime;
using InTheHand.Runtime.InteropServices.ComTypes;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.MAPI
{
	#region IMAPIProp
	internal class IMAPIProp : ComObject
	{
		internal IMAPIProp(IntPtr ptr) : base(ptr) { }

		protected override void Dispose(bool disposing)
		{
			if (InTheHand.WindowsMobile.PocketOutlook.OutlookSession.msess == null)
				this.pointer = IntPtr.Zero;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets a property of type Int32.
		/// </summary>
		/// <param name="property">The property id.</param>
		/// <returns>The value of the property.</returns>
		internal Int32 GetLongProperty(UInt32 property)
		{
			Property[] props = this.GetProperties(new uint[] { property });

			if (props.Length > 0
				&& props[0].PropertyType == MessagePropertyType.Int32)
				return (Int32)props[0].Value;
			return 0;
		}

		/// <summary>
		/// Gets a property of type DateTime.
		/// </summary>
		/// <param name="property">The property id.</param>
		/// <returns>The value of the property.</returns>
		internal DateTime GetDateTimeProperty(UInt32 property)
		{
			Property[] props = this.GetProperties(new uint[] { property });

			if (props.Length > 0
				&& props[0].PropertyType == MessagePropertyType.SysTime)
				return (DateTime)props[0].Value;
			return DateTime.MinValue;
		}

		/// <summary>
		/// Gets a property of type String.
		/// </summary>
		/// <param name="property">The property id.</param>
		/// <returns>The value of the property.</returns>
		internal String GetStringProperty(UInt32 property)
		{
			Property[] props = this.GetProperties(new uint[] { property });

			if (props.Length > 0
				&& props[0].PropertyType == MessagePropertyType.String)
				return props[0].Value.ToString();
			return null;
		}

		/// <summary>
		/// Gets a array of properties of type Property.
		/// </summary>
		/// <param name="properties">An array containing the desired property ids.</param>
		/// <returns>The properties requested.</returns>
		[CLSCompliant(false)]
		internal Property[] GetProperties(UInt32[] properties)
		{
			// prepend size to ids
			uint[] realProperties = new uint[properties.Length + 1];
			Buffer.BlockCopy(properties, 0, realProperties, System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt32)), properties.Length * 4);
			realProperties[0] = (uint)properties.Length;

			GCHandle hProperties = GCHandle.Alloc(realProperties, GCHandleType.Pinned);
			GCHandle hCount = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle hlppPropArray = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			
			try
			{
				int hr = this.Invoke(20, hProperties, 0, hCount, hlppPropArray);
				ComMarshal.ThrowExceptionForHR(hr);

				Property[] props = new Property[(int)hCount.Target];
				IntPtr array = (IntPtr)hlppPropArray.Target;
				for (int i = 0; i < props.Length; i++)
					props[i] = new Property(new IntPtr(array.ToInt32() + 16 * i));

				NativeMethods.FreeMapi(array);

				return props;
			}
			finally
			{
				hProperties.Free();
				hCount.Free();
				hlppPropArray.Free();
			}
		}

		/// <summary>
		/// Gets properties as the native array; the caller frees it with MAPIFreeBuffer.
		/// </summary>
		/// <param name="lpPropTagArray">The count of tags followed by the tags.</param>
		[CLSCompliant(false)]
		internal void GetProps(uint[] lpPropTagArray, int ulFlags, out uint lpcValues, out IntPtr lppPropArray)
		{
			GCHandle hProperties = GCHandle.Alloc(lpPropTagArray, GCHandleType.Pinned);
			GCHandle hCount = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle hlppPropArray = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(20, hProperties, ulFlags, hCount, hlppPropArray);
				ComMarshal.ThrowExceptionForHR(hr);
				lpcValues = (uint)(int)hCount.Target;
				lppPropArray = (IntPtr)hlppPropArray.Target;
			}
			finally
			{
				hProperties.Free();
				hCount.Free();
				hlppPropArray.Free();
			}
		}

		[CLSCompliant(false)]
		internal void OpenProperty(UInt32 proptag, int lpiid, int ulInterfaceOptions, int ulFlags, out IntPtr lppUnk)
		{
			GCHandle hppUnk = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(28, proptag, lpiid, ulInterfaceOptions, ulFlags, hppUnk);
				if (hr != MAPI_E.NOT_FOUND)
					ComMarshal.ThrowExceptionForHR(hr);

				lppUnk = (IntPtr)hppUnk.Target;
			}
			finally
			{
				hppUnk.Free();
			}
		}

		/// <summary>
		/// Sets a property to an Int32.
		/// </summary>
		/// <param name="property">The property id</param>
		/// <param name="value">The value to set the property to.</param>
		internal void SetLongProperty(UInt32 property, Int32 value)
		{
			Property propertyValue = new Property((MessageProperty)property);
			propertyValue.Value = value;
			this.SetProperties(new Property[] { propertyValue });
		}

		/// <summary>
		/// Sets a property to a string
		/// </summary>
		/// <param name="property">The property id.</param>
		/// <param name="value">The value to set the property to.</param>
		internal void SetStringProperty(UInt32 property, String value)
		{
			Property propertyValue = new Property((MessageProperty)property);
			propertyValue.Value = value;
			this.SetProperties(new Property[] { propertyValue });
		}

		/// <summary>
		/// Sets an array of properties.
		/// </summary>
		/// <param name="props">The properties to set.</param>
		internal void SetProperties(Property[] props)
		{
			byte[] realProps = new byte[16 * props.Length];
			for (int i = 0; i < props.Length; i++)
			{
				Buffer.BlockCopy(props[i].ToByteArray(), 0, realProps, i * 16, 16);
			}

			GCHandle hPropArray = GCHandle.Alloc(realProps, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(32, props.Length, hPropArray, IntPtr.Zero);
				ComMarshal.ThrowExceptionForHR(hr);
			}
			finally
			{
				hPropArray.Free();
			}
		}

		/// <summary>
		/// Delete a property from the message.
		/// </summary>
		/// <param name="propids">PropID of property to delete.</param>
		[CLSCompliant(false)]
		internal void DeleteProperties(UInt32[] propids, IntPtr lppProblems)
		{
			GCHandle hPidTagArray = GCHandle.Alloc(Property.PropTagArray(propids), GCHandleType.Pinned);
			try
			{
				this.Invoke(36, hPidTagArray, IntPtr.Zero);
			}
			finally
			{
				hPidTagArray.Free();
			}
		}

		internal Int32[] GetIDsFromNames(string[] names)
		{
			return null;
		}

		/// <summary>
		/// Returns the EntryID for this item.
		/// </summary>
		internal byte[] EntryId
		{
			get {
				return (byte[])this.GetProperties(new uint[] {
					(uint)MessageProperty.EntryID })[0].Value;
			}
		}

		public override string ToString()
		{
			try
			{
				return GetStringProperty((uint)MessageProperty.DisplayName);
			}
			catch { }

			return base.ToString();
		}
	}
	#endregion
}
