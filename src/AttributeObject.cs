/*
 * Base for named, typed game attributes: it wraps subclass save and load hooks, supplies default
 * numeric and string values, and builds whole attribute sets from a config file. CreateByConfig
 * reads bracketed sections; within each, a Type line creates the matching subclass, Desc sets its
 * description, Group files it under a group name and any other key=value line goes to the
 * subclass's _onLoadConfigData. After parsing, each group becomes an AttributeSwitch entry keyed
 * by the group name.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using GameLogic;

public abstract class AttributeObject : ILogicObject
{
	/**	에러 수치 상수
	*/
	protected static double ERROR_VALUE = 0.00001;
	protected static int DEFAULT_DOT = 5;
	
	/**	속성 타입
	*/
	public enum Type
	{
		Null = 0,
		Value,
		String,
		Bool,
		Level,
		GradeValue,
		State,
		ValueArray,
		Zeal,
		Switch,
		StringArray,
		LevelArray,
	};
	
	/**	중첩식 iso 파일일 경우 경로 tag...
	*/
	protected string _tag = string.Empty;
	
	/**	속성 자체
	*/
	protected string _name;
	protected string _desc;
	protected Type _type;
	
	#region Get&Set Methods
	public Type type {get { return _type; }}
	public string titleName {get { return _name; }}
	public string desc {get { return _desc; }}
	public string tag { get { return _tag; } set { _tag = value; } }
	
	public abstract System.Collections.Generic.Dictionary<string, GameLogic.FunctionData> functionDict { get; }
	public abstract System.Collections.Generic.Dictionary<string, GameLogic.ConditionData> conditionDict { get; }

	/**	IndexNode로 생성		*/
	public IndexNode<ILogicObject> createIndexNode()
	{
		return new IndexNode<ILogicObject>(_name, this);
	}
	public bool onLogicDataInit(LogicManager lm)
	{
		return this._onInit(lm);
	}
	
	/**	속성의 수치 값.			*/
	public virtual double value { get { return 0.0d; } set {} }
	
	/**	속성의 문자열 값.		*/
	public virtual string valueString { get { return string.Empty; } set {} }

	#endregion

	#region Save & Load Methods
	public void xml_save(XmlTextWriter xWriter)
	{
		this.xml_onSave(xWriter);
	}
	public bool xml_load(XmlReader xReader)
	{
		// Any exception from the hook is replaced by one whose message carries titleName;
		// otherwise true is returned whatever the hook returned.
		try { this.xml_onLoad(xReader); }
		catch { throw new Exception("Load failed!:" + titleName); }
		return true;
	}
	public void binary_save(BinaryWriter bw)
	{
		this.binary_onSave(bw);
	}
	public bool binary_load(BinaryReader br)
	{
		try { this.binary_onLoad(br); }
		catch { throw new Exception("Load failed!:" + titleName); }
		return true;
	}
	
	protected abstract void	binary_onSave(BinaryWriter bw);
	protected abstract bool	binary_onLoad(BinaryReader br);
	protected abstract void	xml_onSave(XmlTextWriter xWriter);
	protected abstract bool	xml_onLoad(XmlReader xReader);	
	#endregion
	
	/**	리셋		*/
	public abstract void reset();
	
	/**	컨피그 txt 파일에서 하나의 세팅 데이터 커맨드 라인을 파싱해온다.
	*/
	virtual protected bool	_onLoadConfigData(string str)	{ return true; }

	/**	게임 로직 init 단계에서 호출 된다.
	*/
	virtual protected bool _onInit(LogicManager lm) { return true; }

	static Dictionary<string, int> cw = null;


	#region AttributeObject.CreateByConfig
	/**	컨피그 파일에서 속성데이터 패키지를 생성해낸다.
	*/
	public static Dictionary<string, AttributeObject> CreateByConfig(string configFilename)
	{
		// A missing file yields null rather than an empty dictionary.
		if (Func.FileExists(configFilename) == false)
		{
			return null;
		}
		
		StreamReader sr = new StreamReader(new MemoryStream(Func.readBytes(configFilename)));
		string label = string.Empty;

		Dictionary<string, AttributeObject >slist = new Dictionary<string,AttributeObject>();
		Dictionary<string, List<AttributeObject>> sListGroup = new Dictionary<string, List<AttributeObject>>();
		
		string temp = string.Empty;
		// temp starts empty, so the first pass reads a line. When the inner loop stops on a line
		// with a bracket, that line stays in temp and the next outer pass treats it as the
		// following header without reading again.
		while(true)
		{
			if(temp.Contains("[") && temp.Contains("]"))
			{
				// Splitting on both brackets and dropping empty pieces turns "[Hp]" into {"Hp"};
				// the first piece is the label.
				string[] frontRear = temp.Split(new Char[] {'[', ']'}, StringSplitOptions.RemoveEmptyEntries);
				label = frontRear[0];
				// A label enters slist only once its Type line creates the object, so a repeated
				// label throws only if the earlier section had a recognised type.
				if (slist.ContainsKey(label) == false)
				{
					while(true)
					{
						temp = sr.ReadLine();
						// All spaces are stripped, so "Type = Value" matches as "Type=Value", and
						// descriptions lose their spaces too.
						temp = temp.Replace(" ", string.Empty);
						
						if(temp.Contains("Type") && temp.Contains("="))
						{
							// "Type=Value" splits into {"Type", "Value"}; a line like "Type="
							// gives one piece and is skipped.
							string[] type_value = temp.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
							if (type_value.Length >= 2)
							{
								switch (type_value[1])
								{
									case "Value"			: { slist[label] = new AttributeValue			(); slist[label]._type = AttributeObject.Type.Value; slist[label]._name = label; } break;
									case "GradeValue"		: { slist[label] = new AttributeGradeValue();		slist[label]._type = AttributeObject.Type.GradeValue; slist[label]._name = label; } break;															 													
									case "String"			: { slist[label] = new AttributeString();			slist[label]._type = AttributeObject.Type.String; slist[label]._name = label; } break;															 													
									case "Bool"				: { slist[label] = new AttributeBool();				slist[label]._type = AttributeObject.Type.Bool; slist[label]._name = label; } break;																
									case "Level"			: { slist[label] = new AttributeLevel();			slist[label]._type = AttributeObject.Type.Level; slist[label]._name = label; } break;															 													
									case "ValueArray"		: { slist[label] = new AttributeValueArray();		slist[label]._type = AttributeObject.Type.ValueArray;	slist[label]._name = label; } break;															 													
									case "Zeal"				: { slist[label] = new AttributeZeal();				slist[label]._type = AttributeObject.Type.Zeal;	slist[label]._name = label; } break;															 													
									// Switch gets its name through the constructor and leaves
									// _type unset here; StringArray, LevelArray and unknown types
									// create nothing, so later Desc, Group or setting lines of
									// that section throw.
									case "Switch"			: { slist[label] = new AttributeSwitch(label);} break;															 													
									case "StringArray"		: { } break;
									case "LevelArray"		: { } break;
								}
							}
						}
						else if(temp.Contains("Desc") && temp.Contains("="))
						{
							string[] desc_value = temp.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
							if (desc_value.Length >= 2)
							{
								// Only the piece after the first '=' is kept, so "Desc=a=b" stores
								// "a"; this and the Group branch need the Type line to come first.
								slist[label]._desc = desc_value[1];
							}
						}
						else if(temp.Contains("Group") && temp.Contains("="))
						{
							string[] group_value = temp.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
							if (group_value.Length >= 2)
							{
								string groupName = group_value[1];
								if (sListGroup.ContainsKey(groupName) == false)
								{
									sListGroup[groupName] = new List<AttributeObject>();
								}
								sListGroup[groupName].Add(slist[label]);
							}
						}
						else if (temp.Contains("="))
						{
							// Setting lines are handed to the subclass; a setting before any
							// object exists for the label throws.
							if (slist.ContainsKey(label))
							{
								slist[label]._onLoadConfigData(temp);
							}
							else
							{
								throw new Exception("未定义类型:" + label);
							}
						}
						
						if (sr.EndOfStream || temp.Contains("[") || temp.Contains("]"))
						{
							break;
						}
					}
				}
				else
				{
					throw new Exception("重复定义:" + label);
				}
			}
			else
			{
				temp = sr.ReadLine();
			}
			
			// The loop ends as soon as the stream is exhausted, so a header read as the very last
			// line is not parsed.
			if (sr.EndOfStream)
			{
				break;
			}
		}
		sr.Close();
		sr.Dispose();
		
		foreach (var pair in sListGroup)
		{
			// Add throws if a group name matches an existing attribute label.
			AttributeSwitch attSwitch = new AttributeSwitch(pair.Key);
			attSwitch.set(pair.Value);
			slist.Add(attSwitch._name, attSwitch);
		}
		
		return slist;
	}
	#endregion
}
