/*
 * Lets subclasses read and write their public fields by position, or look fields up by name,
 * through reflection; each call fetches the field list again.
 */
using System.Reflection;

public class ReflectionData
{
    public ReflectionData()
    {

    }

    public bool setFieldValue(int index, object value)
    {
        FieldInfo[] fieldsInfo = this.GetType().GetFields();
        // Only an index at or past the field count becomes false; a position refers to the order
        // GetFields returns.
        if (index >= fieldsInfo.Length)
        {
            return false;
        }
        fieldsInfo[index].SetValue(this, value);
        return true;
    }

    public T getFieldValue<T>(int index)
    {
        FieldInfo[] fieldsInfo = this.GetType().GetFields();
        if (index >= fieldsInfo.Length)
        {
            return default(T);
        }
        // The cast throws when the stored value is not a T, and a boxed value type must match T
        // exactly.
        return (T)fieldsInfo[index].GetValue(this);
    }

    public object getFieldValue(int index)
    {
        FieldInfo[] fieldsInfo = this.GetType().GetFields();
        if (index >= fieldsInfo.Length)
        {
            return null;
        }
        return fieldsInfo[index].GetValue(this);
    }

    public FieldInfo getFiled(int index)
    {
        FieldInfo[] fieldsInfo = this.GetType().GetFields();
        if (index >= fieldsInfo.Length)
        {
            return null;
        }
        return fieldsInfo[index];
    }

    public FieldInfo getFiled(string name)
    {
        FieldInfo[] fieldsInfo = this.GetType().GetFields();

        // Names are compared case-sensitively, and no match gives null.
        foreach (FieldInfo field in fieldsInfo)
        {
            if (name == field.Name)
            {
                return field;
            }
        }        
        return null;
    }
}
