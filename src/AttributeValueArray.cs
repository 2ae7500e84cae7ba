/*
 * Holds an ordered list of numeric entries. Each entry is a VariateObject registered with the
 * LogicManager, and its current value is the sum of a static part and a dynamic part kept in
 * parallel lists. Config lines named "ValueList" and "NameList" supply the initial values and
 * names. reset or a load fills the static and dynamic lists, and until then addValue and
 * addDynamicValue return false. Game logic reaches the entries through name-keyed condition and
 * function tables. Those use 1-based indexes, which every index-taking method here converts down
 * by one.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GameLogic;

public class AttributeValueArray : AttributeObject
{
	#region Property
	public const string NAME_COND_Include = "包含";
	public const string NAME_COND_NotInclude = "不包含";
	public const string NAME_FUNC_SetValue = "设置值";
	public const string NAME_FUNC_AddValue = "增加值";
	public const string NAME_FUNC_AddValueBuf = "临时增加值";
	public const string NAME_FUNC_SetDesc = "设置描述";
	public const string NAME_FUNC_SetValueDesc = "设置描述和值";
	public enum Method { OM_SET_VALUSE, OM_SET_DESCS, OM_SET_DESCS_VALUE }

	/// <summary>
	/// Both conditions search for an entry whose value exactly equals args.value; see
	/// getValue(double).
	/// </summary>
	public static Dictionary<string, ConditionData> _condDict = new Dictionary<string, ConditionData>()
	{
		{ NAME_COND_Include, new ConditionData( NAME_COND_Include, ValueArgs.Type.用于比较_Double, new List<ArgsInputType>() { ArgsInputType.Double }, (target, args) => { return (target as AttributeValueArray).getValue(args.value) != null; } ) },
		{ NAME_COND_NotInclude, new ConditionData( NAME_COND_NotInclude, ValueArgs.Type.用于比较_Double, new List<ArgsInputType>() { ArgsInputType.Double }, (target, args) => { return (target as AttributeValueArray).getValue(args.value) == null; } ) },
	};

	public static Dictionary<string, FunctionData> _funcDict = new Dictionary<string, FunctionData>()
	{
		{ NAME_FUNC_SetValue, new FunctionData( NAME_FUNC_SetValue, ValueArgs.Type.UInt_Double, new List<ArgsInputType>() { ArgsInputType.UInt, ArgsInputType.Double }, (target, args, count, buf) => { return (target as AttributeValueArray).setValue(args.index, args.value); } ) },
		{ NAME_FUNC_AddValue, new FunctionData( NAME_FUNC_AddValue, ValueArgs.Type.UInt_Double, new List<ArgsInputType>() { ArgsInputType.UInt, ArgsInputType.Double }, (target, args, count, buf) => { return (target as AttributeValueArray).addValue(args.index, args.value); } ) },
		{ NAME_FUNC_AddValueBuf, new FunctionData( NAME_FUNC_AddValueBuf, ValueArgs.Type.UInt_Double, new List<ArgsInputType>() { ArgsInputType.UInt, ArgsInputType.Double }, (target, args, count, buf) => { return (target as AttributeValueArray).addDynamicValue(args.index, args.value, buf); } ) },
		{ NAME_FUNC_SetDesc, new FunctionData( NAME_FUNC_SetDesc, ValueArgs.Type.UInt_String, new List<ArgsInputType>() { ArgsInputType.UInt, ArgsInputType.String }, (target, args, count, buf) => { return (target as AttributeValueArray).setName(args.index, args.str); } ) },
		{ NAME_FUNC_SetValueDesc, new FunctionData( NAME_FUNC_SetValueDesc, ValueArgs.Type.UInt_Double_String, new List<ArgsInputType>() { ArgsInputType.UInt, ArgsInputType.Double, ArgsInputType.String }, (target, args, count, buf) => { return (target as AttributeValueArray).set(args.index, args.str, args.value); } ) },
	};

	/// <summary>
	/// The numeric value of this attribute is the entry count, not any entry's value.
	/// </summary>
	public override double value { get { return _valueList.Count; } }
	List<VariateObject> _valueList = new List<VariateObject>();

	public override string valueString
	{
		get
		{
			string result = string.Empty;
			foreach (var valueObj in _valueList)
			{
				result += valueObj.value.ToString() + ",";
			}
			// Drops the trailing comma, so entries 10 and 20 give "10,20". An empty list gives an
			// empty string.
			if (result.Length > 0)
			{
				result = result.Remove(result.Length - 1);
			}
			return result;
		}
	}

	public override Dictionary<string, FunctionData> functionDict { get { return _funcDict; } }

	public override Dictionary<string, ConditionData> conditionDict { get { return _condDict; } }

	List<string> _initNameList = new List<string>();
	List<double> _initValueList = new List<double>();
	List<double> _staticValueList = new List<double>();
	List<double> _dynamicValueList = new List<double>();
	#endregion
	#region Method
	protected override bool _onLoadConfigData(string str)
	{
		bool result = false;

		// For "ValueList=10,20" the split gives "10,20", and that in turn gives entries 10 and 20,
		// named "0" and "1". Entries are appended to any already present.
		if (str.Contains("ValueList") && str.Contains("="))
		{
			string[] arr = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (arr.Length >= 2)
			{
				string[] valueStr = arr[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
				for (int index = 0; index < valueStr.Length; ++index)
				{
					string name = index.ToString();
					double value = double.Parse(valueStr[index]);
					_valueList.Add(new VariateObject(name, value));
					_initValueList.Add(value);
				}
				result = true;
			}
		}
		else if (str.Contains("NameList") && str.Contains("="))
		{
			string[] arr = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (arr.Length >= 2)
			{
				string[] nameStr = arr[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
				foreach (var name in nameStr)
				{
					_initNameList.Add(name);
				}
			}
		}

		return result;
	}

	protected override bool _onInit(LogicManager lm)
	{
		foreach (var valueObj in _valueList)
		{
			if (!lm.registerLogicVariate(this, valueObj))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The format is the count, then for each entry its name, value, static part and dynamic part.
	/// binary_onLoad reads them in this same order.
	/// </summary>
	protected override void binary_onSave(BinaryWriter bw)
	{
		bw.Write(_valueList.Count);
		for (int index = 0; index < _valueList.Count; ++index)
		{
			bw.Write(_valueList[index].name);
			bw.Write(_valueList[index].value);
			bw.Write(_staticValueList[index]);
			bw.Write(_dynamicValueList[index]);
		}
	}

	protected override bool binary_onLoad(BinaryReader br)
	{
		_valueList.Clear();
		_staticValueList.Clear();
		_dynamicValueList.Clear();
		int count = br.ReadInt32();
		for (int index = 0; index < count; ++index)
		{
			_valueList.Add(new VariateObject(br.ReadString(), br.ReadDouble()));
			_staticValueList.Add(br.ReadDouble());
			_dynamicValueList.Add(br.ReadDouble());
		}
		return true;
	}

	protected override void xml_onSave(XmlTextWriter xWriter)
	{
		xWriter.WriteStartElement(_name);
		xWriter.WriteAttributeString("count", _valueList.Count.ToString());
		for (int index = 0; index < _valueList.Count; ++index)
		{
			xWriter.WriteStartElement("val", _valueList.Count.ToString());
			xWriter.WriteAttributeString("name", _valueList[index].name);
			xWriter.WriteAttributeString("value", _valueList[index].value.ToString());
			xWriter.WriteAttributeString("static", _staticValueList[index].ToString());
			xWriter.WriteAttributeString("dynamic", _dynamicValueList[index].ToString());
			xWriter.WriteEndElement();
		}
		xWriter.WriteEndElement();
	}

	protected override bool xml_onLoad(XmlReader xReader)
	{
		// The first element reached is the container holding "count". Each loop pass below
		// advances to the next "val" element.
		do
		{
			xReader.Read();
		} while (xReader.NodeType != XmlNodeType.Element);
		_valueList.Clear();
		_staticValueList.Clear();
		_dynamicValueList.Clear();
		int count = int.Parse(xReader.GetAttribute("count"));
		for (int index = 0; index < count; ++index)
		{
			do
			{
				xReader.Read();
			} while (xReader.NodeType != XmlNodeType.Element);
			_valueList.Add(new VariateObject(xReader.GetAttribute("name"), double.Parse(xReader.GetAttribute("value"))));
			_staticValueList.Add(double.Parse(xReader.GetAttribute("static")));
			_dynamicValueList.Add(double.Parse(xReader.GetAttribute("dynamic")));
		}
		return true;
	}

	public override void reset()
	{
		// Rebuilds the entries from the config values. Names are taken by position, and missing
		// names become empty, so values 10,20 with names "a" give ("a",10) and ("",20). The static
		// part starts equal to the value and the dynamic part starts at zero.
		_valueList.Clear();
		for (int index = 0; index < _initValueList.Count; ++index)
		{
			string name = index >= _initNameList.Count ? string.Empty : _initNameList[index];
			_valueList.Add(new VariateObject(name, _initValueList[index]));
		}
		_staticValueList.Clear();
		_staticValueList.AddRange(_initValueList.ToArray());
		_dynamicValueList.Clear();
		_dynamicValueList.AddRange(new double[_initValueList.Count]);
	}

	/// <summary>
	/// The grade is 1-based, so grade 3 reads list index 2. A grade past the end returns null.
	/// </summary>
	public VariateObject getValue(int grade)
	{
		grade--;
		if (grade >= _valueList.Count)
		{
			return null;
		}
		return _valueList[grade];
	}

	/// <summary>
	/// Returns the first entry whose value equals the argument exactly, or null.
	/// </summary>
	public VariateObject getValue(double value)
	{
		foreach (var valObj in _valueList)
		{
			if (valObj.value == value)
			{
				return valObj;
			}
		}
		return null;
	}

	public bool setName(int idx, string name)
	{
		--idx;
		if (idx >= _valueList.Count)
		{
			return false;
		}

		_valueList[idx].name = name;
		return true;
	}

	/// <summary>
	/// Writes the value directly, without touching the static or dynamic parts. A later
	/// _updateValueList overwrites it with their sum.
	/// </summary>
	public bool setValue(int idx, double value)
	{
		--idx;
		if (idx >= _valueList.Count)
		{
			return false;
		}

		_valueList[idx].value = value;
		return true;
	}

	public bool set(int idx, string name, double value)
	{
		--idx;
		if (idx >= _valueList.Count)
		{
			return false;
		}

		_valueList[idx].name = name;
		_valueList[idx].value = value;
		return true;
	}

	public bool addValue(int idx, double add)
	{
		--idx;
		if (idx >= _staticValueList.Count)
		{
			return false;
		}

		// With static 10, dynamic 2 and add 5, the entry becomes 15 + 2 = 17.
		_staticValueList[idx] += add;

		_updateValueList();
		return true;
	}

	public bool addDynamicValue(int idx, double add, FunctionEntry buf)
	{
		--idx;
		if (idx >= _dynamicValueList.Count)
		{
			return false;
		}

		_dynamicValueList[idx] += add;

		_updateValueList();

		// Records in buf the same function with the index restored to 1-based and the amount
		// negated. Invoking that entry takes back what was added here.
		if (buf != null)
		{
			ValueArgs args = new ValueArgs();
			args.index = idx + 1;
			args.value = -add;
			buf.set(createIndexNode(), _funcDict[NAME_FUNC_AddValueBuf], args, string.Empty, false);
		}
		return true;
	}

	private void _updateValueList()
	{
		// Only the first _initValueList.Count entries are recomputed, each as its static part plus
		// its dynamic part.
		for (int index = 0; index < _initValueList.Count; ++index)
		{
			_valueList[index].value = _staticValueList[index] + _dynamicValueList[index];
		}
	}
	#endregion

}
