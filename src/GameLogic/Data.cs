/*
 * Defines the data model for an editable logic system. It covers named records with binary load
 * and save, typed argument bundles parsed from comma-separated text, a named tree of logic objects
 * addressed by path lists, and condition and function entries bound to nodes of that tree. An
 * entry persists only its path, method name, argument text and extend text; Read hands these to
 * LogicManager, and set fills the live binding (node, method data, parsed ValueArgs, description),
 * either directly or through buildDynamicDatas. check and operate then refresh extValue and invoke
 * the bound delegate with the node's object. FunctionSet groups function entries, keeps their
 * singleValue flag in step and serializes them as a count followed by each entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
	/// <summary>
	/// A record of id, display name and query flag. Both the instance and static read/write pairs
	/// store it as two length-prefixed strings followed by one boolean byte, in that order.
	/// </summary>
	[SerializeField]
	public struct EditableDataDictItem
	{
		public string id;
		public string name;
		public bool canQuery;
		public EditableDataDictItem( string id, string name, bool query )
		{
			this.id = id;
			this.name = name;
			this.canQuery = query;
		}
		/// <summary>
		/// The integer id is stored as its decimal text, so id 42 becomes "42" and dictionary
		/// lookups must use the string form.
		/// </summary>
		public EditableDataDictItem( int id, string name, bool query )
		{
			this.id = id.ToString();
			this.name = name;
			this.canQuery = query;
		}
		public void writeData( BinaryWriter bw )
		{
			bw.Write( id );
			bw.Write( name );
			bw.Write( canQuery );
		}
		/// <summary>
		/// Overwrites this value in place; because the type is a struct, calling it on a copy such
		/// as a dictionary value leaves the stored item unchanged.
		/// </summary>
		public void readData( BinaryReader br )
		{
			id = br.ReadString();
			name = br.ReadString();
			canQuery = br.ReadBoolean();
		}
		public static void WriteData( BinaryWriter bw, string id, string name, bool query = true )
		{
			bw.Write( id );
			bw.Write( name );
			bw.Write( query );
		}
		public static EditableDataDictItem ReadData( BinaryReader br )
		{
			string id = br.ReadString();
			string name = br.ReadString();
			bool query = br.ReadBoolean();
			return new EditableDataDictItem( id, name, query );
		}
		/// <summary>
		/// The file layout is an Int32 count followed by that many records. A missing file returns
		/// false and leaves result untouched. A repeated id in the file makes Dictionary.Add throw
		/// partway through, leaving result partly filled.
		/// </summary>
		public static bool loadDict( string filename, ref Dictionary<string, EditableDataDictItem> result )
		{
			if ( !Func.FileExists( filename ) )
				return false;

			BinaryReader br = new BinaryReader( new MemoryStream( Func.readBytes( filename ) ) );
			// Clearing only after the existence check keeps the caller's old contents when there
			// is nothing to load.
			result.Clear();
			int num = br.ReadInt32();
			for ( int i = 0; i < num; ++i ) {
				EditableDataDictItem rto = ReadData( br );
				result.Add( rto.id, rto );
			}
			br.Close();
			return true;
		}
		/// <summary>
		/// Writes the layout loadDict reads, in the dictionary's enumeration order, and returns the
		/// number of records written.
		/// </summary>
		public static int saveDict( string filename, Dictionary<string, EditableDataDictItem> dict )
		{
			// 保存
			FileStream fs = new FileStream( filename, FileMode.OpenOrCreate );
			// OpenOrCreate keeps an existing file's bytes, so truncating to zero stops a shorter
			// save from leaving stale records after the new ones.
			fs.SetLength( 0 );
			BinaryWriter bw = new BinaryWriter( fs );
			int num = dict.Count;
			bw.Write( num );
			foreach ( EditableDataDictItem rto in dict.Values ) {
				WriteData( bw, rto.id, rto.name, rto.canQuery );
			}
			bw.Close();
			fs.Close();
			fs.Dispose();
			return num;
		}
	}

	public class VariateObject
	{
		public string name = string.Empty;
		public double value = 0.0;

		public VariateObject( string name, double value )
		{
			this.name = name;
			this.value = value;
		}

		public VariateObject()
		{
			this.name = string.Empty;
			this.value = 0.0;
		}
	}

	/// <summary>
	/// An argument bundle for condition and function delegates. Which fields mean anything depends
	/// on the Type the text was parsed with; unused fields keep their defaults of 0, false or null.
	/// </summary>
	[Serializable]
	public class ValueArgs
	{
		/// <summary>
		/// Every alias after UInt_Double_String reuses the numeric value of one of the fifteen base
		/// layouts, so buildArgs treats an alias exactly like its base. For example, IntRange
		/// equals ValueArray and is parsed as a comma-separated list of doubles.
		/// </summary>
		public enum Type
		{
			Null,
			Value,
			ValueArray,
			String,
			StringArray,
			Bool,
			Index,
			IndexString,
			IndexValue,
			IndexValueArray,
			IndexStringValue,
			StringValue,
			StringValueArray,
			StringBool,
			UInt_Double_String,
			Single = Value, Int = Value, int_ = Value, 双精 = Value, 用于比较_Double = Value,
			Range = ValueArray, IntRange = ValueArray, UIntRange = ValueArray, intList = ValueArray, 双精多 = ValueArray,
			Str = String, Check = String,
			Double = StringArray, Value2Name_Double = StringArray,
			用于比较_Bool = Bool,
			BOOL = Index, MaskValue = Index, ShowSome = Index, _INDEX = Index,
			UInt_String = IndexString,
			双精索引 = IndexValue, IndexInt = IndexValue, UInt_Double = IndexValue, StringInt = IndexValue, ShowNumIntFloat = IndexValue,
			HANDLE = IndexValueArray, ShowStrIndex = IndexValueArray, StringIntList = IndexValueArray, _INT_INT_INT = IndexValueArray,
			BoolInt = StringValue, Value2Mix = StringValue, StrValue = StringValue, _STRING_INT = StringValue,
			ShowStr = StringValueArray, _STRING_INT_INT = StringValueArray,
			_STRING_BOOL = StringBool
		}
		public int index;
		public double value;
		public double extValue;
		public bool boolean;
		public string str;
		public string expression;
		public List<double> valueList;
		public List<string> strList;

		public ValueArgs()
		{
		}

		/// <summary>
		/// Multiplies only value by argsValueTimes; index, extValue and list contents are copied
		/// unscaled. The lists are new lists, so editing the clone's lists leaves the original
		/// alone. Example: value 4 with argsValueTimes 2.5 gives 10.
		/// </summary>
		public ValueArgs clone( double argsValueTimes = 1.0 )
		{
			return new ValueArgs
			{
				index = this.index,
				value = this.value * argsValueTimes,
				extValue = this.extValue,
				boolean = this.boolean,
				str = this.str,
				expression = this.expression,
				valueList = this.valueList == null ? null : new List<double>( this.valueList ),
				strList = this.strList == null ? null : new List<string>( this.strList ),
			};
		}

		/// <summary>
		/// Dispatches on the layout. Null, and any value outside the listed cases, yields null
		/// rather than an empty bundle.
		/// </summary>
		public static ValueArgs buildArgs( string str, ValueArgs.Type type )
		{
			switch ( type ) {
				case ValueArgs.Type.Value:
					return buildValueArgs( str );
				case ValueArgs.Type.ValueArray:
					return buildValueArrayArgs( str );
				case ValueArgs.Type.String:
					return buildStringArgs( str );
				case ValueArgs.Type.StringArray:
					return buildStringArrayArgs( str );
				case ValueArgs.Type.Bool:
					return buildBoolArgs( str );
				case ValueArgs.Type.Index:
					return buildIndexArgs( str );
				case ValueArgs.Type.IndexValue:
					return buildIndexValueArgs( str );
				case ValueArgs.Type.IndexValueArray:
					return buildIndexValueArrayArgs( str );
				case ValueArgs.Type.IndexString:
					return buildIndexStringArgs( str );
				case ValueArgs.Type.IndexStringValue:
					return buildIndexStringValueArgs( str );
				case ValueArgs.Type.StringValue:
					return buildStringValueArgs( str );
				case ValueArgs.Type.StringValueArray:
					return buildStringValueArrayArgs( str );
				case ValueArgs.Type.StringBool:
					return buildStringBoolArgs( str );
				case ValueArgs.Type.UInt_Double_String:
					return buildIndexValueStringArgs( str );
				default:
					return null;
			}
		}

		public static ValueArgs buildValueArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			double value;
			// Text that is not a number is kept as expression, with value left at 0, and
			// FunctionEntry.operate evaluates it on each call. Example: "12.5" sets value, while
			// "atk*2" sets expression.
			if ( !double.TryParse( str, out value ) ) {
				args.expression = str;
			}
			else {
				args.value = value;
			}
			return args;
		}

		public static ValueArgs buildValueArrayArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			args.valueList = new List<double>();
			// Empty pieces are dropped, so "1,,3" gives [1, 3] and an empty string gives an empty
			// list. Any non-numeric piece makes double.Parse throw.
			foreach ( string s in str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) ) {
				args.valueList.Add( double.Parse( s ) );
			}
			return args;
		}

		public static ValueArgs buildStringArgs( string str )
		{
			return new ValueArgs() {
				str = str
			};
		}

		public static ValueArgs buildStringArrayArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			args.strList = new List<string>();
			// Pieces are kept as raw text without trimming, so "a, b" yields "a" and " b".
			foreach ( string s in str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) ) {
				args.strList.Add( s );
			}
			return args;
		}

		public static ValueArgs buildBoolArgs( string str )
		{
			ValueArgs args = new ValueArgs();

			// Only the exact lowercase words are recognised. Any other text must be an integer,
			// with nonzero meaning true: "2" gives true, and "True" makes int.Parse throw.
			if ( str == "true" ) {
				args.boolean = true;
			}
			else if ( str == "false" ) {
				args.boolean = false;
			}
			else {
				args.boolean = int.Parse( str ) == 0 ? false : true;
			}
			return args;
		}

		public static ValueArgs buildIndexArgs( string str )
		{
			return new ValueArgs() {
				index = int.Parse( str )
			};
		}

		public static ValueArgs buildIndexStringArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			// Exactly two non-empty pieces are required. "3,abc" gives index 3 and str "abc",
			// while "3" or "3,a,b" returns null.
			if ( strs.Length == 2 ) {
				args.index = int.Parse( strs[0] );
				args.str = strs[1];
				return args;
			}

			return null;
		}

		public static ValueArgs buildIndexValueArrayArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			// The first piece is the index and the rest form valueList. "7,1.5,2" gives index 7
			// and [1.5, 2], "7" alone gives an empty list, and an empty input returns null.
			if ( strs.Length >= 1 ) {
				args.index = int.Parse( strs[0] );
				args.valueList = new List<double>();
				for ( int i = 1; i < strs.Length; ++i ) {
					args.valueList.Add( double.Parse( strs[i] ) );
				}
				return args;
			}
			return null;
		}

		public static ValueArgs buildIndexValueArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			if ( strs.Length == 2 ) {
				args.index = int.Parse( strs[0] );
				double value;
				// As in buildValueArgs, a second piece that is not a number is kept as expression.
				if ( !double.TryParse( strs[1], out value ) ) {
					args.expression = strs[1];
				}
				else {
					args.value = value;
				}
				return args;
			}

			return null;
		}

		public static ValueArgs buildIndexStringValueArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			// Needs exactly three pieces: index, str, then a number or an expression. Example:
			// "2,hp,30" gives index 2, str "hp" and value 30.
			if ( strs.Length == 3 ) {
				args.index = int.Parse( strs[0] );
				args.str = strs[1];
				double value;
				if ( !double.TryParse( strs[2], out value ) ) {
					args.expression = strs[2];
				}
				else {
					args.value = value;
				}
				return args;
			}

			return null;
		}

		public static ValueArgs buildIndexValueStringArgs( string str )
		{
			// "index,value,string": the order the editor writes UInt, Double, String in.
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			return strs.Length == 3 ? new ValueArgs() { index = int.Parse( strs[0] ), value = double.Parse( strs[1] ), str = strs[2] } : null;
		}

		public static ValueArgs buildStringValueArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			if ( strs.Length == 2 ) {
				args.str = strs[0];
				// TryParse writes straight into args.value, so a bad number leaves value at 0 and
				// only logs a warning; the bundle is still returned.
				if ( !double.TryParse( strs[1], out args.value ) ) {
					Debug.LogWarning( "Convert to double Error! :" + str );
				}
				return args;
			}

			return null;
		}

		public static ValueArgs buildStringValueArrayArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			// The first piece is str and the rest are numbers, so "fire,1,2" gives str "fire" and
			// [1, 2].
			if ( strs.Length >= 1 ) {
				args.str = strs[0];
				args.valueList = new List<double>();
				for ( int i = 1; i < strs.Length; ++i ) {
					args.valueList.Add( double.Parse( strs[i] ) );
				}
				return args;
			}
			return null;
		}

		public static ValueArgs buildStringBoolArgs( string str )
		{
			ValueArgs args = new ValueArgs();
			string[] strs = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			if ( strs.Length == 2 ) {
				args.str = strs[0];

				// The second piece follows the same true, false or integer rule as buildBoolArgs.
				string bl = strs[1];
				if ( bl == "true" ) {
					args.boolean = true;
				}
				else if ( bl == "false" ) {
					args.boolean = false;
				}
				else {
					args.boolean = int.Parse( bl ) == 0 ? false : true;
				}
				return args;
			}

			return null;
		}
	}

	/// <summary>
	/// Orders by DataIndex, then by DataId with every digit removed, then by DataInsideId. Example:
	/// "item12" and "item3" both compare as "item", so their order falls to DataInsideId.
	/// </summary>
	public class EditableDataComparer<T> : IComparer<T> where T : IEditableData
	{
		public int Compare( T a, T b )
		{
			int c = a.DataIndex.CompareTo( b.DataIndex );
			if ( c == 0 ) {
				string ida = a.DataId.Replace( "0", string.Empty )
					.Replace( "1", string.Empty )
					.Replace( "2", string.Empty )
					.Replace( "3", string.Empty )
					.Replace( "4", string.Empty )
					.Replace( "5", string.Empty )
					.Replace( "6", string.Empty )
					.Replace( "7", string.Empty )
					.Replace( "8", string.Empty )
					.Replace( "9", string.Empty );
				string idb = b.DataId.Replace( "0", string.Empty )
					.Replace( "1", string.Empty )
					.Replace( "2", string.Empty )
					.Replace( "3", string.Empty )
					.Replace( "4", string.Empty )
					.Replace( "5", string.Empty )
					.Replace( "6", string.Empty )
					.Replace( "7", string.Empty )
					.Replace( "8", string.Empty )
					.Replace( "9", string.Empty );
				c = ida.CompareTo( idb );
				if ( c == 0 ) {
					c = a.DataInsideId.CompareTo( b.DataInsideId );
				}
			}

			return c;
		}
	}

	public class TimePoint
	{
		public int age;
		public int season;
		public int hour;
		public int minute;

		public TimePoint() { }

		public TimePoint( int age, int season, int hour, int minute )
		{
			this.age = age;
			this.season = season;
			this.hour = hour;
			this.minute = minute;
		}

		public void Write( BinaryWriter bw )
		{
			bw.Write( age );
			bw.Write( season );
			bw.Write( hour );
			bw.Write( minute );
		}

		/// <summary>
		/// Fills this instance in Write's field order and returns it, so new TimePoint().Read(br)
		/// works as one expression.
		/// </summary>
		public TimePoint Read( BinaryReader br )
		{
			age = br.ReadInt32();
			season = br.ReadInt32();
			hour = br.ReadInt32();
			minute = br.ReadInt32();
			return this;
		}

		/// <summary>
		/// An age or season of -1 is left out, and a season outside 0 to 3 adds nothing; hour and
		/// minute are always appended. Example: age 18, season 1, hour 9, minute 5 gives
		/// "18岁夏季9点5分".
		/// </summary>
		public override string ToString()
		{
			string str = string.Empty;
			if ( age != -1 ) {
				str += age.ToString() + "岁";
			}

			if ( season != -1 ) {
				switch ( season ) {
					case 0:
						str += "春季"; break;
					case 1:
						str += "夏季"; break;
					case 2:
						str += "秋季"; break;
					case 3:
						str += "冬季"; break;
				}
			}

			str += hour.ToString() + "点";
			str += minute.ToString() + "分";

			return str;
		}
	}

	/// <summary>
	/// A node of a named tree that holds an optional object. Children are keyed by name, and a
	/// node's path is the list of names from below the root object down to this node.
	/// </summary>
	public class IndexNode<T> where T : class
	{
		private string _name;
		private T _obj;
		private IndexNode<T> _parent;
		/// <summary>
		/// Keys are the child names as they were when setParent ran. Setting name later does not
		/// re-key the parent's dictionary.
		/// </summary>
		private Dictionary<string, IndexNode<T>> _children = new Dictionary<string, IndexNode<T>>();
		private bool _constantPath = true;

		public IndexNode( string name, T lo = null )
		{
			_obj = lo;
			_name = name;
		}

		public string name
		{
			get { return _name; }
			set { _name = value; }
		}
		public T obj
		{
			get { return _obj; }
			set { _obj = value; }
		}
		public IndexNode<T> parent
		{
			get { return _parent; }
		}
		public Dictionary<string, IndexNode<T>> children
		{
			get { return _children; }
		}

		/// <summary>
		/// Builds a new list on each read, so callers may keep or edit it. Example: under a node
		/// whose obj is a RootLogicObject, child "A" with its own child "B" gives B.paths = ["A",
		/// "B"].
		/// </summary>
		public List<string> paths
		{
			get
			{
				List<string> ret = new List<string>();
				_getPaths(ref ret);
				return ret;
			}
		}

		/// <summary>
		/// Setting the flag pushes it recursively to every descendant; reading returns only this
		/// node's flag.
		/// </summary>
		public bool constantPath
		{
			get { return _constantPath; }
			set
			{
				_constantPath = value;
				if ( _children.Count > 0 ) {
					foreach ( IndexNode<T> node in _children.Values ) {
						node.constantPath = value;
					}
				}
			}
		}

		/// <summary>
		/// Detaches from the current parent first, then attaches; passing null only detaches.
		/// Dictionary.Add throws when the new parent already has a child of the same name, and by
		/// then this node has already left its old parent.
		/// </summary>
		public void setParent( IndexNode<T> parent )
		{
			if ( _parent != null ) {
				_parent._children.Remove( _name );
			}
			_parent = parent;
			if ( _parent != null ) {
				_parent._children.Add( _name, this );
			}
		}

		/// <summary>
		/// Walks down one child per name, starting at this node. An empty list returns this node,
		/// and any missing name returns null.
		/// </summary>
		public IndexNode<T> find( List<string> paths )
		{
			IndexNode<T> ret = this;
			foreach ( string s in paths ) {
				if ( !ret._children.TryGetValue( s, out ret ) ) {
					return null;
				}
			}
			return ret;
		}

		private void _getPaths( ref List<string> result )
		{
			// The climb stops at the first node whose object is the root logic object, so that
			// node and everything above it are left out of the path.
			if ( (this.obj as LogicManager.RootLogicObject) != null ) {
				// root 对象不要它
				return; 
			}

			// Inserting at the front while climbing toward the root leaves the names in top-down
			// order.
			result.Insert( 0, name );
			if ( _parent != null ) {
				_parent._getPaths( ref result );
			}
		}

		
		/// <summary>
		/// Writes one nested Node element per node, depth first. Each carries name, the object's
		/// type name and the child count before its child elements. The type name is empty when
		/// there is no object, and an AttributeSwitch gets "_" and its tag appended.
		/// </summary>
		public void xml_save( System.Xml.XmlTextWriter xWriter )
		{
			xWriter.WriteStartElement( "Node" );

			xWriter.WriteAttributeString( "name", _name );

			string type = string.Empty;
			if ( this.obj != null ) {
				type = this.obj.GetType().Name;
				if ( this.obj as AttributeSwitch != null ) {
					// append special tag
					type += "_" + ( this.obj as AttributeSwitch ).tag;
				}
			}
			xWriter.WriteAttributeString( "type", type );

			// children
			int childNum = _children.Count;
			xWriter.WriteAttributeString( "childNum", childNum.ToString() );

			foreach ( IndexNode<T> c in _children.Values ) {
				c.xml_save( xWriter );
			}
			xWriter.WriteEndElement();
		}
	}

	/// <summary>
	/// Describes a callable method: its name, description text, argument input types, and the
	/// ValueArgs layout its argument text is parsed with. The subclass constructors fill the
	/// protected fields.
	/// </summary>
	public class MethodData
	{
		protected string _name;
		protected string _desc;
		protected bool _showDesc;
		protected List<ArgsInputType> _argsInputTypes = new List<ArgsInputType>();
		protected ValueArgs.Type _argsType;

		public MethodData()
		{
		}

		public string name
		{
			get { return _name; }
		}
		public string desc
		{
			get { return _desc; }
		}
		public bool showDesc
		{
			get { return _showDesc; }
		}
		public List<ArgsInputType> argsInputTypes
		{
			get { return _argsInputTypes; }
		}
		public ValueArgs.Type argsType
		{
			get { return _argsType; }
		}
	}

	public class FunctionData : MethodData
	{
		/// <summary>
		/// count is the repeat count passed through from FunctionEntry.operate. buf is an entry the
		/// function may bind when the caller collects results.
		/// </summary>
		public delegate bool Function( ILogicObject target, ValueArgs args, int count, FunctionEntry buf );
		public Function operate;

		public FunctionData( string name, ValueArgs.Type argsType, List<ArgsInputType> argsInputTypes, Function func, string desc = "", bool showDesc = false )
		{
			this._name = name;
			this._desc = desc;
			this._argsType = argsType;
			this._argsInputTypes = argsInputTypes;
			this.operate = func;
			this._showDesc = showDesc;
		}
	}

	public class ConditionData : MethodData
	{
		public delegate bool Condition( ILogicObject target, ValueArgs args );
		public Condition check;

		public ConditionData( string name, ValueArgs.Type argsType, List<ArgsInputType> argsInputTypes, Condition met, string desc = "", bool showDesc = false )
		{
			this._name = name;
			this._desc = desc;
			this._argsType = argsType;
			this._argsInputTypes = argsInputTypes;
			this.check = met;
			this._showDesc = showDesc;
		}
	}

	/// <summary>
	/// Only paths, argsStr, condName and extend are serialized. The node, condition data, parsed
	/// arguments and description are rebuilt after loading through set or buildDynamicDatas.
	/// </summary>
	[Serializable]
	public class ConditionEntry
	{
		[NonSerialized]
		public ConditionData _condData;
		[NonSerialized]
		public IndexNode<ILogicObject> _target;
		[NonSerialized]
		public ValueArgs _args;
		[NonSerialized]
		public string desc;
		public List<string> paths = new List<string>();
		public string argsStr;
		public string condName;
		public string extend = string.Empty;
		[NonSerialized]
		public bool showDesc;
		[NonSerialized]
		public bool dynamic;
		[NonSerialized]
		public bool loadEx;
		[NonSerialized]
		public bool singleValue;

		public ConditionEntry()
		{
		}

		/// <summary>
		/// Stores the raw names without resolving them. When the node has no object yet, the entry
		/// is marked dynamic and resolved during check; otherwise it is added to
		/// LogicManager.instance.allCondList.
		/// </summary>
		public ConditionEntry( bool loadEx, IndexNode<ILogicObject> target, string condName, string args = null )
		{
			_target = target;
			this.condName = condName;
			argsStr = args;
			this.loadEx = loadEx;

			if ( _target.obj == null ) {
				this.dynamic = true;
			}
			else {
				LogicManager.instance.allCondList.Add( this );
			}
		}

		/// <summary>
		/// Binds at once. target.obj must be non-null, and the dictionary indexer throws
		/// KeyNotFoundException when the object has no condition of that name.
		/// </summary>
		public ConditionEntry( IndexNode<ILogicObject> target, string condName, ValueArgs args = null )
		{
			ConditionData cd = target.obj.conditionDict[condName];
			set( target, cd, args, cd.desc, cd.showDesc );
		}

		public IndexNode<ILogicObject> target
		{
			get { return _target; }
		}

		public ConditionData condData
		{
			get { return _condData; }
		}

		public ValueArgs args
		{
			get { return _args; }
		}

		/// <summary>
		/// Compares only the condition name and the path; arguments and extend are ignored, so
		/// entries that differ only in argument text are still alike.
		/// </summary>
		public bool alike( ConditionEntry other )
		{
			if ( this.condName != other.condName ) return false;
			if ( this.paths.Count != other.paths.Count ) return false;

			for ( int i = 0; i < this.paths.Count; ++i ) {
				if ( this.paths[i] != other.paths[i] ) return false;
			}
			return true;
		}

		/// <summary>
		/// The clone shares the node and condition data, copies the path list and parsed arguments,
		/// and scales by argsValueTimes. argsStr is scaled only when it parses as one number: "10"
		/// times 1.5 becomes "15", while "3,10" is copied unchanged.
		/// </summary>
		public ConditionEntry clone( double argsValueTimes = 1 )
		{
			// clone condition data
			ConditionEntry newCond = new ConditionEntry();
			newCond.paths = this.paths == null ? null : new List<string>( this.paths );
			newCond._args = this._args == null ? null : this._args.clone( argsValueTimes );
			newCond._condData = this._condData;
			newCond._target = this._target;
			newCond.extend = this.extend;
			newCond.desc = this.desc;
			double argsVlaue;
			if ( argsValueTimes != 1 && double.TryParse( argsStr, out argsVlaue ) ) {
				newCond.argsStr = ( argsVlaue * argsValueTimes ).ToString();
			}
			else {
				newCond.argsStr = this.argsStr;
			}
			newCond.condName = this.condName;
			newCond.showDesc = this.showDesc;
			newCond.dynamic = this.dynamic;
			newCond.loadEx = this.loadEx;
			newCond.singleValue = this.singleValue;
			return newCond;
		}

		public bool buildDynamicDatas()
		{
			// A dynamic entry whose node still has no object cannot be bound yet, so it reports
			// false.
			if ( this.dynamic ) {
				if ( _target.obj == null )
					return false;
			}
			bool ok = false;
			// Extended entries look up an alias table by node name. A matching alias's methodName
			// replaces condName, and its value map turns argsStr into the argument text that is
			// actually parsed.
			if ( this.loadEx ) {
				LobjMethodExtend lme;
				if ( LogicManager.instance.lobjMethodExDict.TryGetValue( _target.name, out lme ) ) {
					foreach ( MethodInfoEx info in lme.condMethodExList ) {
						if ( this.condName == info.name ) {
							// ok is set as soon as the alias name matches. The plain lookup below
							// is therefore skipped even when this branch only logs an error and
							// binds nothing.
							ok = true;
							condName = info.methodName;
							string desc = info.desc == string.Empty ? _target.obj.titleName + info.name : info.desc;
							string d;
							LogicManager.buildMethodDesc( LogicManager.buildArgsFormats( info.argsFormat ), argsStr, desc, out d );
							ConditionData cd;
							if ( _target.obj.conditionDict.TryGetValue( condName, out cd ) ) {

								string id = info.getValue( argsStr );
								// With singleValue set, the raw argsStr is used. Otherwise
								// getValue must return a mapped value, or the entry stays unbound.
								if ( !singleValue && id == null ) {
									Debug.LogError( "参数选项不匹配! MethdodEx:" + _target.name + "/" + info.name + "/" + this.condName + "/" + argsStr );
								}
								else {
									this.set( _target, cd, singleValue ? argsStr : id, d, info.showDesc );
								}
							}
							else {
								Debug.LogError( "方法名错误! MethdodEx:" + _target.name + "/" + info.name + "/" + this.condName );
							}
							break;
						}
					}
				}
			}

			// Without an alias match, the condition name must exist on the node's object; a
			// missing name throws instead of returning false.
			if ( !ok ) {
				if ( !_target.obj.conditionDict.ContainsKey( this.condName ) ) {
					throw new Exception( "LobjMethodEx 文件数据不匹配! :" + _target.name + "/" + this.condName );
				}

				ConditionData cd = _target.obj.conditionDict[this.condName];
				string desc = cd.desc == string.Empty ? _target.obj.titleName + cd.name : cd.desc;
				string d;
				LogicManager.buildMethodDesc( cd.argsInputTypes, argsStr, desc, out d );
				this.set( target, cd, argsStr, d, cd.showDesc );
			}
			// Returns true whenever binding was attempted, including after a logged alias error.
			return true;
		}

		/// <summary>
		/// Rebinds the entry. paths becomes the node's current path, and condName becomes cd.name,
		/// replacing any alias name. argsStr is parsed with the method's layout, or as a single
		/// value when singleValue is set, whatever the layout says.
		/// </summary>
		public void set( IndexNode<ILogicObject> target, ConditionData cd, string args = null, string desc = "", bool showDesc = false )
		{
			condName = cd.name;
			paths = target.paths;
			_target = target;
			_condData = cd;
			argsStr = args;
			_args = singleValue ? ValueArgs.buildValueArgs( args ) : ValueArgs.buildArgs( args, cd.argsType );
			this.desc = desc;
			this.showDesc = showDesc;
		}

		/// <summary>
		/// Binds the given arguments object without copying it and leaves argsStr as it was, so a
		/// later Write saves the earlier argsStr.
		/// </summary>
		public void set( IndexNode<ILogicObject> target, ConditionData cd, ValueArgs args = null, string desc = "", bool showDesc = false )
		{
			condName = cd.name;
			paths = target.paths;
			_target = target;
			_condData = cd;
			_args = args;
			this.desc = desc;
			this.showDesc = showDesc;
		}
		/// <summary>
		/// While dynamic is set, binding is redone on every call. Returns false while unbound.
		/// Otherwise extValue is written into the shared args before the condition runs, and any
		/// expression in args is passed through without being evaluated.
		/// </summary>
		public bool check( double extValue = 0 )
		{
			if ( this.dynamic ) {
				this.buildDynamicDatas();
			}

			if ( this._target == null || this._condData == null ) {
				return false;
			}

			if ( _args != null ) {
				_args.extValue = extValue;
			}

			return _condData.check.Invoke( this._target.obj, _args );
		}

		/// <summary>
		/// Reads the layout Write produces: an Int32 path count, that many names, then the
		/// condition name, argument text and extend text. LogicManager.buildConditionEntry creates
		/// the entry from these.
		/// </summary>
		public static ConditionEntry Read( BinaryReader br )
		{
			int num = br.ReadInt32();
			List<string> paths = new List<string>();
			for ( int i = 0; i < num; ++i ) {
				paths.Add( br.ReadString() );
			}
			string key = br.ReadString();
			string args = br.ReadString();
			string extend = br.ReadString();
			ConditionEntry ce = LogicManager.buildConditionEntry( paths, key, args );
			ce.extend = extend;
			return ce;
		}

		/// <summary>
		/// An empty path list is first filled from the bound node. BinaryWriter.Write(string)
		/// throws on null, so condName, argsStr and extend must be non-null here.
		/// </summary>
		public void Write( BinaryWriter bw )
		{
			if ( this.paths.Count == 0 ) {
				this.paths = _target.paths;
			}
			bw.Write( paths.Count );
			foreach ( string p in paths ) {
				bw.Write( p );
			}
			bw.Write( condName );
			bw.Write( argsStr );
			bw.Write( extend );
		}
	}

	/// <summary>
	/// Mirrors ConditionEntry for functions, with the same serialized fields, binding steps and
	/// binary layout. operate also evaluates an expression argument and passes on a repeat count
	/// and an optional result buffer.
	/// </summary>
	[Serializable]
	public class FunctionEntry
	{
		[NonSerialized]
		private ValueArgs _args;
		[NonSerialized]
		private FunctionData _funcData;
		[NonSerialized]
		private IndexNode<ILogicObject> _target;

		public List<string> paths = new List<string>();
		public string argsStr;
		public string funcName;
		public string extend = string.Empty;
		[NonSerialized]
		public string desc = string.Empty;
		[NonSerialized]
		public bool showDesc;
		[NonSerialized]
		public bool dynamic;
		[NonSerialized]
		public bool loadEx;
		[NonSerialized]
		public bool singleValue;

		public FunctionEntry()
		{
		}

		/// <summary>
		/// As in ConditionEntry: an object-less node marks the entry dynamic, otherwise the entry
		/// is added to LogicManager.instance.allFuncList.
		/// </summary>
		public FunctionEntry( bool loadEx, IndexNode<ILogicObject> target, string funcName, string args = null )
		{
			_target = target;
			this.funcName = funcName;
			argsStr = args;
			this.loadEx = loadEx;
			if ( _target.obj == null ) {
				this.dynamic = true;
			}
			else {
				LogicManager.instance.allFuncList.Add( this );
			}
		}

		/// <summary>
		/// Binds at once. target.obj must be non-null, and a missing function name makes the
		/// dictionary indexer throw.
		/// </summary>
		public FunctionEntry( IndexNode<ILogicObject> target, string funcName, ValueArgs args = null )
		{
			FunctionData fd = target.obj.functionDict[funcName];
			set( target, fd, args, fd.desc, fd.showDesc );
		}

		public IndexNode<ILogicObject> target
		{
			get { return _target; }
		}

		public FunctionData funcData
		{
			get { return _funcData; }
		}

		/// <summary>
		/// Returns the same list object as paths, not a copy.
		/// </summary>
		public List<string> path
		{
			get { return paths; }
		}

		public ValueArgs args
		{
			get { return _args; }
		}

		public bool alike( FunctionEntry other )
		{
			if ( this.funcName != other.funcName ) return false;
			if ( this.paths.Count != other.paths.Count ) return false;

			for ( int i = 0; i < this.paths.Count; ++i ) {
				if ( this.paths[i] != other.paths[i] ) return false;
			}
			return true;
		}

		/// <summary>
		/// Same sharing and scaling rules as ConditionEntry.clone: node and function data are
		/// shared, paths and arguments are copied, and only a purely numeric argsStr is scaled.
		/// </summary>
		public FunctionEntry clone( double argsValueTimes = 1 )
		{
			// clone function data
			FunctionEntry newFunc = new FunctionEntry();
			newFunc.paths = this.paths == null ? null : new List<string>( this.paths );
			newFunc._args = this._args == null ? null : this._args.clone( argsValueTimes );
			newFunc._funcData = this._funcData;
			newFunc._target = this._target;
			newFunc.extend = this.extend;
			newFunc.desc = this.desc;
			double argsVlaue;
			if ( argsValueTimes != 1 && double.TryParse( argsStr, out argsVlaue ) )
			{
				newFunc.argsStr = (argsVlaue * argsValueTimes).ToString();
			}
			else
			{
				newFunc.argsStr =  this.argsStr;
			}
			newFunc.funcName = this.funcName;
			newFunc.showDesc = this.showDesc;
			newFunc.dynamic = this.dynamic;
			newFunc.loadEx = this.loadEx;
			newFunc.singleValue = this.singleValue;
			return newFunc;
		}

		/// <summary>
		/// Same steps as ConditionEntry.buildDynamicDatas, using funcMethodExList and functionDict;
		/// the same throw and logged-error cases apply.
		/// </summary>
		public bool buildDynamicDatas()
		{
			if ( this.dynamic ) {
				if ( _target.obj == null )
					return false;
			}
			bool ok = false;
			if ( this.loadEx ) {
				LobjMethodExtend lme;
				if ( LogicManager.instance.lobjMethodExDict.TryGetValue( _target.name, out lme ) ) {
					foreach ( MethodInfoEx info in lme.funcMethodExList ) {
						if ( funcName == info.name ) {
							ok = true;
							funcName = info.methodName;
							string desc = info.desc == string.Empty ? _target.obj.titleName + info.name : info.desc;
							string d;
							LogicManager.buildMethodDesc( LogicManager.buildArgsFormats( info.argsFormat ), argsStr, desc, out d );
							FunctionData fd;
							if ( _target.obj.functionDict.TryGetValue( funcName, out fd ) ) {

								string fid = info.getValue( argsStr );
								if ( !singleValue && fid == null ) {
									Debug.LogError( "参数选项不匹配! MethdodEx:" + _target.name + "/" + info.name + "/" + funcName + "/" + argsStr );
								}
								else {
									this.set( _target, fd, singleValue ? argsStr : fid, d, info.showDesc );
								}
							}
							else {
								Debug.LogError( "方法名错误! MethdodEx:" + _target.name + "/" + info.name + "/" + funcName );
							}
							break;
						}
					}
				}
			}

			if ( !ok ) {
				if ( !_target.obj.functionDict.ContainsKey( this.funcName ) ) {
					throw new Exception( "LobjMethodEx 文件数据不匹配! :" + _target.name + "/" + this.funcName );
				}

				FunctionData fd = _target.obj.functionDict[this.funcName];
				string desc = fd.desc == string.Empty ? _target.obj.titleName + fd.name : fd.desc;
				string d;
				LogicManager.buildMethodDesc( fd.argsInputTypes, argsStr, desc, out d );
				this.set( target, fd, argsStr, d, fd.showDesc );
			}
			return true;
		}

		/// <summary>
		/// Same as the ConditionEntry overload: replaces paths and funcName from the node and data,
		/// and singleValue forces single-value parsing.
		/// </summary>
		public void set( IndexNode<ILogicObject> target, FunctionData fd, string args = null, string desc = "", bool showDesc = false )
		{
			funcName = fd.name;
			this.paths = target.paths;
			_target = target;
			_funcData = fd;
			argsStr = args;
			_args = singleValue ? ValueArgs.buildValueArgs( args ) : ValueArgs.buildArgs( args, fd.argsType );
			this.desc = desc;
			this.showDesc = showDesc;
		}

		public void set( IndexNode<ILogicObject> target, FunctionData fd, ValueArgs args = null, string desc = "", bool showDesc = false )
		{
			funcName = fd.name;
			this.paths = target.paths;
			_target = target;
			_funcData = fd;
			_args = args;
			this.desc = desc;
			this.showDesc = showDesc;
		}

		// count: Do sth with count times.
		public bool operate( int count = 1, double extValue = 0, FunctionEntry buf = null )
		{
			// While dynamic is set, binding is redone on every call; an unbound entry returns
			// false without running anything.
			if ( this.dynamic ) {
				this.buildDynamicDatas();
			}

			if ( this._target == null || this._funcData == null ) {
				return false;
			}

			if ( _args != null ) {
				// The expression is evaluated afresh on every call, overwriting value, so the
				// result can change between calls. A numeric argument keeps its parsed value.
				if ( _args.expression != null ) {
					_args.value = ExpressionCalculator.Calucate( _args.expression );
				}
				_args.extValue = extValue;
			}

			return _funcData.operate.Invoke( this._target.obj, _args, count, buf );
		}

		/// <summary>
		/// Same layout as ConditionEntry.Read; LogicManager.buildFunctionEntry creates the entry.
		/// </summary>
		public static FunctionEntry Read( BinaryReader br )
		{
			int num = br.ReadInt32();
			List<string> paths = new List<string>();
			for ( int i = 0; i < num; ++i ) {
				paths.Add( br.ReadString() );
			}
			string key = br.ReadString();
			string args = br.ReadString();
			string extend = br.ReadString();
			FunctionEntry fe = LogicManager.buildFunctionEntry( paths, key, args );
			fe.extend = extend;
			return fe;
		}

		/// <summary>
		/// An empty path list is first filled from the bound node. funcName, argsStr and extend
		/// must be non-null, because BinaryWriter.Write(string) throws on null.
		/// </summary>
		public void Write( BinaryWriter bw )
		{
			if ( this.paths.Count == 0 ) {
				this.paths = _target.paths;
			}
			bw.Write( paths.Count );
			foreach ( string p in paths ) {
				bw.Write( p );
			}
			bw.Write( funcName );
			bw.Write( argsStr );
			bw.Write( extend );
		}
	}

	[Serializable]
	public class FunctionSet
	{

		List<FunctionEntry> _funcs = new List<FunctionEntry>();
		private bool _singleValue;// 仅单值赋值。

		public FunctionSet()
		{
		}

		/// <summary>
		/// Keeps the caller's list object, so later changes to that list show in the set.
		/// singleValue stays false, and the entries keep their own flags.
		/// </summary>
		public FunctionSet( List<FunctionEntry> funcs )
		{
			this._funcs = funcs;
		}

		public List<FunctionEntry> funcList
		{
			get { return _funcs; }
		}

		/// <summary>
		/// Copies the flag and clones each entry with the same scale. Example: an entry with
		/// argsStr "4" cloned with argsValueTimes 2 gets "8".
		/// </summary>
		public FunctionSet clone( double argsValueTimes = 1 )
		{
			FunctionSet newSet = new FunctionSet();
			newSet._singleValue = _singleValue;
			foreach ( FunctionEntry f in _funcs ) {
				newSet._funcs.Add( f.clone( argsValueTimes ) );
			}
			return newSet;
		}

		public bool singleValue
		{
			get { return _singleValue; }
			// Pushes the flag to every current entry. Entries that Read adds afterwards also get
			// it, but entries added directly through funcList do not.
			set
			{
				_singleValue = value;
				foreach ( FunctionEntry f in _funcs ) {
					f.singleValue = value;
				}
			}
		}

		public void operate( int count = 1, double extValue = 0, FunctionSet bufSet = null )
		{
			// Each entry runs with a fresh empty FunctionEntry as its buffer. The buffer joins
			// bufSet only if the call bound it to function data, so functions that fill nothing
			// add nothing. The entries' bool results are not collected.
			if ( bufSet != null ) {
				foreach ( FunctionEntry f in this.funcList ) {

					FunctionEntry fn = new FunctionEntry();
					f.operate( count, extValue, fn );
					if ( fn.funcData != null ) {
						bufSet.funcList.Add( fn );
					}
				}
			}
			else {
				foreach ( FunctionEntry f in this.funcList ) {
					f.operate( count, extValue );
				}
			}
		}

		/// <summary>
		/// Replaces the current entries and gives each one this set's singleValue, so the flag
		/// should be set before Read. Returns this for chaining.
		/// </summary>
		public FunctionSet Read( BinaryReader br )
		{
			_funcs.Clear();
			int num = br.ReadInt32();
			for ( int n = 0; n < num; ++n ) {
				FunctionEntry fn = FunctionEntry.Read( br );
				fn.singleValue = _singleValue;
				_funcs.Add( fn );
			}
			return this;
		}

		/// <summary>
		/// Writes an Int32 count, then each entry in list order: the layout Read expects.
		/// </summary>
		public void Write( BinaryWriter bw )
		{
			bw.Write( _funcs.Count );
			foreach ( FunctionEntry fn in _funcs ) {
				fn.Write( bw );
			}
		}
	}
}
