using System;

namespace InTheHand.WindowsCE
{
    /// <summary>
    /// CEGuid struct.
    /// </summary>
    internal sealed class CEGuid
    {
		#region	Members
		
		/// <summary>Guid 4 Bytes 0</summary>
		private UInt32 Data1;
		/// <summary>Guid 4 Bytes 1</summary>
		private UInt32 Data2;
		/// <summary>Guid 4 Bytes 2</summary>
		private UInt32 Data3;
		/// <summary>Guid 4 Bytes 3</summary>
		private UInt32 Data4;
		
		#endregion

		#region Constructors & Destructors
		
		/// <summary>
		/// Internal Constructor
		/// </summary>
        internal CEGuid()
        {
			this.Data1 = 0;
			this.Data2 = 0;
			this.Data3 = 0;
			this.Data4 = 0;
        }
		
		#endregion

		#region Properties
		
        /// <summary>
        /// Gets the Guid that represents the system
        /// </summary>
        /// <value>The Guid that represents the system.</value>
        public static CEGuid System
        {
            get 
            {
                CEGuid ret = new CEGuid();
                ret.Data1 = 0;
                ret.Data2 = 0;
                ret.Data3 = 0;
                ret.Data4 = 0;
                return ret;
            }
        }

        /// <summary>
        /// Gets a Guid that represents an invalid guid.
        /// </summary>
        /// <value>A Guid that represents an invalid guid.</value>
        public static CEGuid Invalid
        {
            get
            {
                CEGuid ret = new CEGuid();
                ret.Data1 = UInt32.MaxValue;
                ret.Data2 = UInt32.MaxValue;
                ret.Data3 = UInt32.MaxValue;
                ret.Data4 = UInt32.MaxValue;
                return ret;
            }
        }

        /// <summary>
        /// Gets if the current guid is the system id.
        /// </summary>
        /// <value>Whether the current id is the system.</value>
        public bool IsSystem
        {
            get 
            {
                if ((Data1 == 0 &&
                    Data2 == 0 &&
                    Data3 == 0 &&
                    Data4 == 0))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets if the guid is invalid.
        /// </summary>
        /// <value>Whether the guid is invalid.</value>
        public bool IsInvalid
        {
            get 
            {
                if ((Data1 == UInt32.MaxValue &&
                    Data2 == UInt32.MaxValue &&
                    Data3 == UInt32.MaxValue &&
                    Data4 == UInt32.MaxValue))
                {
                    return true;
                }

                return false;
            }
        }

		#endregion
		
		#region	Methods
		
        /// <summary>
        /// Converts the current guid to its string representation.
        /// </summary>
        /// <returns>The converted string.</returns>
        public override string ToString()
        {
            return Data1.ToString() + "-" +
                Data2.ToString() + "-" +
                Data3.ToString() + "-" +
                Data4.ToString();
        }
		
		#endregion
    }
}
