/*
 * Holds one boolean game attribute and keeps a numeric copy of it (1 for true, 0 for false) in a
 * VariateObject that _onInit registers with the LogicManager. Conditions and functions are looked
 * up by name in static tables shared by all instances. Writes through set raise
 * onValueChangedEvent only when the value really changes. Loading and reset write the fields
 * directly, so they raise no event.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GameLogic;

public class AttributeBool : AttributeObject
{
	public delegate void onValueChanged(bool val);
	public event onValueChanged onValueChangedEvent;

	#region Property
	public const string NAME_COND_Equal = "等于";
	public const string NAME_COND_Unequal = "不等于";
	public const string NAME_FUNC_Set = "置为";

	private bool _bVal;

	/// <summary>
	/// Each lambda casts the target to AttributeBool and compares its private flag with
	/// args.boolean.
	/// </summary>
	public static Dictionary<string, ConditionData> _condDict = new Dictionary<string, ConditionData>()
	{
		{ NAME_COND_Equal, new ConditionData( NAME_COND_Equal, ValueArgs.Type.用于比较_Bool, new List<ArgsInputType>() { ArgsInputType.Bool }, (target, args) => { return (target as AttributeBool)._bVal == args.boolean; } ) },
		{ NAME_COND_Unequal, new ConditionData( NAME_COND_Unequal, ValueArgs.Type.用于比较_Bool, new List<ArgsInputType>() { ArgsInputType.Bool }, (target, args) => { return (target as AttributeBool)._bVal != args.boolean; } ) },
	};

	/// <summary>
	/// The function's result is the result of set, so it is true only when the flag actually
	/// changed.
	/// </summary>
	public static Dictionary<string, FunctionData> _funcDict = new Dictionary<string, FunctionData>()
	{
		{ NAME_FUNC_Set, new FunctionData( NAME_FUNC_Set, ValueArgs.Type.用于比较_Bool, new List<ArgsInputType>() { ArgsInputType.Bool }, (target, args, count, buf) => { return (target as AttributeBool).set(args.boolean); } ) },
	};

	/// <summary>
	/// Reads come from the numeric copy. Writes go to _set(double), where 0 means false and any
	/// other number, such as 0.5 or -1, means true.
	/// </summary>
	public override double value { get { return _value.value; } set { _set(value); } }

	/// <summary>
	/// Every writer in this class updates this alongside _bVal, so the registered variate always
	/// reads 1 or 0.
	/// </summary>
	private VariateObject _value = new VariateObject();

	public override string valueString { get { return _bVal.ToString(); } set { _set(value); } }

	public override Dictionary<string, FunctionData> functionDict { get { return _funcDict; } }

	public override Dictionary<string, ConditionData> conditionDict { get { return _condDict; } }
	#endregion
	#region Method
	protected override bool _onInit(LogicManager lm)
	{
		return lm.registerLogicVariate(this, _value);
	}

	protected override void binary_onSave(BinaryWriter bw)
	{
		bw.Write(_bVal);
	}

	protected override bool binary_onLoad(BinaryReader br)
	{
		_bVal = br.ReadBoolean();
		_value.value = _bVal == true ? 1 : 0;
		return true;
	}

	protected override void xml_onSave(XmlTextWriter xWriter)
	{
		xWriter.WriteStartElement(_name);
		xWriter.WriteAttributeString("value", _bVal.ToString());
		xWriter.WriteEndElement();
	}

	protected override bool xml_onLoad(XmlReader xReader)
	{
		do
		{
			// Skips whitespace and declaration nodes until it reaches the element written by
			// xml_onSave.
			xReader.Read();
		} while (xReader.NodeType != XmlNodeType.Element);
		_bVal = bool.Parse(xReader.GetAttribute("value"));
		_value.value = _bVal == true ? 1 : 0;
		return true;
	}

	public override void reset()
	{
		_bVal = false;
		_value.value = 0;
	}

	public bool set(bool b)
	{
		// An unchanged value returns false and fires nothing, so listeners see only real
		// transitions.
		if (_bVal != b)
		{
			_bVal = b;
			_value.value = b == true ? 1 : 0;
			if (onValueChangedEvent != null)
			{
				onValueChangedEvent(b);
			}
			return true;
		}
		return false;
	}

	bool _set(double d)
	{
		return set(d == 0 ? false : true);
	}

	/// <summary>
	/// Accepts the lowercase strings and the "True"/"False" produced by valueString; anything
	/// else is rejected and returns false.
	/// </summary>
	bool _set(string s)
	{
		if (s == "true" || s == "True")
		{
			return set(true);
		}
		else if (s == "false" || s == "False")
		{
			return set(false);
		}
		else
		{
			return false;
		}
	}

	#endregion
}
