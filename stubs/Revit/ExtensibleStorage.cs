// Stand-in for Revit's extensible storage: schemas of map fields, built once a process and looked up by GUID.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }

    public class FieldBuilder
    {
        internal FieldBuilder(Type keyType, Type valueType) { KeyType = keyType; ValueType = valueType; }
        internal Type KeyType { get; }
        internal Type ValueType { get; }
        public FieldBuilder SetSpec(ForgeTypeId spec) => this;
    }

    public class SchemaBuilder
    {
        readonly Guid m_Guid;
        readonly Dictionary<string, FieldBuilder> m_Fields = new Dictionary<string, FieldBuilder>();
        public SchemaBuilder(Guid guid) { m_Guid = guid; }
        /// <summary>
        /// Access levels, vendor id and schema name are dropped in this stub, while Revit stores
        /// and enforces them.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetVendorId(string vendorId) => this;
        public SchemaBuilder SetSchemaName(string name) => this;

        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType)
        {
            m_Fields.Add(fieldName, new FieldBuilder(keyType, valueType));
            return m_Fields[fieldName];
        }

        public Schema Finish()
        {
            var schema = new Schema(m_Fields);
            Schema.s_Schemas.Add(m_Guid, schema);
            return schema;
        }
    }

    public class Schema
    {
        internal static readonly Dictionary<Guid, Schema> s_Schemas = new Dictionary<Guid, Schema>();
        internal readonly Dictionary<string, FieldBuilder> m_Fields;
        internal Schema(Dictionary<string, FieldBuilder> fields) { m_Fields = fields; }
        public static Schema Lookup(Guid guid) => s_Schemas.TryGetValue(guid, out var schema) ? schema : null;
    }

    /// <summary>Values of map fields; what Get returns is a copy, so changing it changes no entity.</summary>
    public class Entity
    {
        readonly Dictionary<string, IDictionary> m_Values = new Dictionary<string, IDictionary>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        internal Entity(Entity other) : this(other.Schema)
        {
            foreach (var value in other.m_Values) m_Values[value.Key] = Copy(value.Key, value.Value);
        }

        internal Schema Schema { get; }
        public bool IsValid() => Schema != null;

        public T Get<T>(string fieldName) => (T)(object)Copy(fieldName, m_Values.TryGetValue(fieldName, out var value) ? value : null);
        /// <summary>
        /// The unit is ignored and values are kept as given, while Revit converts between that unit
        /// and internal units.
        /// </summary>
        public T Get<T>(string fieldName, ForgeTypeId unitTypeId) => Get<T>(fieldName);
        public void Set<T>(string fieldName, T value) { m_Values[fieldName] = Copy(fieldName, (IDictionary)value); }
        public void Set<T>(string fieldName, T value, ForgeTypeId unitTypeId) => Set(fieldName, value);

        IDictionary Copy(string fieldName, IDictionary source)
        {
            if (!IsValid()) throw new InvalidOperationException("The entity is not valid.");
            var field = Schema.m_Fields[fieldName];
            var copy = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
            if (source != null) foreach (DictionaryEntry entry in source) copy.Add(entry.Key, entry.Value);
            return copy;
        }
    }
}
