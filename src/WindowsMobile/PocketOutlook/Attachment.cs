namespace InTheHand.WindowsMobile.PocketOutlook
{
	using System;
	using System.IO;
	using InTheHand.MAPI;
	using InTheHand.Runtime.InteropServices;
	using InTheHand.Runtime.InteropServices.ComTypes;

	/// <summary>
	/// This class represents an attachment found in a <see cref="Message"/> item.
	/// </summary>
	public class Attachment : IDisposable
	{
		private string filename;
		internal bool createdNew = false;
		internal InTheHand.MAPI.IMAPIProp attachment;
		private int length;

		internal Attachment(InTheHand.MAPI.IMAPIProp attach)
		{
			this.attachment = attach;
			filename = (string)MAPIUtilities.GetSingleProperty(attachment, (uint)MessageProperty.AttachmentFilename);
			this.length = (int)MAPIUtilities.GetSingleProperty(attachment, (uint)MessageProperty.AttachmentSize);
		}


		/// <summary>
		/// Create an <see cref="Attachment"/> for use with the <see cref="EmailMessage"/> class.
		/// </summary>
		/// <param name="fileName">The name of the file that will serve as the attachment.</param>
		/// <exception cref="System.ArgumentException"><paramref name="fileName"/> is NULL.</exception>
		/// <exception cref="System.ArgumentException"><paramref name="fileName"/> does not exist.</exception>
		public Attachment(string fileName)
		{
			if (File.Exists(fileName) == false)
			{
				throw new ArgumentException("fileName");
			}
			createdNew = true;
			this.Name = fileName;

			FileInfo info = new FileInfo(fileName);
			length = Convert.ToInt32(info.Length);
		}


		/// <summary>
		/// The name associated with the attachment.
		/// </summary>
		/// <exception cref="System.ArgumentException">Output name is NULL.</exception>
		/// <exception cref="System.ArgumentException">input name does not exist.</exception>
		public string Name
		{
			get { return filename; }
			set
			{
				if (File.Exists(value) == false)
				{
					throw new ArgumentException("The file needed for the attachment does not exist.", "filename");
				}

				filename = value;
			}
		}

		/// <summary>
		/// The length of the attachment.
		/// </summary>
		public int Length
		{
			get { return this.length; }
		}

		/// <summary>
		/// Save the attachment to the path specified.
		/// </summary>
		/// <param name="path">The path of the destination file.</param>
		public void Save(string path)
		{
			if (File.Exists(path))
			{
				throw new ArgumentException("Specified filename already exists");
			}

			if (this.attachment == null)
			{
				File.Copy(filename, path);
			}
			else
			{
				BinaryWriter output = new BinaryWriter(new FileStream(path, FileMode.CreateNew, FileAccess.Write));
				byte[] buffer = new byte[128];
				Stream data = AttachmentData;
				int bytesRead = data == null ? 0 : data.Read(buffer, 0, buffer.Length);
				while (bytesRead > 0)
				{
					output.Write(buffer, 0, bytesRead);
					bytesRead = data.Read(buffer, 0, buffer.Length);
				}
				output.Close();
				if (data != null)
					data.Close();
			}
		}

		/// <summary>
		/// A stream of data that holds the information of this attachment.
		/// </summary>
		public Stream AttachmentData
		{
			get
			{
				if (this.attachment == null)
				{
					return new FileStream(filename, FileMode.Open);
				}

				System.IntPtr ptr;
				this.attachment.OpenProperty((uint)MessageProperty.AttachmentDataBin, 0, 0, 1, out ptr);
				if (ptr != System.IntPtr.Zero)
				{
					InTheHand.Runtime.InteropServices.ComTypes.IStream stm = (IStream)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(ptr, typeof(InTheHand.Runtime.InteropServices.ComTypes.IStream));
					return new ComStream(stm);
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
			if (this.attachment != null)
			{
				Marshal2.ReleaseComObject(this.attachment);
				this.attachment = null;
			}
		}

		/// <summary>
		///Immediately releases the unmanaged resources used by this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Finalizes this <see cref="Attachment"/> instance.
		/// </summary>
		~Attachment()
		{
			Dispose(false);
		}
	}
}
