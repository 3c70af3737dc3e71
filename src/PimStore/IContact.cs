/*
 * Reads and writes the fields of one contact item held by a ComObject, and exposes its save,
 * delete, copy, display and id members. Field getters call PropertyGet with a fixed integer and a
 * variant type, then cast the returned object. Setters and actions call Invoke with a fixed
 * integer, and setters also pass a one-element argument array. The integers run in steps of four:
 * 28 to 224 for the getters, 228 to 424 for the setters in the same field order, then 428 to 452
 * for the remaining members. Every read hands its result back through an out parameter, so callers
 * write get_FirstName(out s).
 */
using System;
using System.Runtime.InteropServices;
using InTheHand;
using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsCE;
using VarEnum = InTheHand.Runtime.InteropServices.VarEnum;

namespace InTheHand.PimStore
{
    /// <summary>
    /// Each member is a thin wrapper with no checks or caching, so every call reaches the base
    /// class, and any exception thrown there reaches the caller unchanged.
    /// </summary>
    internal class IContact : ComObject
    {
        /// <summary>
        /// PropertyGet returns object, so the (DateTime) cast unboxes it: a boxed DateTime comes
        /// back as is, while a null result would throw NullReferenceException here rather than
        /// yield a default date.
        /// </summary>
        public void get_Birthday(out DateTime pst)
        {
            pst = (DateTime)base.PropertyGet(28, VarEnum.VT_DATE);
        }

        public void get_Anniversary(out DateTime pst)
        {
            pst = (DateTime)base.PropertyGet(32, VarEnum.VT_DATE);
        }

        /// <summary>
        /// String getters cast with (string), which passes a null result through as null and throws
        /// InvalidCastException if the base returns any other type.
        /// </summary>
        public void get_BusinessFaxNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(36, VarEnum.VT_BSTR);
        }

        public void get_CompanyName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(40, VarEnum.VT_BSTR);
        }

        public void get_Department(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(44, VarEnum.VT_BSTR);
        }

        public void get_Email1Address(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(48, VarEnum.VT_BSTR);
        }

        public void get_MobileTelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(52, VarEnum.VT_BSTR);
        }

        public void get_OfficeLocation(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(56, VarEnum.VT_BSTR);
        }

        public void get_PagerNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(60, VarEnum.VT_BSTR);
        }

        public void get_BusinessTelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(64, VarEnum.VT_BSTR);
        }

        public void get_JobTitle(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(68, VarEnum.VT_BSTR);
        }

        public void get_HomeTelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(72, VarEnum.VT_BSTR);
        }

        public void get_Email2Address(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(76, VarEnum.VT_BSTR);
        }

        public void get_Spouse(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(80, VarEnum.VT_BSTR);
        }

        public void get_Email3Address(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(84, VarEnum.VT_BSTR);
        }

        /// <summary>
        /// Home2TelephoneNumber has its own number, 88, separate from HomeTelephoneNumber at 72;
        /// Business2TelephoneNumber likewise uses 120, next to BusinessTelephoneNumber at 64.
        /// </summary>
        public void get_Home2TelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(88, VarEnum.VT_BSTR);
        }

        public void get_HomeFaxNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(92, VarEnum.VT_BSTR);
        }

        public void get_CarTelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(96, VarEnum.VT_BSTR);
        }

        public void get_AssistantName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(100, VarEnum.VT_BSTR);
        }

        public void get_AssistantTelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(104, VarEnum.VT_BSTR);
        }

        public void get_Children(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(108, VarEnum.VT_BSTR);
        }

        public void get_Categories(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(112, VarEnum.VT_BSTR);
        }

        public void get_WebPage(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(116, VarEnum.VT_BSTR);
        }

        public void get_Business2TelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(120, VarEnum.VT_BSTR);
        }

        /// <summary>
        /// The name parts Title, FirstName, MiddleName, LastName and Suffix are separate fields at
        /// 124 to 140, and nothing here builds a full name from them.
        /// </summary>
        public void get_Title(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(124, VarEnum.VT_BSTR);
        }

        public void get_FirstName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(128, VarEnum.VT_BSTR);
        }

        public void get_MiddleName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(132, VarEnum.VT_BSTR);
        }

        public void get_LastName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(136, VarEnum.VT_BSTR);
        }

        public void get_Suffix(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(140, VarEnum.VT_BSTR);
        }

        /// <summary>
        /// The home, other and business address groups each take five numbers in the same field
        /// order (street, city, state, postal code, country), starting at 144, 164 and 184.
        /// </summary>
        public void get_HomeAddressStreet(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(144, VarEnum.VT_BSTR);
        }

        public void get_HomeAddressCity(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(148, VarEnum.VT_BSTR);
        }

        public void get_HomeAddressState(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(152, VarEnum.VT_BSTR);
        }

        public void get_HomeAddressPostalCode(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(156, VarEnum.VT_BSTR);
        }

        public void get_HomeAddressCountry(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(160, VarEnum.VT_BSTR);
        }

        public void get_OtherAddressStreet(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(164, VarEnum.VT_BSTR);
        }

        public void get_OtherAddressCity(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(168, VarEnum.VT_BSTR);
        }

        public void get_OtherAddressState(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(172, VarEnum.VT_BSTR);
        }

        public void get_OtherAddressPostalCode(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(176, VarEnum.VT_BSTR);
        }

        public void get_OtherAddressCountry(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(180, VarEnum.VT_BSTR);
        }

        public void get_BusinessAddressStreet(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(184, VarEnum.VT_BSTR);
        }

        public void get_BusinessAddressCity(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(188, VarEnum.VT_BSTR);
        }

        public void get_BusinessAddressState(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(192, VarEnum.VT_BSTR);
        }

        public void get_BusinessAddressPostalCode(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(196, VarEnum.VT_BSTR);
        }

        public void get_BusinessAddressCountry(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(200, VarEnum.VT_BSTR);
        }

        public void get_RadioTelephoneNumber(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(204, VarEnum.VT_BSTR);
        }

        public void get_FileAs(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(208, VarEnum.VT_BSTR);
        }

        /// <summary>
        /// Body is read as one string through PropertyGet, while the BodyInk members move a CEBlob
        /// and use Invoke for both reading and writing.
        /// </summary>
        public void get_Body(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(212, VarEnum.VT_BSTR);
        }

        public void get_YomiCompanyName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(216, VarEnum.VT_BSTR);
        }

        public void get_YomiFirstName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(220, VarEnum.VT_BSTR);
        }

        public void get_YomiLastName(out string ppwsz)
        {
            ppwsz = (string)base.PropertyGet(224, VarEnum.VT_BSTR);
        }

        /// <summary>
        /// Setters pass their value as the single element of an object array, so the DateTime is
        /// boxed for Invoke; each setter's number is its getter's number plus 200, here 28 + 200 =
        /// 228.
        /// </summary>
        public void put_Birthday(DateTime st)
        {
            base.Invoke(228, new object[] { st });
        }

        public void put_Anniversary(DateTime st)
        {
            base.Invoke(232, new object[] { st });
        }

        /// <summary>
        /// String setters pass the reference as given, so a null string reaches Invoke as a null
        /// array element with no check here.
        /// </summary>
        public void put_BusinessFaxNumber(string pwsz)
        {
            base.Invoke(236, new object[] { pwsz });
        }

        public void put_CompanyName(string pwsz)
        {
            base.Invoke(240, new object[] { pwsz });
        }

        public void put_Department(string pwsz)
        {
            base.Invoke(244, new object[] { pwsz });
        }

        public void put_Email1Address(string pwsz)
        {
            base.Invoke(248, new object[] { pwsz });
        }

        public void put_MobileTelephoneNumber(string pwsz)
        {
            base.Invoke(252, new object[] { pwsz });
        }

        public void put_OfficeLocation(string pwsz)
        {
            base.Invoke(256, new object[] { pwsz });
        }

        public void put_PagerNumber(string pwsz)
        {
            base.Invoke(260, new object[] { pwsz });
        }

        public void put_BusinessTelephoneNumber(string pwsz)
        {
            base.Invoke(264, new object[] { pwsz });
        }

        public void put_JobTitle(string pwsz)
        {
            base.Invoke(268, new object[] { pwsz });
        }

        public void put_HomeTelephoneNumber(string pwsz)
        {
            base.Invoke(272, new object[] { pwsz });
        }

        public void put_Email2Address(string pwsz)
        {
            base.Invoke(276, new object[] { pwsz });
        }

        public void put_Spouse(string pwsz)
        {
            base.Invoke(280, new object[] { pwsz });
        }

        public void put_Email3Address(string pwsz)
        {
            base.Invoke(284, new object[] { pwsz });
        }

        public void put_Home2TelephoneNumber(string pwsz)
        {
            base.Invoke(288, new object[] { pwsz });
        }

        public void put_HomeFaxNumber(string pwsz)
        {
            base.Invoke(292, new object[] { pwsz });
        }

        public void put_CarTelephoneNumber(string pwsz)
        {
            base.Invoke(296, new object[] { pwsz });
        }

        public void put_AssistantName(string pwsz)
        {
            base.Invoke(300, new object[] { pwsz });
        }

        public void put_AssistantTelephoneNumber(string pwsz)
        {
            base.Invoke(304, new object[] { pwsz });
        }

        public void put_Children(string pwsz)
        {
            base.Invoke(308, new object[] { pwsz });
        }

        public void put_Categories(string pwsz)
        {
            base.Invoke(312, new object[] { pwsz });
        }

        public void put_WebPage(string pwsz)
        {
            base.Invoke(316, new object[] { pwsz });
        }

        public void put_Business2TelephoneNumber(string pwsz)
        {
            base.Invoke(320, new object[] { pwsz });
        }

        public void put_Title(string pwsz)
        {
            base.Invoke(324, new object[] { pwsz });
        }

        public void put_FirstName(string pwsz)
        {
            base.Invoke(328, new object[] { pwsz });
        }

        public void put_MiddleName(string pwsz)
        {
            base.Invoke(332, new object[] { pwsz });
        }

        public void put_LastName(string pwsz)
        {
            base.Invoke(336, new object[] { pwsz });
        }

        public void put_Suffix(string pwsz)
        {
            base.Invoke(340, new object[] { pwsz });
        }

        /// <summary>
        /// Address setters repeat the getter groups in the same order, each 200 above its getter;
        /// for example, HomeAddressStreet reads at 144 and writes at 144 + 200 = 344.
        /// </summary>
        public void put_HomeAddressStreet(string pwsz)
        {
            base.Invoke(344, new object[] { pwsz });
        }

        public void put_HomeAddressCity(string pwsz)
        {
            base.Invoke(348, new object[] { pwsz });
        }

        public void put_HomeAddressState(string pwsz)
        {
            base.Invoke(352, new object[] { pwsz });
        }

        public void put_HomeAddressPostalCode(string pwsz)
        {
            base.Invoke(356, new object[] { pwsz });
        }

        public void put_HomeAddressCountry(string pwsz)
        {
            base.Invoke(360, new object[] { pwsz });
        }

        public void put_OtherAddressStreet(string pwsz)
        {
            base.Invoke(364, new object[] { pwsz });
        }

        public void put_OtherAddressCity(string pwsz)
        {
            base.Invoke(368, new object[] { pwsz });
        }

        public void put_OtherAddressState(string pwsz)
        {
            base.Invoke(372, new object[] { pwsz });
        }

        public void put_OtherAddressPostalCode(string pwsz)
        {
            base.Invoke(376, new object[] { pwsz });
        }

        public void put_OtherAddressCountry(string pwsz)
        {
            base.Invoke(380, new object[] { pwsz });
        }

        public void put_BusinessAddressStreet(string pwsz)
        {
            base.Invoke(384, new object[] { pwsz });
        }

        public void put_BusinessAddressCity(string pwsz)
        {
            base.Invoke(388, new object[] { pwsz });
        }

        public void put_BusinessAddressState(string pwsz)
        {
            base.Invoke(392, new object[] { pwsz });
        }

        public void put_BusinessAddressPostalCode(string pwsz)
        {
            base.Invoke(396, new object[] { pwsz });
        }

        public void put_BusinessAddressCountry(string pwsz)
        {
            base.Invoke(400, new object[] { pwsz });
        }

        public void put_RadioTelephoneNumber(string pwsz)
        {
            base.Invoke(404, new object[] { pwsz });
        }

        public void put_FileAs(string pwsz)
        {
            base.Invoke(408, new object[] { pwsz });
        }

        public void put_Body(string pwsz)
        {
            base.Invoke(412, new object[] { pwsz });
        }

        public void put_YomiCompanyName(string pwsz)
        {
            base.Invoke(416, new object[] { pwsz });
        }

        public void put_YomiFirstName(string pwsz)
        {
            base.Invoke(420, new object[] { pwsz });
        }

        public void put_YomiLastName(string pwsz)
        {
            base.Invoke(424, new object[] { pwsz });
        }

        /// <summary>
        /// Save, Delete and Display call the argument-free Invoke overload, and their numbers
        /// continue the sequence after the last setter at 424.
        /// </summary>
        public void Save()
        {
            base.Invoke(428);
        }

        public void Delete()
        {
            base.Invoke(432);
        }

        /// <summary>
        /// Reads a raw interface pointer through PropertyGet with VT_UNKNOWN and unboxes it as
        /// IntPtr. Marshal2.GetTypedObjectForIUnknown then wraps it as a new IContact, so the copy
        /// is used through the same accessors as the original.
        /// </summary>
        public void Copy(out IContact ppolCopy)
        {
            IntPtr pCopy = (IntPtr)base.PropertyGet(436, VarEnum.VT_UNKNOWN);

            // A zero pointer means no object came back, and the copy is reported as null instead
            // of being wrapped.
            if (pCopy != IntPtr.Zero)
            {
                ppolCopy = (IContact)Marshal2.GetTypedObjectForIUnknown(pCopy, typeof(IContact));
            }
            else
            {
                ppolCopy = null;
            }
        }

        public void Display()
        {
            base.Invoke(440);
        }

        /// <summary>
        /// Unboxing requires the exact boxed type, so a result that is not a boxed Int32 throws
        /// InvalidCastException.
        /// </summary>
        public void get_Oid(out int poid)
        {
            poid = (int)base.PropertyGet(444, VarEnum.VT_I4);
        }

        /// <summary>
        /// Passes the blob to Invoke inside a GCHandle rather than passing the struct itself. The
        /// blob's lpByte buffer is not freed here, so releasing it with CEBlob.Free remains the
        /// caller's job.
        /// </summary>
        public void put_BodyInk(ref CEBlob pcebl)
        {
            GCHandle handle = GCHandleHelper.Alloc(pcebl);

            try
            {
                base.Invoke(448, new object[] { handle });
            }
            finally
            {
                // Runs on both success and failure, so the handle does not outlive the call even
                // when Invoke throws.
                handle.Free();
            }
        }

        /// <summary>
        /// Wraps an empty CEBlob in a handle, lets Invoke fill the handle's target, then reads the
        /// target back; ToByteArray on the result gives the bytes as a managed array.
        /// </summary>
        public void get_BodyInk(out CEBlob pcebl)
        {
            GCHandle handle = GCHandleHelper.Alloc(new CEBlob());

            try
            {
                base.Invoke(452, new object[] { handle });
                // Target must be read before the finally block calls handle.Free, because a freed
                // GCHandle can no longer return its target.
                pcebl = (CEBlob)handle.Target;
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
