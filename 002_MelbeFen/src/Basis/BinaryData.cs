using System.Collections.Generic;
using System.IO;

namespace MelbeFen.Basis
{
	/// <summary>
	/// Byte buffer read from a file or written and saved. Integers are little-endian.
	/// Written bytes join the data on commit().
	/// </summary>
	public class BinaryData
	{
		private byte[]		mData = new byte[0];
		private int			mPos = 0;
		private List<byte>	mWrite = new List<byte>();

		public BinaryData()
		{
		}

		/// <summary>
		/// A missing file gives size 0.
		/// </summary>
		public BinaryData(string path)
		{
			if (File.Exists(path))
			{
				mData = File.ReadAllBytes(path);
			}
		}

		public byte[] getData()
		{
			return mData;
		}

		public int getSize()
		{
			return mData.Length;
		}

		public bool isEOF()
		{
			return mPos >= mData.Length;
		}

		/// <summary>
		/// Appends the written bytes to the data.
		/// </summary>
		public void commit()
		{
			byte[] data = new byte[mData.Length + mWrite.Count];
			mData.CopyTo(data, 0);
			mWrite.CopyTo(data, mData.Length);
			mData = data;
			mWrite.Clear();
		}

		public void saveFile(string path)
		{
			File.WriteAllBytes(path, mData);
		}

		private uint read_(int size)
		{
			uint value = 0;
			for (int i = 0; i < size; ++i)
			{
				value |= (uint)mData[mPos++] << (8 * i);
			}
			return value;
		}

		private void write_(int value, int size)
		{
			for (int i = 0; i < size; ++i)
			{
				mWrite.Add((byte)(value >> (8 * i)));
			}
		}

		public int readUnSigned1byte()
		{
			return (int)read_(1);
		}

		public int readSigned1byte()
		{
			return (sbyte)read_(1);
		}

		public int readUnSigned2byte()
		{
			return (int)read_(2);
		}

		public int readSigned2byte()
		{
			return (short)read_(2);
		}

		public uint readUnSigned4byte()
		{
			return read_(4);
		}

		public int readSigned4byte()
		{
			return (int)read_(4);
		}

		public void writeUnSigned1byte(int value)
		{
			write_(value, 1);
		}

		public void writeUnSigned2byte(int value)
		{
			write_(value, 2);
		}

		public void writeSigned2byte(int value)
		{
			write_(value, 2);
		}

		public void writeSigned4byte(int value)
		{
			write_(value, 4);
		}
	}
}
