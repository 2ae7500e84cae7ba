/*
 * Groups several AttributeObject members under one name so that logic functions and value changes
 * reach all of them at once. set() fills the member list and copies the first member's function
 * table into this instance's own table. Each copied entry is wrapped so that one call is forwarded
 * to every member while a single undo entry is recorded for the whole group. value reports the
 * member count and valueString a pipe-joined list of member titles. Saving and loading keep no
 * member state, so members have to be supplied through set() again.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using GameLogic;
using System.Linq;

public class AttributeSwitch : AttributeObject {

    public AttributeSwitch(string name)
    {
        _type = Type.Switch;
        _name = name;
    }
    public const string NAME_COND_Add = "增加";
    //---------------------------------------------------
    string _strValue = null;
    /// <summary>
    /// Members in insertion order; addAttObj keeps each object at most once.
    /// </summary>
    List<AttributeObject> m_objs = new List<AttributeObject>();
    /// <summary>
    /// These static dictionaries stay empty: set() adds to each instance's own tables below, so
    /// every AttributeSwitch instance has its own function table. Calling set() again on the same
    /// instance with a key already present throws on Add.
    /// </summary>
    public static Dictionary<string, GameLogic.ConditionData> _condDict = new Dictionary<string, GameLogic.ConditionData>();
    public static Dictionary<string, GameLogic.FunctionData> _funcDict = new Dictionary<string, GameLogic.FunctionData>();
    private Dictionary<string, GameLogic.ConditionData> m_condDict = new Dictionary<string, GameLogic.ConditionData>();
    private Dictionary<string, GameLogic.FunctionData> m_funcDict = new Dictionary<string, GameLogic.FunctionData>();
    //---------------------------------------------
    public override double value {get{return m_objs.Count;}set{}}
    public override string valueString {
        get{
            // Built once: with members titled A and B the text is "|A|B|", and with no members it
            // is just "|".
            if (_strValue == null)
            {
                _strValue = "|";
                foreach (AttributeObject ao in m_objs)
                {
                    _strValue += ao.titleName + "|";
                }
            }
            return _strValue;
        }set{}
    }
    public List<AttributeObject> attributeObjs { get { return m_objs; } }
    public override Dictionary<string, GameLogic.FunctionData> functionDict { get { return m_funcDict; } }
    public override Dictionary<string, GameLogic.ConditionData> conditionDict { get { return m_condDict; } }
    protected override bool _onInit(LogicManager lm)
    {
        return true;
    }
    protected override void binary_onSave(System.IO.BinaryWriter bw)
    {
    }
    protected override bool binary_onLoad(System.IO.BinaryReader br)
    {
        return true;
    }
    protected override void xml_onSave(System.Xml.XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement(_name);

        xWriter.WriteEndElement();
    }
    /// <summary>
    /// Only moves the reader to the next element start and reads nothing, matching the empty
    /// element that xml_onSave writes.
    /// </summary>
    protected override bool xml_onLoad(System.Xml.XmlReader xReader)
    {
        do
        {
            xReader.Read();
        } while (xReader.NodeType != System.Xml.XmlNodeType.Element);
        
        return true;
    }
    public override void reset()
    {
    }
    //------------------------
    public void set(IEnumerable<AttributeObject> memberList)
    {
        foreach (AttributeObject obj in memberList)
        {
            addAttObj(obj);
        }
        // Needs at least one stored member, since indexing element 0 of an empty list throws. The
        // tag comes from the first stored member, which is not memberList.First() if members were
        // added before this call.
        this.tag = attributeObjs[0].GetType().Name;
        // Keys and argument types come from the first listed member only. Every other member must
        // have the same keys, or the forwarded lookup below throws KeyNotFoundException.
        foreach (KeyValuePair<string, GameLogic.FunctionData> pair in memberList.First().functionDict)
        {
            string key = pair.Key;
            GameLogic.FunctionData data = pair.Value;
            this.functionDict.Add(key, new GameLogic.FunctionData(key, data.argsType, data.argsInputTypes,
                                                                    (target, args, count, buf) =>
                                                                    {
                                                                        // When the caller passes an undo buffer, the switch
                                                                        // records one entry for its own copy of the function
                                                                        // with the value negated, so 5 is stored as -5 and
                                                                        // replaying the entry reverses the whole group.
                                                                        if(buf!= null)
                                                                        {
                                                                            ValueArgs vargs = new ValueArgs();
                                                                            vargs.value = -args.value;
                                                                            buf.set(createIndexNode(),m_funcDict[key], vargs);
                                                                        }

                                                                        foreach (AttributeObject ao in attributeObjs)
                                                                        {
                                                                            // Members get a null buffer so they record no undo
                                                                            // entries of their own; the single group entry above
                                                                            // covers them.
                                                                            ao.functionDict[key].operate(ao, args, count,null);
                                                                        }
                                                                        return true;
                                                                    },
                                                                    data.desc, data.showDesc));
        }
    }
    public void addAttObj(AttributeObject ao)
    {
        // A repeated add is ignored, so the count reported by value includes each object once.
        if (m_objs.Contains(ao)) return;
        m_objs.Add(ao);
    }
    public bool addValue(double add)
    {
        foreach (AttributeObject ao in m_objs)
        {
            // Only AttributeValue and AttributeLevel members respond. For levels the amount is
            // truncated to an int, so 2.7 adds 2 experience. Other member types are skipped, and
            // the result is true in every case.
            if (ao is AttributeValue)
                (ao as AttributeValue).addValue(add,true);
            else if(ao is AttributeLevel)
                (ao as AttributeLevel).addExp((int)add);
        }
        return true;
    }
}
