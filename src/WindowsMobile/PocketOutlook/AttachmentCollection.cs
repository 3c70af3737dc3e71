namespace InTheHand.WindowsMobile.PocketOutlook
{
	using System;
	using System.Collections;
	using InTheHand.MAPI;

	/// <summary>
	/// This is a collection of <see cref="Attachment"/> objects associated with
	/// an <see cref="EmailMessage"/>.
	/// </summary>
	public class AttachmentCollection : IList
	{
		internal ArrayList attachmentList;

		/// <summary>
		/// Create an instance of an <see cref="AttachmentCollection"/>.
		/// </summary>
		public AttachmentCollection()
		{
			attachmentList = new ArrayList();
		}

		/// <summary>
		/// Add the specified attachment to this collection.
		/// </summary>
		/// <param name="attachment">The <see cref="Attachment"/> to add.</param>
		public void Add(Attachment attachment)
		{
			attachmentList.Add(attachment);
		}

		/// <summary>
		/// Clear this attachment collection of all of its attachments.
		/// </summary>
		public void Clear()
		{
			attachmentList.Clear();
		}

		/// <summary>
		/// Returns whether or not this collection contains the specified <see cref="Attachment"/>,
		/// </summary>
		/// <param name="value">The <see cref="Attachment"/> to search for.</param>
		/// <returns>True if the <see cref="Attachment"/> is found, false if not.</returns>
		public bool Contains(Attachment value)
		{
			return Contains((object)value);
		}

		/// <summary>
		/// Returns whether or not this collection contains the specified <see cref="Attachment"/>,
		/// </summary>
		/// <param name="value">The <see cref="Attachment"/> to search for.</param>
		/// <returns>True if the <see cref="Attachment"/> is found, false if not.</returns>
		public bool Contains(object value)
		{
			return attachmentList.Contains(value);
		}

		/// <summary>
		/// Copies the <see cref="AttachmentCollection"/> elements to an existing one-dimensional Array, 
		/// starting at the specified index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from AttachementCollection. 
		/// The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="index">The index of array at which copying begins.</param>
		public void CopyTo(Attachment[] array, int index)
		{
			attachmentList.CopyTo(array, index);
		}
		
		/// <summary>
		/// Copies the <see cref="AttachmentCollection"/> elements to an existing one-dimensional Array, 
		/// starting at the specified index.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from <see cref="AttachmentCollection"/>. 
		/// The Array must have zero-based indexing.</param>
		/// <param name="index">The index of array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			attachmentList.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of the specified attachment in the <see cref="AttachmentCollection"/>,
		/// </summary>
		/// <param name="value">The <see cref="Attachment"/> to locate.</param>
		/// <returns>The zero-based index of the first occurrence of the specified attachment in the <see cref="AttachmentCollection"/>.</returns>
		public int IndexOf(Attachment value)
		{
			return IndexOf((object)value);
		}
		
		/// <summary>
		/// Returns the zero-based index of the first occurrence of the specified attachment in the <see cref="AttachmentCollection"/>,
		/// </summary>
		/// <param name="value">The <see cref="Attachment"/> to locate.</param>
		/// <returns>The zero-based index of the first occurrence of the specified attachment in the <see cref="AttachmentCollection"/>.</returns>
		public int IndexOf(object value)
		{
			return attachmentList.IndexOf(value);
		}

		/// <summary>
		/// Inserts an <see cref="Attachment"/> to this collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the attachment should be inserted.</param>
		/// <param name="value">The <see cref="Attachment"/> to insert.</param>
		public void Insert(int index, Attachment value)
		{
			Insert(index, (object)value);
		}
		
		/// <summary>
		/// Inserts an <see cref="Attachment"/> to this collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the attachment should be inserted.</param>
		/// <param name="value">The <see cref="Attachment"/> to insert.</param>
		public void Insert(int index, object value)
		{
			attachmentList.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified <see cref="Attachment"/> from the collection.
		/// </summary>
		/// <param name="attachment">The <see cref="Attachment"/> to be removed.</param>
		public void Remove(Attachment attachment)
		{
			attachmentList.Remove(attachment);
		}
		
		/// <summary>
		/// Removes the element at the specified index of the <see cref="AttachmentCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			attachmentList.RemoveAt(index); 
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection of <see cref="Attachment"/>.
		/// </summary>
		/// <returns>An enumerator that can iterate through the collection of <see cref="Attachment"/>.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
    		return new AttachmentCollectionEnumerator(this);
		}

		int IList.Add(object value) 
		{
			return this.attachmentList.Add(value);
		}

		void IList.Remove(object value) 
		{
			this.attachmentList.Remove(value);
		}
		
		/// <summary>
		/// The number of <see cref="Attachment"/> objects in this collection.
		/// </summary>
		public int Count
		{
			get { return attachmentList.Count; }
		}
		
		/// <summary>
		/// Returns whether or not this collection is fixed in size.
		/// </summary>
		public bool IsFixedSize
		{
			get { return false; }
		}
		
		/// <summary>
		/// Returns whether or not this collection is readonly.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }	
		}

		/// <summary>
		/// Returns whether or not this collection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the <see cref="Attachment"/> at the specified index.
		/// </summary>
		public Attachment this[int index]
		{
			get { return (Attachment)attachmentList[index]; }
			set { attachmentList[index] = value; }
		}
		
		/// <summary>
		/// Gets the sync root.
		/// </summary>
		/// <value>The sync root.</value>
		public object SyncRoot
		{
			get { return this; }
		}
		
		object IList.this[int index]
		{
			get { return attachmentList[index]; }
			set { attachmentList[index] = value; }
		}

		private class AttachmentCollectionEnumerator : IEnumerator
		{
			private AttachmentCollection collection;
			private int index;
			
			public AttachmentCollectionEnumerator(AttachmentCollection collection)
			{
				this.collection = collection;
				this.index = -1;
			}
			
			#region IEnumerator
			
			public bool MoveNext()
			{
				index = index + 1;
				return index < collection.Count;
			}

        	public void Reset()
			{
				index = -1;
			}
			
			object IEnumerator.Current
			{
				get { return collection[index]; }
			}
			
			#endregion
		}
	}
}
