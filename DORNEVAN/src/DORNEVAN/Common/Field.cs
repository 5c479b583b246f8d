/*
 * Abstract base for keyed, optionally indexed values stored in a binary stream. Serialise writes a
 * header (type name, key, index flag, index) and then the subclass value, and caches the bytes
 * until Dirty is called. Deserialise reads that header, builds the named subclass by reflection
 * and caches the exact bytes it read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DORNEVAN.Common
{
	public abstract class Field
	{
		public string Key;
		public int? Index;

		/// <summary>
		/// Starts true, so the first Serialise builds the cache.
		/// </summary>
		bool _dirty;
		byte[] _serialised;

		protected abstract void SerialiseValue(BinaryWriter writer);
		protected abstract bool CompareValue(Field field);
		protected abstract void DeserialiseValue(BinaryReader reader);

		protected Field()
		{
			_dirty = true;
		}

		protected void Dirty()
		{
			_dirty = true;
		}

		internal void Serialise(BinaryWriter writer)
		{
			if (_dirty)
			{
				using (var memory = new MemoryStream())
				{
					using (var fieldWriter = new BinaryWriter(memory))
					{
						fieldWriter.Write(this.GetType().Name);
						fieldWriter.Write(Key);
						fieldWriter.Write(Index.HasValue);
						if (Index.HasValue)
							fieldWriter.Write(Index.Value);
						SerialiseValue(fieldWriter);

						// GetBuffer can return a larger internal array, so only bytes up to
						// Position are kept.
						_serialised = memory.GetBuffer().Take((int)memory.Position).ToArray();
						_dirty = false;
					}
				}
			}
			writer.BaseStream.Write(_serialised, 0, _serialised.Length);
		}

		internal bool Compare(Field field)
		{
			return CompareValue(field);
		}

		internal static Field Deserialise(BinaryReader reader)
		{
			var start = reader.BaseStream.Position;

			// The subclass must be in this assembly's DORNEVAN.Common namespace and have a
			// parameterless constructor.
			var type = "DORNEVAN.Common." + reader.ReadString();

			var field = (Field)Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType(type));
			field.Key = reader.ReadString();
			var hasIndex = reader.ReadBoolean();
			if (hasIndex)
				field.Index = reader.ReadInt32();
			else
				field.Index = null;
			field.DeserialiseValue(reader);

			var end = reader.BaseStream.Position;

			// Re-reads the span just consumed as raw bytes, so re-serialising an unchanged field
			// re-emits them unchanged.
			reader.BaseStream.Position = start;
			field._serialised = reader.ReadBytes((int)(end - start));
			field._dirty = false;
			reader.BaseStream.Position = end;

			return field;
		}
	}
}
