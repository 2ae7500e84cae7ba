/*
 * Reads a binary table: four signature bytes, a compressed column count, one type byte per column,
 * an int that is read and dropped, the column names, a compressed row count, and then the cells
 * row by row. Each type byte picks a prototype loader whose load creates a fresh Field for every
 * cell in that column. loadRow then copies one row into an instance of T by reflection; T's public
 * fields must match the column names in count, order and spelling.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class Table
{
    public string[] FieldName { get { return _field_name; } }
    public List<List<Field>> Data { get { return _row; } }

    public bool load(TableReader reader)
    {
        byte[] sign = reader.ReadBytes(4);
        // Any other signature returns false before anything more is read.
        if (sign[0] != 0x54 || sign[1] != 0x42 || sign[2] != 0x4C || sign[3] != 0x00)
        {
            return false;
        }

        ulong field_num = reader.ReadCompressedULong();

        _field_name = new string[field_num];
        FieldLoader[] loader = new FieldLoader[field_num];

        // The type bytes reuse the sign array. The low six bits give the type, and bit 0x40 marks
        // an array column.
        sign = reader.ReadBytes((int)field_num);
        reader.ReadInt();
        for (int i = 0; i < sign.Length; ++i)
        {
            bool isArray = ((sign[i] & 0x40) == 0x40);
            // A type code other than 1, 2 or 3 leaves loader[i] null, so reading any row then
            // throws.
            switch (sign[i] & 0x3f)
            {
                case 0x01:
                    if (isArray)
                        loader[i] = new FieldIntArray();
                    else
                        loader[i] = new FieldInt();
                    break;
                case 0x02:
                    if (isArray)
                        loader[i] = new FieldFloatArray();
                    else
                        loader[i] = new FieldFloat();
                    break;
                case 0x03:
                    if (isArray)
                        loader[i] = new FieldStringArray();
                    else
                        loader[i] = new FieldString();
                    break;
            }
            // Names are read in column order, after all type bytes and the dropped int.
            _field_name[i] = reader.ReadString();
        }

        ulong row_num = reader.ReadCompressedULong();

        // Rows are appended to _row, so a second load on the same Table adds to the earlier rows.
        for (int i = 0; i < (int)row_num; ++i)
        {
            _row.Add(new List<Field>());
            for (int j = 0; j < _field_name.Length; ++j)
            {
                _row[i].Add(loader[j].load(reader));
            }
        }
        return true;
    }

    public bool loadRow<T>(int row, out T res)
    {
        res = default(T);
        // row must be below Data.Count; the list indexer throws for any other value.
        if (_row == null || _row[row] == null)
            return false;

        Type t = typeof(T);
        FieldInfo[] fieldInfo = t.GetFields();
        if (_field_name.Length != fieldInfo.Length)
            return false;

        // T is boxed once so SetValue changes that box; setting fields directly on a struct res
        // would change a copy. A reference-type T starts as null here.
        object res1 = (object)res;
        for (int i = 0; i < fieldInfo.Length; ++i)
        {
            FieldInfo f = fieldInfo[i];
            if (f.Name != _field_name[i])
                return false;

            Field field = _row[row][i];
            // The cell's runtime class picks the value. The target field's type must accept it, or
            // SetValue throws.
            if (field is FieldInt)
                f.SetValue(res1, field.Int);
            else if (field is FieldFloat)
                f.SetValue(res1, field.Float);
            else if (field is FieldString)
                f.SetValue(res1, field.String);
            else if (field is FieldIntArray)
                f.SetValue(res1, field.IntArray);
            else if (field is FieldFloatArray)
                f.SetValue(res1, field.FloatArray);
            else if (field is FieldStringArray)
                f.SetValue(res1, field.StringArray);
            else
                return false;
        }
        res = (T)res1;
        return true;
    }

    public class Field
    {
        public virtual bool IsNull { get { return false; } }
        /// <summary>
        /// Each accessor throws InvalidType unless a subclass overrides it, so reading the wrong
        /// type fails loudly.
        /// </summary>
        public virtual int Int { get { throw new InvalidType(); } }
        public virtual float Float { get { throw new InvalidType(); } }
        public virtual string String { get { throw new InvalidType(); } }
        public virtual int[] IntArray { get { throw new InvalidType(); } }
        public virtual float[] FloatArray { get { throw new InvalidType(); } }
        public virtual string[] StringArray { get { throw new InvalidType(); } }
        public class InvalidType : Exception { }
    }

    /// <summary>
    /// Loaders act both as the prototypes held per column and as the cell objects that load
    /// returns.
    /// </summary>
    abstract class FieldLoader : Field
    {
        public abstract Field load(TableReader reader);
    }

    class FieldInt : FieldLoader
    {
        public override bool IsNull { get { return _null; } }
        public override int Int { get { return _value; } }
        public override Field load(TableReader reader)
        {
            // A null flag and an int are both read even when the flag is set, so every int cell
            // takes the same bytes.
            return new FieldInt
            {
                _null = reader.ReadBool(),
                _value = reader.ReadInt(),
            };
        }
        private int _value;
        private bool _null = true;
    };

    class FieldFloat : FieldLoader
    {
        public override bool IsNull { get { return _null; } }
        public override float Float { get { return _value; } }
        public override Field load(TableReader reader)
        {
            return new FieldFloat
            {
                _null = reader.ReadBool(),
                _value = reader.ReadFloat(),
            };
        }
        private float _value;
        private bool _null = true;

    };

    class FieldString : FieldLoader
    {
        /// <summary>
        /// String cells have no null flag, so IsNull stays false for them.
        /// </summary>
        public override string String { get { return _value; } }
        public override Field load(TableReader reader)
        {
            return new FieldString
            {
                _value = reader.ReadString(),
            };
        }
        private string _value;
    };

    class FieldIntArray : FieldLoader
    {
        public override int[] IntArray { get { return _value; } }

        public override Field load(TableReader reader)
        {
            FieldIntArray f = new FieldIntArray();
            // Arrays are stored as a compressed length followed by the elements. A length of 0
            // leaves _value null, not an empty array, as it does for every array type here.
            ulong size = reader.ReadCompressedULong();
            if (size > 0)
            {
                f._value = new int[size];
                for (int i = 0; i < f._value.Length; ++i)
                {
                    f._value[i] = reader.ReadInt();
                }
            }
            return f;
        }
        private int[] _value;
    }

    class FieldFloatArray : FieldLoader
    {
        public override float[] FloatArray { get { return _value; } }

        public override Field load(TableReader reader)
        {
            FieldFloatArray f = new FieldFloatArray();
            ulong size = reader.ReadCompressedULong();
            if (size > 0)
            {
                f._value = new float[size];
                for (int i = 0; i < f._value.Length; ++i)
                {
                    f._value[i] = reader.ReadFloat();
                }
            }
            return f;
        }
        private float[] _value;
    }

    class FieldStringArray : FieldLoader
    {
        public override string[] StringArray { get { return _value; } }

        public override Field load(TableReader reader)
        {
            FieldStringArray f = new FieldStringArray();
            ulong size = reader.ReadCompressedULong();
            if (size > 0)
            {
                f._value = new string[size];
                for (int i = 0; i < f._value.Length; ++i)
                {
                    f._value[i] = reader.ReadString();
                }
            }
            return f;
        }
        private string[] _value;
    }

    private string[] _field_name;
    private List<List<Field>> _row = new List<List<Field>>();
}
