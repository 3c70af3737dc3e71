using System;
using System.Text;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Unique Identifier for PIM items derived from MAPI based data
    /// </summary>
    public class ItemId : IDisposable, IComparable
    {
        internal enum IDType
        {
            /// <summary>
            /// Type ID is POOM Type
            /// </summary>
            PoomID = 1,
            /// <summary>
            /// Type ID is MAPI Type
            /// </summary>
            MapiID = 2
        }
        #region Fields

        internal int poomId;
        internal byte[] mapiId;
        internal IDType idType;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemId"/> class with
        /// the given POOM type id
        /// </summary>
        /// <param name="id">POOM type id</param>
        public ItemId(int id)
        {
            this.poomId = id;
            this.idType = IDType.PoomID;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemId"/> class
        /// with the given MAPI type id
        /// </summary>
        /// <param name="id">MAPI type id</param>
        public ItemId(byte[] id)
        {
            this.mapiId = id;
            this.idType = IDType.MapiID;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a String that represents the current ItemId
        /// </summary>
        /// <returns>The string representation of the current ItemId</returns>
        public override string ToString()
        {
            switch (this.idType)
            {
                case IDType.PoomID:
                    return this.poomId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case IDType.MapiID:
                    StringBuilder sb = new StringBuilder(32);

                    foreach (byte b in this.mapiId)
                    {
                        sb.Append(b.ToString("X2"));
                    }
                    return sb.ToString();
                default:
                    return base.ToString();
            }
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            switch (this.idType)
            {
                case IDType.PoomID:
                    return this.poomId;
                case IDType.MapiID:
                    return this.ToString().GetHashCode();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="object"/>.</param>
        /// <returns>True if equal, otherwise false</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ItemId))
                return false;

            return this == (ItemId)obj;
        }

        /// <summary>
        /// Compares two object of the same type to see if they are equal
        /// </summary>
        /// <param name="x">item id</param>
        /// <param name="y">secondary item id</param>
        /// <returns>True if the objects are equal, otherwise false</returns>
        public static bool operator ==(ItemId x, ItemId y)
        {
            if (x is null && y is null)
                return true;

            if (x is not null && y is not null && x.idType == y.idType)
            {
                if (x.idType == IDType.PoomID)
                {
                    return x.poomId == y.poomId;
                }
                else
                {
                    MAPIUtilities.MessageStore.session.CompareEntryIDs(x.mapiId.Length, x.mapiId, y.mapiId.Length, y.mapiId, 0, out int result);
                    if (result != 0)
                        return true;
                    else
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares two object of the same type to see if they are not equal
        /// </summary>
        /// <param name="x">item id</param>
        /// <param name="y">secondary item id</param>
        /// <returns>True if the objects are not equal, otherwise false</returns>
        public static bool operator !=(ItemId x, ItemId y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Compares 2 ItemIds
        /// </summary>
        /// <param name="obj">ItemId</param>
        /// <returns>Return value description.
        /// Less than zero: The current instance precedes obj in the sort order.
        /// Zero: This current instance occurs in the same position in the sort order as obj.
        /// Greater than zero: The current instance follows obj in the sort order.
        /// </returns>
        public int CompareTo(object obj)
        {
            if (obj is null)
                return 1;

            if (this.idType == IDType.PoomID)
                return this.poomId.CompareTo(((ItemId) obj).poomId);
            else
                return string.CompareOrdinal(this.ToString(), obj.ToString());
        }

        /// <summary>
        /// Allows for shallow copy of an ItemId
        /// </summary>
        /// <returns>copy of an ItemId</returns>
        public ItemId Copy()
        {
            ItemId returnItem;
            switch (this.idType)
            {
                case IDType.MapiID:
                    byte[] b = (byte[])this.mapiId.Clone();
                    returnItem = new ItemId(b);
                    break;
                case IDType.PoomID:
                    returnItem = new ItemId(this.poomId);
                    break;
                default:
                    returnItem = null;
                    break;
            }

            return returnItem;
        }

        /// <summary>
        /// Gets the value of the Item Id
        /// </summary>
        public object Value
        {
            get
            {
                switch (idType)
                {
                    case IDType.PoomID:
                        return poomId;
                    case IDType.MapiID:
                        return mapiId;
                    default:
                        return 0;
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="ItemId"/> is reclaimed by garbage collection.
        /// </summary>
        public void Dispose()
        {
            this.mapiId = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="ItemId"/> is reclaimed by garbage collection.
        /// </summary>
        ~ItemId()
        {
            this.Dispose();
        }

        #endregion
    }
}
