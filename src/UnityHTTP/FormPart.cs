/*
 * Serves one multipart/form-data part as a readable sequence: first a generated
 * boundary-and-headers block, then the bytes of a supplied stream. Read moves a single position
 * counter across both, in that order.
 */
using System;
using System.Text;
using System.IO;

namespace UnityHTTP {
	public class FormPart {
		private byte[] header;
		private Stream contents;
		private int position; // Current position in the stream, where 0 is the beginning of 'header'.

		public FormPart(string fieldName, string mimeType, string boundary, Stream contents, string fileName = null)
		{
			string disposition = string.Empty;
			if (fileName != null)
				disposition = "; filename=\"" + fileName + "\"";

			header = Encoding.ASCII.GetBytes("\r\n--" + boundary+ "\r\nContent-Type: " + mimeType + "\r\nContent-disposition: form-data; name=\"" + fieldName + "\"" + disposition + "\r\n\r\n");
			this.contents = contents;
		}

		public long Length {
			get { return header.Length + contents.Length; }
		}

		public int Read(byte[] buffer, int offset, int size)
		{
			int written = 0;

			// Check whether there is header-data to write.
			if (position < header.Length) {
				// Copies whatever is left of the header, but never more than size. Example: with
				// header 40, position 32 and size 16, n is 8, and the other 8 bytes come from
				// contents.
				int n = (header.Length - position > size ? size : header.Length - position);
				Array.Copy(header, position, buffer, offset, n);
				written += n;
				position += n;
			}

			if (written >= size) {
				return written;
			}

			// Read the rest from the stream.
			int r = contents.Read(buffer, written + offset, size - written);
			written += r;
			position += r;

			return written;
		}

		public void Dispose()
		{
			header = null;

			// The part owns contents and closes it here.
			contents.Close();
		}
	}


}
