using System;
using System.Runtime.InteropServices;
using System.Collections;
using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.MAPI
{
	/// <summary>
	/// Represents a MAPI session
	/// </summary>
	internal class MapiSession : ComObject
	{
		SmsAccount smsAccount;
		EmailAccountCollection emailAccounts;
		bool loggedOn = true;

		private IntPtr pMdb = IntPtr.Zero;

		internal MapiSession() : base(IntPtr.Zero)
		{
			int hr = NativeMethods.MAPIInitialize(IntPtr.Zero);
			ComMarshal.ThrowExceptionForHR(hr);

			hr = NativeMethods.MAPILogonEx(0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref pointer);
			ComMarshal.ThrowExceptionForHR(hr);
			
			emailAccounts = new EmailAccountCollection();
			
			IntPtr lpTable = IntPtr.Zero;
			this.GetMessageStoresTable(0, ref lpTable);

			IMAPITable mtbl = new IMAPITable(lpTable);
			mtbl.SetColumns(new uint[] { 2, (uint)MessageProperty.EntryID, (uint)MessageProperty.DisplayName }, 0);
			
			IntPtr pStore;
			IntPtr pSmsStore;
			foreach (Row row in mtbl)
			{
				if ((row[1].Value.ToString().CompareTo("SMS") != 0) && (row[1].Value.ToString().CompareTo("MMS") != 0))
				{
					pStore = IntPtr.Zero;
					OpenMsgStore(0, 16, (byte[])row[0].Value, IntPtr.Zero, 0, ref pStore);
					
					emailAccounts.Add(new EmailAccount(new MsgStore(pStore)));
					
				}
				else if (row[1].Value.ToString().CompareTo("SMS") == 0)
				{
					pSmsStore = IntPtr.Zero;
					OpenMsgStore(0, 16, (byte[])row[0].Value, IntPtr.Zero, 0, ref pSmsStore);
					
					smsAccount = new SmsAccount(new MsgStore(pSmsStore));
					
				}
			}
			
			mtbl.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (loggedOn)
			{
				try
				{
					Logoff();
					NativeMethods.MAPIUninitialize();
				}
				catch
				{
				}
			}
			base.Dispose(disposing);
		}
		internal void Logoff()
		{
			const int inCount = 3;
			object[] inArgs = new object[inCount];
			
			int DISP_LOGOFF = 68;			
			//Log Off from the Messaging system
			base.Invoke(DISP_LOGOFF, inArgs);
			
			loggedOn = false;
		}

		internal void GetMessageStoresTable(int ulFlags, ref IntPtr lppTable)
		{
			GCHandle handle = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int vTableID = 16; //COM interface index for IMAPISession::GetMessageStoresTable Method
				base.Invoke(vTableID, new object[] { ulFlags, handle });
				lppTable = (IntPtr)handle.Target;
			}
			finally
			{
				handle.Free();
			}
		}

		internal void OpenMsgStore(
			int ulUIParam,
			int cbEntryID,
			byte[] lpEntryID,
			IntPtr lpInterface, 
			int ulFlags, 
			ref IntPtr lppMDB)
		{
			GCHandle entryIDHandle = GCHandle.Alloc(lpEntryID, GCHandleType.Pinned);
			GCHandle handle = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int vTableID = 20; //COM interface index for IMAPISession::OpenMsgStore Method
				if (lpEntryID == null)
					base.Invoke(vTableID, new object[] { 0, 0, 0, 0, 0, handle});
				else
					base.Invoke(vTableID, new object[] { 0, lpEntryID.Length, entryIDHandle, 0, 0, handle});
				
				lppMDB = (IntPtr)handle.Target;
			}
			finally
			{
				entryIDHandle.Free();
				handle.Free();
			}
		}

		internal void OpenEntry(
			int cbEntryID,
			byte[] lpEntryID,
			int lpInterface, 
			int ulFlags,			
			out int lpulObjType,
			out IntPtr lppUnk)
		{
			GCHandle entryIDHandle = GCHandle.Alloc(lpEntryID, GCHandleType.Pinned);
			GCHandle ulObjTypeHandle = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle handle = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int vTableID = 36; //COM interface index for IMAPISession::OpenEntry Method
				int hr = base.Invoke(vTableID, new object[] { lpEntryID.Length, entryIDHandle, 0, 0, ulObjTypeHandle, handle});
				ComMarshal.ThrowExceptionForHR(hr);
				
				lpulObjType = (int)ulObjTypeHandle.Target;

				lppUnk = (IntPtr)handle.Target;
			}
			finally
			{
				entryIDHandle.Free();
				ulObjTypeHandle.Free();
				handle.Free();
			}
		}
		
		internal void CompareEntryIDs(int cbEntryID1, byte[] entryID1, int cbEntryID2, byte[] entryID2, int ulFlags, out int lpulResult)
		{
			GCHandle entryID1Handle = GCHandle.Alloc(entryID1, GCHandleType.Pinned);
			GCHandle entryID2Handle = GCHandle.Alloc(entryID2, GCHandleType.Pinned);
			
			GCHandle pulResult = GCHandle.Alloc(0, GCHandleType.Pinned);
			try
			{
				int vTableID = 40; //COM interface index for COM IMAPISession::CompareEntryIDs Method
				int hr = base.Invoke(vTableID, new object[] { cbEntryID1, entryID1Handle, cbEntryID2, entryID2Handle, ulFlags, pulResult});
				ComMarshal.ThrowExceptionForHR(hr);
				
				lpulResult = (int)pulResult.Target;
			}
			finally
			{
				entryID1Handle.Free();
				entryID2Handle.Free();
				pulResult.Free();
			}
		}

		public SmsAccount SmsAccount
		{
			get { return smsAccount; }
		}

		public EmailAccountCollection EmailAccounts
		{
			get { return emailAccounts; }
		}

	}


	/// <summary>
	/// Represents a table of properties
	/// </summary>
	internal class IMAPITable : ComObject, IEnumerable
	{
		internal IMAPITable(IntPtr pTable) : base(pTable)
		{
		}

		public void SetColumns(uint[] lpPropTagArray, int ulFlags)
		{
			GCHandle handle = GCHandle.Alloc(lpPropTagArray, GCHandleType.Pinned);
			try
			{
				int vTableID = 28; //COM interface index for (IMAPITable:: SetColumns) Method
				base.Invoke(vTableID, new object[] { handle, ulFlags});

			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Returns the number of rows in the table
		/// </summary>
		public void GetRowCount(int ulFlags, out uint lpulCount)
		{
				GCHandle handle = GCHandle.Alloc(0, GCHandleType.Pinned);
				try
				{
					int vTableID = 36; //COM interface index for (IMAPITable:: GetRowCount) Method
					base.Invoke(vTableID, new object[] { ulFlags, handle});
					lpulCount = (uint)(int)handle.Target;
				}
				finally
				{
					handle.Free();
				}
		}				
		
		/// <summary>
		/// Moves the curson ahead or back the specified number of rows
		/// </summary>
		public void SeekRow(int bkOrigin, int lRowCount, int lplRowsSought)
		{
				int vTableID = 40; //COM interface index for (IMAPITable:: SeekRow) Method
				base.Invoke(vTableID, new object[] { bkOrigin, lRowCount, lplRowsSought});
		}

		
		/// <summary>
		/// Returns the fractional position of the cursor in the table
		/// </summary>
		public double Position
		{
			get
			{
				GCHandle row = GCHandle.Alloc(0, GCHandleType.Pinned);
				GCHandle numerator = GCHandle.Alloc(0, GCHandleType.Pinned);
				GCHandle denominator = GCHandle.Alloc(0, GCHandleType.Pinned);
				try
				{
					int vTableID = 48; //COM interface index for (IMAPITable:: QueryPosition) Method
					base.Invoke(vTableID, new object[] { row, numerator, denominator});
					
					int lpulNum = (int)numerator.Target;
					int lpulDen = (int)denominator.Target;
				
					if (lpulDen==0)
						return 0;

					return (double)lpulNum/lpulDen;
				}
				finally
				{
					row.Free();
					numerator.Free();
					denominator.Free();
				}
			}
		}

		/// <summary>
		/// Retrieves the row at the specified index
		/// </summary>
		public Row this[int index]
		{
			get
			{
				SeekRow(0, index, 0);
				return GetCurrentRow();
			}
			set
			{
			}
		}

		/// <summary>
		/// Retrives the current row rom the cursor position
		/// </summary>
		/// <returns>Current row</returns>
		public Row GetCurrentRow()
		{
			Row[] rows = QueryRows(1);
			if (rows.Length > 0)
				return rows[0];
			return null;
		}

		/// <summary>
		/// Retrives a number of rows from the current cursor position
		/// </summary>
		/// <param name="rowCount">The number of rows to retrieve</param>
		/// <returns>An array of rows retrieved</returns>
		public Row[] QueryRows(int rowCount)
		{
			GCHandle ptrRow = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int vTableID = 76; //COM interface index for (IMAPITable::  QueryRows) Method
				int hr = base.Invoke(vTableID, new object[] { rowCount, 0, ptrRow});
				ComMarshal.ThrowExceptionForHR(hr);
				IntPtr lpRow = (IntPtr)ptrRow.Target;
				int rowsGot = Marshal.ReadInt32(lpRow, 0);
			
				Row[] rows = new Row[rowsGot];
			
				for (int rowIndex=0; rowIndex<rowsGot;rowIndex++)
				{
					int colsGot = Marshal.ReadInt32(lpRow, 8 + (12 * rowIndex));
					IntPtr lpProps = (IntPtr)Marshal.ReadInt32(lpRow, 12 + (12 * rowIndex));
					Property[] aProp = new Property[colsGot];
					for (int propIndex=0; propIndex<colsGot; propIndex++)
					{
						aProp[propIndex] = new Property((IntPtr)((int)lpProps + (16 * propIndex)));
					}
					
					rows[rowIndex] = new Row(aProp);
				}
				NativeMethods.FreeProws(lpRow);
				return rows;
			}
			finally
			{
				ptrRow.Free();
			}
		}

		public IEnumerator GetEnumerator() 
		{
			return new MapiTableEnumerator(this);
		}

		private class MapiTableEnumerator : IEnumerator 
		{
			private IMAPITable mTable;
			private int mPos;
			private Row current;

			public MapiTableEnumerator(IMAPITable parent) 
			{
				mTable = parent;
				mPos = -1;
			}

			public void Reset() 
			{
				mPos = -1;
			}

			public object Current 
			{
				get { return current; }
			}
            
			public bool MoveNext() 
			{
				mPos++;
				current = mTable[mPos];
				if (current == null)
					return false;
				return true;
			}
		}
	}

	internal class MsgStore : IMAPIProp
	{
		internal MsgStore(IntPtr ptr) : base(ptr)
		{
		}

		internal void GetReceiveFolder(
 			[In] string lpszMessageClass,
			[In] uint ulFlags,
			ref int lpcbEntryID,
			ref IntPtr lppEntryID,
			[Out] IntPtr lppszExplicitClass
		) 
		{
			GCHandle hlpcbEntryID = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle hlppEntryID = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int vTableID = 76; //COM interface index for (IMsgStore::GetReceiveFolder) Method
				int hr = base.Invoke(vTableID, new object[] { lpszMessageClass, ulFlags | NativeMethods.MAPI_UNICODE, hlpcbEntryID, hlppEntryID, 0});
				ComMarshal.ThrowExceptionForHR(hr);

				lppEntryID = (IntPtr)hlppEntryID.Target;

				lpcbEntryID = (int)hlpcbEntryID.Target;
			}
			finally
			{
				hlpcbEntryID.Free();
				hlppEntryID.Free();
			}
		}
	}
	
	internal class NativeMethods
	{
		public const uint MAPI_UNICODE = 0x80000000;

		[DllImport("cemapi.dll", SetLastError=true)]
		private static extern int MAPIAllocateBuffer(int cbSize, ref IntPtr lppBuffer);

		[DllImport("cemapi.dll", SetLastError=true)]
		private static extern int MAPIAllocateMore(int cbSize, IntPtr lpObject, ref IntPtr lppBuffer);

		[DllImport("cemapi.dll", SetLastError=true)]
		internal static extern int MAPIFreeBuffer(IntPtr lpBuffer);

		[DllImport("cemapi.dll", SetLastError=true)]
		public static extern void FreeProws(IntPtr lpRowSet);

		[DllImport("cemapi.dll", SetLastError=true)]
		public static extern int FormFactoryEx(string pszMsgClass, ref IntPtr ppObj);

		[DllImport("cemapi.dll", SetLastError=true)]
		public static extern int MAPIInitialize(IntPtr lpMapiInit);

		[DllImport("cemapi.dll", SetLastError=true)]
		public static extern int MAPIUninitialize();
		
		[DllImport("cemapi.dll", SetLastError=true)]
		public static extern int MAPILogonEx(int ulUIParam, IntPtr lpszProfileName, IntPtr lpszPassword, IntPtr flFlags, ref IntPtr lppSession);

		private NativeMethods()
		{
		}

		public static IntPtr AllocMapi(int cb)
		{
			IntPtr ptr = IntPtr.Zero;
			int result = MAPIAllocateBuffer(cb, ref ptr);
			if (result == 0)
				return ptr;

			throw new ExternalException(
				"Error allocating MAPI Buffer: " + result.ToString("X")
				);
		}

		public static IntPtr ReAllocMapi(IntPtr ptr, int cb)
		{
			IntPtr newPtr = IntPtr.Zero;
			int result = MAPIAllocateMore(
				cb,
				ptr,
				ref newPtr
				);
			if (result != 0)
				throw new ExternalException(
					"Error reallocating MAPI Buffer: " + result.ToString("X")
					);

			return newPtr;
		}

		public static void FreeMapi(IntPtr ptr)
		{
			int result = MAPIFreeBuffer(ptr);
			if (result != 0)
				throw new ExternalException(
					"Error freeing MAPI Buffer: " + result.ToString("X")
					);
		}
	}

	/// <summary>
	/// Represents a property
	/// </summary>
	internal class Property
	{
		private int mId;		
		private object mValue;

		/// <summary>
		/// Constructs a new property from a MessageProperty
		/// </summary>
		/// <param name="propid">The id of the new property</param>
		internal Property(MessageProperty propid)
		{
			mId = (int)propid;
		}

		/// <summary>
		/// Constructs a new property from a pointer
		/// </summary>
		/// <param name="pProperty">The pointer to the existing property</param>
		internal Property(IntPtr pProperty)
		{
			//Pocket outlook uses PropertyTag + Property id
			//get the structure			
			byte[] tProperty = new byte[16]; // Structure Property tags occupy 16 bytes on PPC and SmartPhone			
			Marshal.Copy(pProperty, tProperty, 0, 16);
			mId = BitConverter.ToInt32(tProperty, 0);

			switch(PropertyType)
			{
				case MessagePropertyType.String:
					IntPtr lptsz = (IntPtr)BitConverter.ToInt32(tProperty, 8);
					mValue = Marshal.PtrToStringUni(lptsz);
					break;
				case MessagePropertyType.Int16:
					mValue = BitConverter.ToInt16(tProperty, 8);
					break;
				case MessagePropertyType.Int32:
				case MessagePropertyType.Error:
					mValue = BitConverter.ToInt32(tProperty, 8);
					break;
				case MessagePropertyType.Single:
					mValue = BitConverter.ToSingle(tProperty, 8);
					break;
				case MessagePropertyType.Double:
					mValue = BitConverter.ToDouble(tProperty, 8);
					break;
				case MessagePropertyType.Boolean:
					mValue = (BitConverter.ToInt32(tProperty, 8) == 0) ? false : true;
					break;
				case MessagePropertyType.Currency:
					long cy = BitConverter.ToInt64(tProperty, 8);
					mValue = ComDecimal.FromOACurrency(cy);
					break;
				case MessagePropertyType.AppTime:
					double date = BitConverter.ToDouble(tProperty, 8);
					mValue = ComDateTime.FromOADate(date);
					break;
				case MessagePropertyType.SysTime:
					long filetime = BitConverter.ToInt64(tProperty, 8);
					mValue = DateTime.FromFileTime(filetime);
					break;
				case MessagePropertyType.Binary:
					int count = BitConverter.ToInt32(tProperty, 8);					
					IntPtr lpBinary = (IntPtr)BitConverter.ToInt32(tProperty, 12);
					byte[] arBin = new byte[count];					
					Marshal.Copy(lpBinary, arBin, 0, count);
					mValue = arBin;
					break;
				case MessagePropertyType.Clsid:
					IntPtr lpClsid = (IntPtr)BitConverter.ToInt32(tProperty, 8);
					byte[] tClsid = new byte[16];
					Marshal.Copy(lpClsid, tClsid, 0, 16);
					mValue = new Guid(tClsid);
					break;
				default:
					break;			
			}
		}	

		/// <summary>
		/// Returns a byte array representation of the property for marshalling
		/// </summary>
		/// <returns></returns>
		public byte[] ToByteArray()
		{
			byte[] tProperty = new byte[16]; // Structure Property tags occupy 16 bytes on PPC and SmartPhone			

			// copy the ptoperty tag to the array (ul)
			BitConverter.GetBytes(mId).CopyTo(tProperty, 0);

			/* copy the property value to the array based on type */
			switch(System.Type.GetTypeCode(mValue.GetType()))
			{
				case (TypeCode.Boolean):
					BitConverter.GetBytes((bool)mValue).CopyTo(tProperty, 8);
					break;
				case (TypeCode.DateTime):
					long cv = ((DateTime)mValue).ToFileTime();
					BitConverter.GetBytes(cv).CopyTo(tProperty, 8);
					break;
				case (TypeCode.Double):
					BitConverter.GetBytes((double)mValue).CopyTo(tProperty, 8);
					break;
				case (TypeCode.Int16):
					BitConverter.GetBytes((Int16)mValue).CopyTo(tProperty, 8);
					break;
				case (TypeCode.Int32):
					BitConverter.GetBytes((Int32)mValue).CopyTo(tProperty, 8);
					break;
				case (TypeCode.String):

					IntPtr lptsz = ComMarshal.StringToHGlobalUni((string)mValue);
					BitConverter.GetBytes((int)lptsz).CopyTo(tProperty, 8);
					break;
				default:
					break;	
			} 			
			return tProperty;
		}

		/// <summary>
		/// Frees a binary property returned from MAPI
		/// </summary>
		/// <param name="property">The property</param>
		public static void FreeProperty(byte[] property)
		{
			MessagePropertyType pt = (MessagePropertyType)(BitConverter.ToInt16(property, 0));
			if (pt == MessagePropertyType.String)
			{
				IntPtr lpstr = (IntPtr)BitConverter.ToInt32(property, 8);
				ComMarshal.FreeHGlobal(lpstr);
			}
		}

		/// <summary>
		/// The type of this property.
		/// </summary>
		public MessagePropertyType PropertyType
		{
			get { return (MessagePropertyType)(mId & 0xFFFF); }
		}

		/// <summary>
		/// The id of this property.
		/// </summary>
		public short ID
		{
			get { return (short)(mId >> 0x10); }
		}

		/// <summary>
		/// The tag of this property.
		/// </summary>
		public MessageProperty PropertyId
		{
			get { return (MessageProperty)mId; }
			set { mId = (int)value; }
		}

		/// <summary>
		/// The value of this property.
		/// </summary>
		public object Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		/// <summary>
		/// Composes a Property tag from the type and id
		/// </summary>
		/// <param name="type">MessagePropertyType of the property.</param>		
		/// <param name="id">Id of the property</param>
		/// <returns>The integer representation of the Property Tag</returns>
		public static int PropTag (MessagePropertyType type, short id)
		{
			return ((ushort)id << 0x10) | (short)type;
		}

		/// <summary>
		/// Converts the properties to a Byte Array
		/// </summary>
		/// <param name="properties">array of property tags</param>
		/// <returns>binary representation of the PropTagArray</returns>
		public static byte[] PropTagArray(uint[] properties)
		{
			byte[] parray = new byte [(properties.Length + 1) * 4]; // number of longs in the array plus 1 for the length
			BitConverter.GetBytes(properties.Length).CopyTo(parray, 0);
			Buffer.BlockCopy(properties, 0, parray, 4, properties.Length*4);
			return parray;
		}

		/// <summary>
		/// Gets the type of the property from a tag
		/// </summary>
		/// <param name="property">The property tag</param>
		/// <returns>THe type of the property</returns>
		public static MessagePropertyType PropType(int property)
		{
			MessagePropertyType pt=(MessagePropertyType)(BitConverter.ToInt16(BitConverter.GetBytes(property), 0));
			return pt;
		}

		/// <summary>
		/// Reads the value of a property from unmanaged memory.
		/// </summary>
		/// <param name="pProperty">Pointer to the properties</param>
		/// <param name="offset">Offset from pointer where the property lives</param>
		/// <returns>The value of the property</returns>
		public static object PropertyValue(IntPtr pProperty, int offset)
		{
			int propTag=Marshal.ReadInt32(pProperty, offset);
			object val=null;
			MessagePropertyType type=PropType(propTag);
			switch (type)
			{	
				case MessagePropertyType.String:
					IntPtr propVal=(IntPtr)Marshal.ReadInt32(pProperty, offset + 8);
					val=Marshal.PtrToStringUni(propVal);
					break;
				case MessagePropertyType.Int32:
					val= Marshal.ReadInt32(pProperty, offset + 8);							
					break;
				case MessagePropertyType.Binary:					
					int length = Marshal.ReadInt32(pProperty, offset + 8);
					IntPtr pVal = (IntPtr)Marshal.ReadInt32(pProperty, offset + 12);
					byte[] bResult = new byte[length];
					Marshal.Copy(pVal, bResult, 0, length);
					val = bResult;
					break;
			}
			return val;		
		}
	}

	/// <summary>
	/// Represents a row of properties
	/// </summary>	
	internal class Row
	{
		Property[] mProps;
		internal Row(Property[] props)
		{
			mProps = props;
		}

		/// <summary>
		/// Gets the property at the specifed index
		/// </summary>
		public Property this[int index]
		{
			get{return mProps[index];}
		}

		/// <summary>
		/// Gets the number of properties in this row
		/// </summary>
		public int Count
		{
			get { return mProps.Length; }
		}

		public override string ToString()
		{
			string result = "";
			foreach (Property p in mProps)
			{
				result += p.PropertyId + ":" + p.Value + "\r\n";
			}
			return result;
		}

		internal byte[] ToByteArray()
		{
			//get the length
			int count = mProps.Length * 16;
			byte[] result = new byte[count];
			//iterate the array and call the ToByteArray method on each property
			for (int i = 0; i < mProps.Length; i++)
			{
				mProps[i].ToByteArray().CopyTo(result, (i * 16));
			}
			//return
			return result;
		}
	}
}
