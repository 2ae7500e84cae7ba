/*
 * Holds a text value plus a numeric flag that is 0 while the text is empty and 1 otherwise; only
 * the flag is registered with the LogicManager, so numeric logic can test emptiness while the
 * string conditions test the text itself. Changes go through set, which raises the change event
 * only when the text differs, and both savers store just the text, rebuilding the flag on load.
 */
using System.Collections.Generic;
using GameLogic;
using System.Xml;
using System.IO;

public class AttributeString : AttributeObject
{
    /// <summary>
    /// Handlers receive the previous text; the new one is already in valueString.
    /// </summary>
    public delegate void onValueChanged(string old);
    public event onValueChanged onValueChangedEvent;

#region static
    public const string NAME_COND_Equal = "等于";
    public const string NAME_COND_Unequal = "不等于";
    public const string NAME_COND_Include = "包含";
    public const string NAME_COND_NotInclude = "不包含";
    public const string NAME_COND_BeIncluded = "被包含";
    public const string NAME_COND_NotBeIncluded = "不被包含";

    public const string NAME_FUNC_Set = "置为";

    /// <summary>
    /// Include checks that the stored text contains the argument, BeIncluded the reverse; since
    /// String.Contains("") is true, an empty stored text satisfies BeIncluded for any argument.
    /// </summary>
    public static Dictionary<string, ConditionData> _condDict = new Dictionary<string, ConditionData>()
													{
													    {NAME_COND_Equal, 	new ConditionData(		NAME_COND_Equal,		ValueArgs.Type.Str,		new List<ArgsInputType> {ArgsInputType.String},	delegate(ILogicObject target, ValueArgs args) { return (target as AttributeString)._sVal ==  args.str; })}
													    ,{NAME_COND_Unequal,new ConditionData(      NAME_COND_Unequal,      ValueArgs.Type.Str,     new List<ArgsInputType> {ArgsInputType.String},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeString)._sVal !=  args.str; })}
													    ,{NAME_COND_Include,new ConditionData(      NAME_COND_Include,      ValueArgs.Type.Str,     new List<ArgsInputType> {ArgsInputType.String},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeString)._sVal.Contains(args.str); })}
													    ,{NAME_COND_NotInclude,new ConditionData(   NAME_COND_NotInclude,   ValueArgs.Type.Str,     new List<ArgsInputType> {ArgsInputType.String},    delegate(ILogicObject target, ValueArgs args) { return !(target as AttributeString)._sVal.Contains(args.str); })}
													    ,{NAME_COND_BeIncluded,new ConditionData(   NAME_COND_BeIncluded,   ValueArgs.Type.Str,     new List<ArgsInputType> {ArgsInputType.String},    delegate(ILogicObject target, ValueArgs args) { return args.str.Contains((target as AttributeString)._sVal); })}
													    ,{NAME_COND_NotBeIncluded,new ConditionData(NAME_COND_NotBeIncluded,ValueArgs.Type.Str,     new List<ArgsInputType> {ArgsInputType.String},    delegate(ILogicObject target, ValueArgs args) { return !args.str.Contains((target as AttributeString)._sVal); })}
													};
    /// <summary>
    /// The single function ignores count and extValue and just replaces the text.
    /// </summary>
    public static Dictionary<string, FunctionData>	_funcDict = new Dictionary<string, FunctionData>()
													{
													    {NAME_FUNC_Set,		new FunctionData(	NAME_FUNC_Set,		ValueArgs.Type.Str,	 new List<ArgsInputType>{ ArgsInputType.String}, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeString).set(args.str); }) }
													};
#endregion

    /// <summary>
    /// The text itself; _value mirrors it as 0 when empty and 1 otherwise.
    /// </summary>
    string _sVal = string.Empty;
    VariateObject _value = new VariateObject();

#region base
    public override double value
    {
        get { return _value.value; }
        // A numeric assignment stores the number's text, e.g. 0 becomes "0", so the flag becomes
        // 1.
        set { _set(value); }
    }

    public override string valueString
    {
        get { return _sVal;}
        set { set(value); }
    }

    public override Dictionary<string, FunctionData> functionDict
    {
        get { return _funcDict; }
    }

    public override Dictionary<string, ConditionData> conditionDict
    {
        get { return _condDict; }
    }

    protected override bool _onInit(LogicManager lm)
    {
        return lm.registerLogicVariate(this, _value);
    }
#endregion

#region save and read

    protected override void binary_onSave(BinaryWriter bw)
    {
        // BinaryWriter.Write(string) writes a length prefix, which ReadString consumes on load.
        bw.Write(_sVal);
    }

    protected override bool binary_onLoad(BinaryReader br)
    {
        _sVal = br.ReadString();
        // The flag is recomputed from the loaded text rather than saved separately.
        _value.value = ((_sVal == string.Empty) ? 0 : 1);
        return true;
    }

    protected override void xml_onSave(XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement(_name);
        xWriter.WriteAttributeString("value", _sVal);
        xWriter.WriteEndElement();
    }

    protected override bool xml_onLoad(XmlReader xReader)
    {
        // Advances past non-element nodes to the element written by xml_onSave.
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);

        _sVal = xReader.GetAttribute("value");
        _value.value = ((_sVal == string.Empty)?0:1);
        return true;
    }
#endregion

#region func

    public override void reset()
    {
        // Raises no change event.
        _sVal = string.Empty;
        _value.value = 0;
    }

    public bool set(string s)
    {
        // Setting the same text returns false and raises no event.
        if (_sVal != s)
        {
            // The flag is updated before the event, so handlers see a numeric value consistent
            // with the new text.
            _value.value = ((s == string.Empty) ? 0 : 1);
            string lastVal = _sVal;
            _sVal = s;
            if (onValueChangedEvent != null)
            {
                onValueChangedEvent(lastVal);
            }
            return true;
        }
        return false;

    }

    bool _set(double d)
    {
        return set(d.ToString());
    }
#endregion

}
