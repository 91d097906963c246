// Stand-in for the framework's growable binary stream that reads and writes primitive values.
using System;
using System.IO;
using System.Text;

namespace Cyrotor.IO
{
	public class BinaryMemoryStream : IDisposable
	{
		private readonly MemoryStream stream;

		private readonly BinaryReader reader;

		private readonly BinaryWriter writer;

		public BinaryMemoryStream() : this(256)
		{
		}

		public BinaryMemoryStream(int capacity)
		{
			this.stream = new MemoryStream(capacity);
			this.reader = new BinaryReader(this.stream, Encoding.UTF8, true);
			this.writer = new BinaryWriter(this.stream, Encoding.UTF8, true);
		}

		public BinaryMemoryStream(byte[] buffer)
		{
			this.stream = new MemoryStream();
			this.stream.Write(buffer, 0, buffer.Length);
			this.stream.Position = 0;
			this.reader = new BinaryReader(this.stream, Encoding.UTF8, true);
			this.writer = new BinaryWriter(this.stream, Encoding.UTF8, true);
		}

		public long Position
		{
			get
			{
				return this.stream.Position;
			}
			set
			{
				this.stream.Position = value;
			}
		}

		public long Length
		{
			get
			{
				return this.stream.Length;
			}
		}

		public Stream BaseStream
		{
			get
			{
				return this.stream;
			}
		}

		public byte[] ToArray()
		{
			return this.stream.ToArray();
		}

		public long Seek(long offset, SeekOrigin origin)
		{
			return this.stream.Seek(offset, origin);
		}

		public void Reset()
		{
			this.stream.Position = 0;
		}

		public void Clear()
		{
			this.stream.SetLength(0);
		}

		public void Write(bool value)
		{
			this.writer.Write(value);
		}

		public void Write(byte value)
		{
			this.writer.Write(value);
		}

		public void Write(sbyte value)
		{
			this.writer.Write(value);
		}

		public void Write(short value)
		{
			this.writer.Write(value);
		}

		public void Write(ushort value)
		{
			this.writer.Write(value);
		}

		public void Write(int value)
		{
			this.writer.Write(value);
		}

		public void Write(uint value)
		{
			this.writer.Write(value);
		}

		public void Write(long value)
		{
			this.writer.Write(value);
		}

		public void Write(ulong value)
		{
			this.writer.Write(value);
		}

		public void Write(float value)
		{
			this.writer.Write(value);
		}

		public void Write(double value)
		{
			this.writer.Write(value);
		}

		public void Write(string value)
		{
			this.writer.Write(value ?? string.Empty);
		}

		public void Write(byte[] value)
		{
			value = value ?? new byte[0];
			this.writer.Write(value.Length);
			this.writer.Write(value);
		}

		public void Write(byte[] value, CompressionMode compressionMode)
		{
			this.Write(value);
		}

		public void Write(byte[] value, int index, int count)
		{
			this.writer.Write(value, index, count);
		}

		public bool ReadBoolean()
		{
			return this.reader.ReadBoolean();
		}

		public byte ReadByte()
		{
			return this.reader.ReadByte();
		}

		public sbyte ReadSByte()
		{
			return this.reader.ReadSByte();
		}

		public short ReadInt16()
		{
			return this.reader.ReadInt16();
		}

		public ushort ReadUInt16()
		{
			return this.reader.ReadUInt16();
		}

		public int ReadInt32()
		{
			return this.reader.ReadInt32();
		}

		public uint ReadUInt32()
		{
			return this.reader.ReadUInt32();
		}

		public long ReadInt64()
		{
			return this.reader.ReadInt64();
		}

		public ulong ReadUInt64()
		{
			return this.reader.ReadUInt64();
		}

		public float ReadSingle()
		{
			return this.reader.ReadSingle();
		}

		public double ReadDouble()
		{
			return this.reader.ReadDouble();
		}

		public string ReadString()
		{
			return this.reader.ReadString();
		}

		public byte[] ReadBytes()
		{
			return this.reader.ReadBytes(this.reader.ReadInt32());
		}

		public byte[] ReadBytes(int count)
		{
			return this.reader.ReadBytes(count);
		}

		public void Dispose()
		{
			this.reader.Dispose();
			this.writer.Dispose();
			this.stream.Dispose();
		}
	}
}
