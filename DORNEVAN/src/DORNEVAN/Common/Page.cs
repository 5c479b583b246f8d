/*
 * Stores a page as a dictionary of typed fields, keyed by a name or by a name, hyphen and index
 * for list entries. It persists the page either to IPlatform files or as ServerPage objects.
 * Subclasses build properties on the protected getters and setters. They can also flatten whole
 * objects or arrays into fields with SetObject and rebuild them with GetObject. Serialise writes
 * the field count and each field, optionally followed by metadata: summary, local and server
 * times, last modifier and deleted flag. Server transfers carry fields only. Dictionary reads and
 * writes run under a lock on the dictionary, and nested calls re-enter it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DORNEVAN.Common
{
    public class Page
    {
        /// <summary>
        /// Maps keys built by MakeDictionaryKey to fields: a plain key such as "pageversion", or
        /// key, hyphen and index such as "featurecode-2" for list entries.
        /// </summary>
        private Dictionary<string, Field> _fields;

        private const string _pageVersionFieldKey = "pageversion";

        public string Summary { get; private set; }
        public string Path { get; private set; }
        public DateTime LocalDateTime { get; private set; }
        public string OtherLastModifiedBy { get; private set; }
        public bool Deleted { get; internal set; }

        /// <summary>
        /// Compares only the serialised fields, byte for byte, and not summary, times or Deleted,
        /// so pages differing only in metadata count as equal.
        /// </summary>
        public bool EqualFields(Page page)
        {
            return ByteArrayEqual(Serialise(false), page.Serialise(false));
        }

        /// <summary>
        /// Kept as an ordinary IntField, so it travels with the fields in every serialisation,
        /// including the fields-only server form; reads 0 when absent.
        /// </summary>
        public int PageVersion
        {
            get
            {
                return DefaultValue<IntField, int>(
                    GetField<IntField>(_pageVersionFieldKey),
                    f => f.Value, 0);
            }
            set
            {
                SetField(new IntField() { Key = _pageVersionFieldKey, Value = value });
            }
        }

        /// <summary>
        /// New pages have no path and no server time, get LocalDateTime from Touch and an empty
        /// OtherLastModifiedBy; Summary stays null until a Save or load sets it.
        /// </summary>
        protected internal Page()
        {
            Path = null;
            Touch();
            ServerDateTime = null;
            Deleted = false;
            _fields = new Dictionary<string, Field>();
        }

        /// <summary>
        /// Copies metadata but no fields except PageVersion, which is written explicitly and so
        /// becomes a stored field even if the source lacked one (it then holds 0). Path and
        /// ServerDateTime are reset to null on the copy.
        /// </summary>
        protected Page(Page page)
        {
            Summary = page.Summary;
            Path = null;
            LocalDateTime = page.LocalDateTime;
            OtherLastModifiedBy = page.OtherLastModifiedBy;
            Deleted = page.Deleted;
            ServerDateTime = null;
            _fields = new Dictionary<string, Field>();
            PageVersion = page.PageVersion;
        }

        /// <summary>
        /// Reads the object tree under keyPrefix only while the caller's cached field is null,
        /// storing the result there; a null result is not kept, so it is read again on the next
        /// call.
        /// </summary>
        protected TObject GetObject<TObject>(string keyPrefix, ref TObject localField)
            where TObject : class
        {
            if (localField == null)
                localField = (TObject)GetObject(typeof(TObject), keyPrefix);
            return localField;
        }

        /// <summary>
        /// Flattens a value into fields under keyPrefix. An array stores its length at the prefix
        /// and each element at the prefix plus its index, with no separator. For prefix "size" and
        /// int[] {4,7} that gives "size"=2, "size0"=4 and "size1"=7. A null value writes nothing
        /// and leaves existing fields in place.
        /// </summary>
        protected void SetObject(string keyPrefix, object obj)
        {
            if (obj != null)
            {
                // Monitor locks are re-entrant, so the nested SetField and recursive SetObject
                // calls on this thread take this same lock again without blocking.
                lock (_fields)
                {
                    Type type = obj.GetType();

                    if (type.IsArray)
                    {
                        Array array = (Array)obj;
                        SetField(new IntField() { Key = keyPrefix, Value = array.Length });
                        for (int i = 0; i < array.Length; i++)
                            SetObject(keyPrefix + i, array.GetValue(i));
                    }
                    else if (type.Equals(typeof(bool)))
                        SetField(new BoolField() { Key = keyPrefix, Value = (bool)obj });
                    else if (type.Equals(typeof(DateTime)))
                        SetField(new DateField() { Key = keyPrefix, Value = (DateTime)obj });
                    else if (type.Equals(typeof(double)))
                        SetField(new DoubleField() { Key = keyPrefix, Value = (double)obj });
                    else if (type.Equals(typeof(int)))
                        SetField(new IntField() { Key = keyPrefix, Value = (int)obj });
                    else if (type.Equals(typeof(string)))
                        SetField(new StringField() { Key = keyPrefix, Value = (string)obj });
                    else
                    {
                        // Any other type is walked by its public properties, each stored at the
                        // prefix plus the lower-cased property name: property City under "addr"
                        // lands at "addrcity".
                        System.Reflection.PropertyInfo[] properties = type.GetProperties();
                        foreach (System.Reflection.PropertyInfo property in properties)
                            SetObject(keyPrefix + property.Name.ToLower(), property.GetValue(obj));
                    }
                }
            }
        }

        /// <summary>
        /// Returns defaultValue when field is null, which includes a field stored as another type
        /// since GetField then yields null; otherwise the value from valueGetter.
        /// </summary>
        protected TValue DefaultValue<TField, TValue>(TField field, Func<TField, TValue> valueGetter, TValue defaultValue)
            where TField : Field
        {
            if (field == null)
                return defaultValue;
            else
                return valueGetter(field);
        }

        /// <summary>
        /// A null list gives an empty list, never null.
        /// </summary>
        protected IList<TValue> DefaultValues<TField, TValue>(IList<TField> fields, Func<TField, TValue> valueGetter)
            where TField : Field
        {
            List<TValue> values = new List<TValue>();
            if (fields != null)
                values.AddRange(fields.Select(f => valueGetter(f)));
            return values;
        }

        /// <summary>
        /// Looks up the unindexed entry for key; the as cast yields null both when the key is
        /// absent and when the stored field is another type, e.g. a StringField read as IntField.
        /// </summary>
        protected TField GetField<TField>(string key)
            where TField : Field
        {
            Field field;
            Field outField;
            lock (_fields)
            {
                if (_fields.TryGetValue(MakeDictionaryKey(key, null), out field))
                    outField = field;
                else
                    outField = null;
            }
            return outField as TField;
        }

        /// <summary>
        /// Indexed lookup: ("featurecode", 2) reads the entry "featurecode-2".
        /// </summary>
        protected TField GetField<TField>(string key, int index)
            where TField : Field
        {
            Field field;
            Field outField;
            lock (_fields)
            {
                if (_fields.TryGetValue(MakeDictionaryKey(key, index), out field))
                    outField = field;
                else
                    outField = null;
            }
            return outField as TField;
        }

        /// <summary>
        /// Returns a snapshot of entries whose dictionary key starts with key and a hyphen,
        /// filtered to TField; order follows dictionary enumeration, so AppFeatures pairs entries
        /// by Index rather than list position.
        /// </summary>
        protected IList<TField> GetFields<TField>(string key)
            where TField : Field
        {
            lock (_fields)
                return _fields
                    .Where(p => p.Key.StartsWith(key + "-"))
                    .Select(p => p.Value)
                    .OfType<TField>()
                    .ToList();
        }

        /// <summary>
        /// Inserts or replaces the field at its computed key. If the field already there reports
        /// Compare true against the new one, the existing instance is kept. Otherwise the existing
        /// field is removed first, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        protected void SetField(Field field)
        {
            if (field == null)
                throw new ArgumentException();

            lock (_fields)
            {
                String dictionaryKey = MakeDictionaryKey(field.Key, field.Index);
                bool keepCurrent = false;

                if (_fields.ContainsKey(dictionaryKey))
                {
                    Field fieldCurrent = _fields[dictionaryKey];
                    if (fieldCurrent.Compare(field))
                        keepCurrent = true;
                    else
                        _fields.Remove(dictionaryKey);
                }

                if (!keepCurrent)
                    _fields.Add(dictionaryKey, field);
            }
        }

        /// <summary>
        /// Writes values as entries 0 to n-1, then removes entries of the same key at index n or
        /// above. With five stored and three set, only indices 0 to 2 remain. values is enumerated
        /// twice, by Select and by Count, so it must yield the same items each time. The other
        /// Set*Fields methods follow the same pattern.
        /// </summary>
        protected void SetBoolFields(string key, IEnumerable<bool> values)
        {
            lock (_fields)
            {
                values.Select((v, i) => new BoolField() { Key = key, Index = i, Value = v })
                    .ToList().ForEach(f => SetField(f));
                ClearFieldsAbove<BoolField>(key, values.Count());
            }
        }

        protected void SetDateFields(string key, IEnumerable<DateTime> values)
        {
            lock (_fields)
            {
                values.Select((v, i) => new DateField() { Key = key, Index = i, Value = v })
                    .ToList().ForEach(f => SetField(f));
                ClearFieldsAbove<DateField>(key, values.Count());
            }
        }

        protected void SetDoubleFields(string key, IEnumerable<double> values)
        {
            lock (_fields)
            {
                values.Select((v, i) => new DoubleField() { Key = key, Index = i, Value = v })
                    .ToList().ForEach(f => SetField(f));
                ClearFieldsAbove<DoubleField>(key, values.Count());
            }
        }

        protected void SetIntFields(string key, IEnumerable<int> values)
        {
            lock (_fields)
            {
                values.Select((v, i) => new IntField() { Key = key, Index = i, Value = v })
                    .ToList().ForEach(f => SetField(f));
                ClearFieldsAbove<IntField>(key, values.Count());
            }
        }

        protected void SetStringFields(string key, IEnumerable<string> values)
        {
            lock (_fields)
            {
                values.Select((v, i) => new StringField() { Key = key, Index = i, Value = v })
                    .ToList().ForEach(f => SetField(f));
                ClearFieldsAbove<StringField>(key, values.Count());
            }
        }

        /// <summary>
        /// Removes the unindexed entry only if it exists as TField, using its Key, which for an
        /// unindexed entry is also its dictionary key.
        /// </summary>
        protected void ClearField<TField>(string key) where TField : Field
        {
            lock (_fields)
            {
                TField field = GetField<TField>(key);
                if (field != null)
                    _fields.Remove(field.Key);
            }
        }

        /// <summary>
        /// Counts the indexed entries stored under key, i.e. dictionary keys beginning with key and
        /// a hyphen.
        /// </summary>
        protected int FieldCount<TField>(string key)
        {
            lock(_fields)
                return _fields.Where(p => p.Key.StartsWith(key + "-"))
                    .Select(p => int.Parse(p.Key.Split('-')[1])).Count();
        }

        /// <summary>
        /// Runs under the lock at the start of Serialise, before any bytes are written, so a
        /// subclass can push cached state into fields.
        /// </summary>
        protected virtual void BeforeSerialise() { }

        /// <summary>
        /// Runs under the lock after Deserialise has rebuilt the fields and any metadata.
        /// </summary>
        protected virtual void AfterDeserialise() { }

        /// <summary>
        /// Set by the server-side Save and by Load(ServerPage), carried over from the file by the
        /// local Save, and null on new pages and on copies.
        /// </summary>
        internal DateTime? ServerDateTime { get; private set; }

        /// <summary>
        /// Drops the extension and the first '/' segment: "app/notes/a.dat" becomes "notes/a"; a
        /// path with no '/' becomes an empty string.
        /// </summary>
        internal static string FilePathToPagePath(string path)
        {
            //trim off the extension
            path = path.Substring(0, path.Length - new FileInfo(path).Extension.Length);

            return String.Join("/", path.Split('/').Skip(1));
        }
        
        /// <summary>
        /// Returns the bytes written, or 0 when the file already holds exactly this page's
        /// serialised form with the new summary; nothing is written then and Path is not updated.
        /// </summary>
        internal int Save(IPlatform platform, string filePath, string summary)
        {
            int writeLength = 0;

            //update summary

            Summary = summary;

            //check if anything has changed
            byte[] fileBytes = platform.FileRead(filePath);
            if (fileBytes == null || !ByteArrayEqual(Serialise(true), fileBytes))
            {
                // Touch runs only after the comparison; touching first would set a new
                // LocalDateTime and make every save look like a change.
                Touch();

                //keep the server time of the stored file (or null if there is none)

                if (fileBytes != null)
                {
                    // The stored file, not this instance, supplies ServerDateTime, so a local save
                    // keeps whatever server time the file already recorded.
                    Page serverPage = new Page();
                    serverPage.Deserialise(fileBytes, true);
                    ServerDateTime = serverPage.ServerDateTime;
                }
                else
                    ServerDateTime = null;

                //write it

                byte[] serialisedBytes = Serialise(true);
                platform.FileWrite(filePath, serialisedBytes);
                Path = FilePathToPagePath(filePath);

                writeLength = serialisedBytes.Length;

            }

            return writeLength;
        }

        /// <summary>
        /// Writes a copy holding this page's fields and the given summary, with fresh metadata from
        /// the Page constructor: LocalDateTime now, no server time, not deleted. Serialise(false)
        /// still runs this page's BeforeSerialise. This page's own Path and metadata stay as they
        /// were; returns bytes written.
        /// </summary>
        internal int SaveCopy(IPlatform platform, string filePath, string summary)
        {
            byte[] bytes = Serialise(false);

            Page copyPage = new Page();
            copyPage.Deserialise(bytes, false);
            copyPage.Summary = summary;
            bytes = copyPage.Serialise(true);

            platform.FileWrite(filePath, bytes);
            copyPage.Path = FilePathToPagePath(filePath);

            return bytes.Length;
        }

        /// <summary>
        /// Save of a server copy: LocalDateTime and ServerDateTime both become dateTime so they
        /// match afterwards, and the file is written without any change check.
        /// </summary>
        internal int Save(IPlatform platform, string filePath, DateTime dateTime, string otherLastModifiedBy)
        {
            //update server details

            LocalDateTime = dateTime;
            ServerDateTime = dateTime;
            OtherLastModifiedBy = otherLastModifiedBy;

            //write it

            byte[] bytes = Serialise(true);
            platform.FileWrite(filePath, bytes);
            Path = FilePathToPagePath(filePath);
            return bytes.Length;
        }

        /// <summary>
        /// Upload form of the page: fields only, plus path and summary; times, last modifier and
        /// Deleted are not carried.
        /// </summary>
        internal ServerPage Save(string filePath)
        {
            return new ServerPage()
            {
                Path = FilePathToPagePath(filePath),
                Content = Serialise(false),
                Summary = Summary
            };
        }

        /// <summary>
        /// Returns the bytes read, or 0 when FileRead returns null, leaving the page unchanged in
        /// that case.
        /// </summary>
        internal int Load(IPlatform platform, string filePath)
        {
            int loadedLength = 0;

            byte[] fileBytes = platform.FileRead(filePath);
            if (fileBytes != null)
            {
                Deserialise(fileBytes, true);
                Path = FilePathToPagePath(filePath);

                loadedLength = fileBytes.Length;
            }

            return loadedLength;
        }

        /// <summary>
        /// Content holds fields only, so metadata comes from the ServerPage, with both times set to
        /// the server's; Deleted and Path are left as they were.
        /// </summary>
        internal void Load(ServerPage serverPage)
        {
            Deserialise(serverPage.Content, false);
            Summary = serverPage.Summary;
            LocalDateTime = serverPage.DateTime;
            ServerDateTime = serverPage.DateTime;
            OtherLastModifiedBy = serverPage.OtherLastModifiedBy;
        }

        /// <summary>
        /// Equal when both are null, or when both are non-null with the same length and identical
        /// bytes at each position.
        /// </summary>
        private bool ByteArrayEqual(byte[] array1, byte[] array2)
        {
            return (array1 == null && array2 == null) ||
                (array1 != null && array2 != null && array1.Length == array2.Length &&
                array1.Select((a, i) => new { Array1 = a, Index = i }).All(p => p.Array1 == array2[p.Index]));
        }

        /// <summary>
        /// Records a local change: current UTC time and no other last modifier.
        /// </summary>
        private void Touch()
        {
            LocalDateTime = DateTime.UtcNow;
            OtherLastModifiedBy = String.Empty;
        }

        /// <summary>
        /// ("items", null) gives "items"; ("items", 2) gives "items-2".
        /// </summary>
        private string MakeDictionaryKey(string fieldKey, int? fieldIndex)
        {
            return fieldKey + (fieldIndex.HasValue ? "-" + fieldIndex.Value : "");
        }

        /// <summary>
        /// ToList collects the matches before removal, because removing from a Dictionary while
        /// enumerating it throws; callers already hold the lock.
        /// </summary>
        private void ClearFieldsAbove<TField>(string key, int maximumIndex)
            where TField : Field
        {
            _fields.Select(p => p.Value)
                .Where(v => v.Key == key && v.Index >= maximumIndex)
                .OfType<TField>().ToList()
                .ForEach(v => _fields.Remove(MakeDictionaryKey(v.Key, v.Index)));
        }

        /// <summary>
        /// Layout: an Int32 field count and each field as Field.Serialise writes it. With metadata,
        /// these follow: summary, local time, a flag for the server time and the time if set, last
        /// modifier with null written as "", and Deleted. Deserialise reads the same order.
        /// </summary>
        private byte[] Serialise(bool includeMetadata)
        {
            lock (_fields)
            {
                BeforeSerialise();
                using (MemoryStream stream = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(_fields.Count);
                    _fields.ToList().ForEach(p => p.Value.Serialise(writer));
                    if (includeMetadata)
                    {
                        writer.Write(Summary);
                        DateField.BinaryWriteDateTime(writer, LocalDateTime);
                        writer.Write(ServerDateTime.HasValue);
                        if (ServerDateTime.HasValue)
                            DateField.BinaryWriteDateTime(writer, ServerDateTime.Value);
                        writer.Write(OtherLastModifiedBy ?? "");
                        writer.Write(Deleted);
                    }
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data, so only stream.Length bytes are kept.
                    return stream.GetBuffer().Take((int)stream.Length).ToArray();
                }
            }
        }

        private void Deserialise(byte[] bytes, bool includeMetadata)
        {
            lock (_fields)
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int count = reader.ReadInt32();
                    // Existing fields are dropped, so a field missing from bytes does not survive
                    // a load.
                    _fields.Clear();
                    while (count-- > 0)
                        SetField(Field.Deserialise(reader));
                    if (includeMetadata)
                    {
                        Summary = reader.ReadString();
                        LocalDateTime = DateField.BinaryReadDateTime(reader);
                        if (reader.ReadBoolean())
                            ServerDateTime = DateField.BinaryReadDateTime(reader);
                        else
                            ServerDateTime = null;
                        OtherLastModifiedBy = reader.ReadString();
                        // The "" written for a null modifier reads back as null, so Touch's empty
                        // string becomes null after a round trip.
                        OtherLastModifiedBy = (OtherLastModifiedBy == "" ? null : OtherLastModifiedBy);
                        Deleted = reader.ReadBoolean();
                    }
                }
                AfterDeserialise();
            }
        }

        /// <summary>
        /// Inverse of SetObject, using the same prefix scheme to rebuild a value of the given type.
        /// </summary>
        private object GetObject(Type type, string keyPrefix)
        {
            lock (_fields)
            {
                object obj = null;

                // An array with no length field comes back null. Missing scalars fall back to
                // false, DateTime.MinValue or 0, and nullables and strings to null.
                if (type.IsArray)
                {
                    IntField sizeField = GetField<IntField>(keyPrefix);
                    if (sizeField != null)
                    {
                        Array array = Array.CreateInstance(type.GetElementType(), sizeField.Value);
                        for (int i = 0; i < sizeField.Value; i++)
                            array.SetValue(GetObject(type.GetElementType(), keyPrefix + i), i);
                        obj = array;
                    }
                }
                else if (type.Equals(typeof(bool)))
                    obj = DefaultValue<BoolField, bool>(
                        GetField<BoolField>(keyPrefix),
                        f => f.Value, false);
                else if (type.Equals(typeof(bool?)))
                    obj = DefaultValue<BoolField, bool?>(
                        GetField<BoolField>(keyPrefix),
                        f => f.Value, null);
                else if (type.Equals(typeof(DateTime)))
                    obj = DefaultValue<DateField, DateTime>(
                        GetField<DateField>(keyPrefix),
                        f => f.Value, DateTime.MinValue);
                else if (type.Equals(typeof(DateTime?)))
                    obj = DefaultValue<DateField, DateTime?>(
                        GetField<DateField>(keyPrefix),
                        f => f.Value, null);
                else if (type.Equals(typeof(double)))
                    obj = DefaultValue<DoubleField, double>(
                        GetField<DoubleField>(keyPrefix),
                        f => f.Value, 0);
                else if (type.Equals(typeof(double?)))
                    obj = DefaultValue<DoubleField, double?>(
                        GetField<DoubleField>(keyPrefix),
                        f => f.Value, null);
                else if (type.Equals(typeof(int)))
                    obj = DefaultValue<IntField, int>(
                        GetField<IntField>(keyPrefix),
                        f => f.Value, 0);
                else if (type.Equals(typeof(int?)))
                    obj = DefaultValue<IntField, int?>(
                        GetField<IntField>(keyPrefix),
                        f => f.Value, null);
                else if (type.Equals(typeof(string)))
                    obj = DefaultValue<StringField, string>(
                        GetField<StringField>(keyPrefix),
                        f => f.Value, null);
                else
                {
                    // Other types need a public parameterless constructor for
                    // Activator.CreateInstance and writable public properties, each filled
                    // recursively from the prefix plus the lower-cased property name.
                    obj = Activator.CreateInstance(type);
                    System.Reflection.PropertyInfo[] properties = type.GetProperties();
                    foreach (System.Reflection.PropertyInfo property in properties)
                        property.SetValue(obj, GetObject(property.PropertyType, keyPrefix + property.Name.ToLower()));
                }

                return obj;
            }
        }

        /// <summary>
        /// Conflict kinds passed to ISynchronisationUserInterface.ResolveConflict.
        /// </summary>
        public enum ConflictType
        {
            DeleteModified,
            ModifiedModified,
        }

        /// <summary>
        /// Outcomes ISynchronisationUserInterface.ResolveConflict returns for a conflict.
        /// </summary>
        public enum ResolutionAction
        {
            KeepLocal,
            KeepServer,
            Skip,
            KeepBoth
        }
    }
}
