namespace InTheHand.WindowsMobile.PocketOutlook
{
   	using System;
	using System.Collections;

	/// <summary>
	/// Represents a collection of <see cref="EmailAccount"/> objects.
	/// </summary>
	public class EmailAccountCollection : ICollection, IDisposable
    {
        private ArrayList accounts;

        internal EmailAccountCollection()
        {
            accounts = new ArrayList();
        }

        internal void Add(EmailAccount ea)
        {
            accounts.Add(ea);
        }

        /// <summary>
        /// The number of message accounts found within the store.
        /// </summary>
        public int Count
        {
            get { return accounts.Count; }
        }

        /// <summary>
        /// Access an account at the specified index in the collection.
        /// </summary>
        public EmailAccount this[int index]
        {
            get { return (EmailAccount)accounts[index]; }
        }

        /// <summary>
        /// Access an account with the specified name.
        /// </summary>
        public EmailAccount this[string name]
        {
            get
            {
                foreach (EmailAccount ea in accounts)
                {
                    if (ea.Name == name)
                    {
                        return ea;
                    }
                }

                return null; 
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed
        /// and unmanaged resources; 
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (accounts != null)
                {
                    foreach (EmailAccount account in accounts)
                    {
                        account.Dispose();
                    }

                    accounts = null;
                }
            }
        }
        
        /// <summary>
        ///Immediately releases the unmanaged resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); 
        }

        /// <summary>
        /// Finalizes this <see cref="EmailAccountCollection"/> instance.
        /// </summary>
        ~EmailAccountCollection()
        {
            Dispose(false);
        }

        #region ICollection Members

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            if(array == null)
                throw new ArgumentNullException("array", "Null array reference");
            if(index < 0)
                throw new ArgumentOutOfRangeException("Index is out of range");
            if(array.Rank > 1)
                throw new ArgumentException("Array is multi-dimensional", "array");
            if(index+Count > array.Length)
                throw new ArgumentException("Array is not long enough", "array");

            // use our collection to fill our array
            accounts.CopyTo(array, index);
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new EmailAccountCollectionEnumerator(this);
        }

        #endregion
    }
}
