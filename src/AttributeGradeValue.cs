/*
 * Tracks a numeric value together with a grade: the value is placed among ascending boundaries,
 * and the grade is the index of the first boundary above it. The position and width of the value's
 * band are exposed as registered variates. Boundaries live in three parallel lists: a static part,
 * a temporary dynamic part, and their clamped sum, which grading actually uses. These lists are
 * seeded from configuration lines and rebuilt on reset. Named condition and function tables let
 * the logic system compare the value or grade and add to the value, its limits or single
 * boundaries, and a temporary boundary change records its negation on the buff entry. Every value
 * update reruns the grade search and raises an event when the grade moves, and the lists and lock
 * flags round-trip through binary or XML in a fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System;
using GameLogic;
public class AttributeGradeValue : AttributeValue {

  /// <summary>
  /// Receives the current value, the grade before the change and the grade after it.
  /// </summary>
  public delegate void onGradeChanged(double val, int oldGrade, int newGrade);

	/// <summary>
	/// Raised only from _onValueUpdated, and only when the computed grade differs from the stored
	/// one.
	/// </summary>
	public event onGradeChanged onGradeChangedEvent;

  /// <summary>
  /// Both tables are static, so every instance shares the same conditions and functions.
  /// </summary>
  public override Dictionary<string, FunctionData> functionDict { get { return _funcDictEx; } }
  public override Dictionary<string, ConditionData> conditionDict { get { return _condDictEx; } }

  /// <summary>
  /// Equals the number of boundaries minus one, because grades are numbered from 1 up to the last
  /// boundary index.
  /// </summary>
  public double maxGrade { get { return _maxGrade.value; } }
  public double grade { get { return _grade.value; } }
  public double valueInGrade { get { return _gradeValue.value; } }
  public double rangeInGrade { get { return _gradeRange.value; } }
  /// <summary>
  /// Fraction of the current band already covered: with a value of 5 in a band of width 20 this
  /// gives 0.25.
  /// </summary>
  public double ratioInGrade { get { return _gradeValue.value / _gradeRange.value; } }

  /// <summary>
  /// Keys of the grade conditions added to _condDictEx; they compare the grade rather than the
  /// value.
  /// </summary>
  public const string NAME_COND_GradeEqual = "级别等于";
  public const string NAME_COND_GradeGreaterEqual = "级别大于等于";
  public const string NAME_COND_GradeLessEqual = "级别小于等于";
  public const string NAME_COND_GradeInRange = "级别范围内";
  public const string NAME_COND_GradeOutRange = "级别范围外";

  public const string NAME_FUNC_AddValueWithGradeLimit = "增加(级别限制)";
  public const string NAME_FUNC_AddGradeRange = "级别范围增加";
  public const string NAME_FUNC_AddGradeRangeBuf = "级别范围临时增加";
  /// <summary>
  /// Hides the base enum through the new modifier, so code typed as AttributeValue still sees the
  /// base members.
  /// </summary>
  public new enum Method { OM_MODIFY_VALUE, OM_MODIFY_VALUE_TEMPORARY, OM_SET, OM_INCREASE_BY_PERCENT, OM_MODIFY_VALUE_BY_LEVEL, OM_MODIFY_VALUE_TEMPORARY_BY_LEVEL }

  /// <summary>
  /// Coefficient array bound by bindCoeff; it stays null until then, and getCoeff returns 0 in that
  /// case.
  /// </summary>
  private AttributeValueArray _coeff;
  /// <summary>
  /// Set when configuration gives an explicit bound; a locked bound is then never overwritten from
  /// the boundary lists.
  /// </summary>
  private bool _lockValueMax = false;
	private bool _lockValueMin = false;
  /// <summary>
  /// Current grade, which is 0 after reset until the first value update assigns a band index of at
  /// least 1.
  /// </summary>
  protected VariateObject _grade = new VariateObject("Grade", 0);
  protected VariateObject _maxGrade = new VariateObject("MaxGrade", 0);
  protected VariateObject _gradeValue = new VariateObject("GradeValue", 0);
  protected VariateObject _gradeRange = new VariateObject("GradeRange", 0);
	/// <summary>
	/// Effective boundaries: each entry is the static plus dynamic entry, clamped between its
	/// neighbours for interior indices. Index 0 is the lower bound and the last index is the upper
	/// bound.
	/// </summary>
	private List<double> _gradeList = new List<double>();
	/// <summary>
	/// Boundaries parsed from configuration; reset and resetAllDynamicRange copy from this list, so
	/// runtime setRange calls do not survive them.
	/// </summary>
	private List<double> _initGradeList = new List<double>();
	/// <summary>
	/// Permanent boundary part, kept the same length as _dynamicGradeList and _gradeList, which
	/// serialization relies on.
	/// </summary>
	private List<double> _staticGradeList = new List<double>();
    /// <summary>
    /// Temporary per-boundary offsets added by addDynamicRange; reset fills them with zeros.
    /// </summary>
    private List<double> _dynamicGradeList = new List<double>();
  /// <summary>
  /// Value conditions test _cur, and grade conditions test _grade; range variants read valueList[0]
  /// as the lower and valueList[1] as the upper bound, both inclusive.
  /// </summary>
  public static Dictionary<string, ConditionData> _condDictEx = new Dictionary<string, ConditionData>() {
    { NAME_COND_Equal, new ConditionData(
        NAME_COND_Equal, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value == args.value; },
        string.Empty, false) },
    { NAME_COND_Unequal, new ConditionData(
        NAME_COND_Unequal, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value != args.value; },
        string.Empty, false) },
    { NAME_COND_Greater, new ConditionData(
        NAME_COND_Greater, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value > args.value; },
        string.Empty, false) },
    { NAME_COND_Less, new ConditionData(
        NAME_COND_Less, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value < args.value; },
        string.Empty, false) },
    { NAME_COND_GreaterEqual, new ConditionData(
        NAME_COND_GreaterEqual, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value >= args.value; },
        string.Empty, false) },
    { NAME_COND_LessEqual, new ConditionData(
        NAME_COND_LessEqual, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value <= args.value; },
        string.Empty, false) },
    { NAME_COND_InRange, new ConditionData(
        NAME_COND_InRange, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.DoubleRange },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value >= args.valueList[0] && (target as AttributeGradeValue)._cur.value <= args.valueList[1]; },
        string.Empty, false) },
    { NAME_COND_OutRange, new ConditionData(
        NAME_COND_OutRange, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.DoubleRange },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._cur.value < args.valueList[0] || (target as AttributeGradeValue)._cur.value > args.valueList[1]; },
        string.Empty, false) },
    { NAME_COND_GradeEqual, new ConditionData(
        NAME_COND_GradeEqual, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Int },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._grade.value == args.value; },
        string.Empty, false) },
    { NAME_COND_GradeGreaterEqual, new ConditionData(
        NAME_COND_GradeGreaterEqual, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Int },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._grade.value >= args.value; },
        string.Empty, false) },
    { NAME_COND_GradeLessEqual, new ConditionData(
        NAME_COND_GradeLessEqual, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Int },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._grade.value <= args.value; },
        string.Empty, false) },
    { NAME_COND_GradeInRange, new ConditionData(
        NAME_COND_GradeInRange, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.IntRange },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._grade.value >= args.valueList[0] && (target as AttributeGradeValue)._grade.value <= args.valueList[1]; },
        string.Empty, false) },
    { NAME_COND_GradeOutRange, new ConditionData(
        NAME_COND_GradeOutRange, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.IntRange },
        (ILogicObject target, ValueArgs args) => { return (target as AttributeGradeValue)._grade.value < args.valueList[0] || (target as AttributeGradeValue)._grade.value > args.valueList[1]; },
        string.Empty, false) },
  };
  /// <summary>
  /// Value functions scale the amount by count and by 1 + extValue: an amount of 5 with count 3 and
  /// extValue 0.2 gives 5*3*1.2 = 18. Set and random-set ignore count, and the grade-range
  /// functions scale by count only, using args.index as the boundary index.
  /// </summary>
  public static Dictionary<string, FunctionData> _funcDictEx = new Dictionary<string, FunctionData>() {
    { NAME_FUNC_AddValue, new FunctionData(
        NAME_FUNC_AddValue, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addValue(args.value * count * (1 + args.extValue), true); },
        string.Empty, false) },
    { NAME_FUNC_AddValueWithLimit, new FunctionData(
        NAME_FUNC_AddValueWithLimit, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.Double, ArgsInputType.Limit },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addValueWithLimit(args.valueList[0] * count * (1 + args.extValue), args.valueList[1], true); },
        string.Empty, false) },
    { NAME_FUNC_AddValueWithGradeLimit, new FunctionData(
        NAME_FUNC_AddValueWithGradeLimit, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.Double, ArgsInputType.Limit },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addValueWithGradeLimit(args.valueList[0] * count * (1 + args.extValue), (int)args.valueList[1], true); },
        string.Empty, false) },
    { NAME_FUNC_AddValueBuf, new FunctionData(
        NAME_FUNC_AddValueBuf, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addDynamicValue(args.value * count * (1 + args.extValue), buf); },
        string.Empty, false) },
        { NAME_FUNC_SetValue, new FunctionData(
        NAME_FUNC_SetValue, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Double },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).setValue(args.value); },
        string.Empty, false) },
    { NAME_FUNC_RandomSetValue, new FunctionData(
        NAME_FUNC_RandomSetValue, ValueArgs.Type.双精多, new List<ArgsInputType> { ArgsInputType.DoubleRange },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeValue).setRandomValue((int)args.valueList[0], (int)args.valueList[1]); },
        string.Empty, false) },
    { NAME_FUNC_AddValueRatio, new FunctionData(
        NAME_FUNC_AddValueRatio, ValueArgs.Type.双精, new List<ArgsInputType> { ArgsInputType.Ratio },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addRatio(args.value * count * (1 + args.extValue), buf); },
        string.Empty, false) },
    { NAME_FUNC_AddGradeRange, new FunctionData(
        NAME_FUNC_AddGradeRange, ValueArgs.Type.双精索引, new List<ArgsInputType> { ArgsInputType.UInt,ArgsInputType.Double },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addRange(args.index, args.value * count); },
        string.Empty, false) },
    { NAME_FUNC_AddGradeRangeBuf, new FunctionData(
        NAME_FUNC_AddGradeRangeBuf, ValueArgs.Type.双精索引, new List<ArgsInputType> { ArgsInputType.UInt,ArgsInputType.Double },
        (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => { return (target as AttributeGradeValue).addDynamicRange(args.index, args.value * count, buf); },
        string.Empty, false) }
  };

  /// <summary>
  /// Formats as value:grade followed by every boundary except the lower bound, so the list must
  /// hold at least two entries.
  /// </summary>
  public override string valueString {
    get {
      string _tempStr = _cur.value + ":" + _grade.value + " (" + _gradeList[1].ToString();
      for (int i = 2; i < _gradeList.Count; i++) _tempStr += "," + _gradeList[i].ToString();
      _tempStr += ")";
      return _tempStr;
    }
  }

  /// <summary>
  /// Rebuilds all boundary lists from _initGradeList and recomputes the grade bookkeeping; when no
  /// GradeList line was loaded, the boundaries become just [min, max].
  /// </summary>
  protected override void _onReset() {
		if (_initGradeList.Count == 0) {
			_initGradeList.Add(_min.value);
			_initGradeList.Add(_max.value);
		}
    _grade.value = 0;
		_staticGradeList.Clear();
		_staticGradeList.AddRange(_initGradeList.ToArray());
        // Must run after the static copy, because it sizes the dynamic list from the static count.
        resetAllDynamicRange();
		// Unlocked bounds follow the outer boundaries. A locked max above the last boundary is
		// appended as one more boundary, which adds a top grade.
		if (!_lockValueMin) _min.value = _gradeList[0];
		if (!_lockValueMax) _max.value = _gradeList[_gradeList.Count - 1];
		else if (_gradeList[_gradeList.Count-1] < _max.value) {
			// Example: boundaries [0,10,30] with a locked max of 50 become [0,10,30,50], giving
			// maxGrade 3.
			_staticGradeList.Add(_max.value);
			_gradeList.Add(_max.value);
            // The extra boundary's dynamic entry is set to zero, so this list
            // stays the same length as the other two.
            _dynamicGradeList.Add(0);
        }
		// Set last, after any extra boundary is appended.
		_maxGrade.value = _gradeList.Count - 1;
    _gradeValue.value = 0;
    // Holds the first upper boundary itself, not its distance from index 0, until _onValueUpdated
    // recomputes it.
    _gradeRange.value = _gradeList[1];
  }

  /// <summary>
  /// Parses one Key=Value configuration line, matched by substring in the order max, min, Dot,
  /// GradeList; the first match wins and the result is always true.
  /// </summary>
  protected override bool _onLoadConfigData(string str) {
		if (str.Contains(_max.name) && str.Contains("=")) {
			string[] array = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length >= 2) {
				_max.value = double.Parse(array[1]);
				_lockValueMax = true;
			}
		} else if (str.Contains(_min.name) && str.Contains("=")) {
			string[] array = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length >= 2) {
				_min.value = double.Parse(array[1]);
				_lockValueMin = true;
			}
		} else if (str.Contains("Dot") && str.Contains("=")) {
			string[] array = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length >= 2) _dot = int.Parse(array[1]);
		} else if (str.Contains("GradeList") && str.Contains("=")) {
			string[] array = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length >= 2) {
				string[] list = array[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				// Example: Min=0 then GradeList=10,30,60 gives [0,10,30,60]; each GradeList line
				// appends without clearing the earlier entries.
				_initGradeList.Add(_min.value);
				foreach (string tmp in list) _initGradeList.Add(double.Parse(tmp));
				// When the list part parses to nothing, the max becomes the only upper boundary,
				// so at least one grade exists.
				if (_initGradeList.Count == 1) _initGradeList.Add(_max.value);
				// Reset runs immediately, so the lists reflect the configuration as soon as it is
				// parsed.
				_onReset();
			}
		}
    return true;
  }
    
  /// <summary>
  /// The registrations short-circuit: after the first failure the remaining variates are not
  /// registered and false is returned.
  /// </summary>
  protected override bool _onInit(LogicManager lm) {
    return base._onInit(lm) 
    && lm.registerLogicVariate(this, _grade) 
    && lm.registerLogicVariate(this, _maxGrade) 
    && lm.registerLogicVariate(this, _gradeValue) 
    && lm.registerLogicVariate(this, _gradeRange);
  }

  /// <summary>
  /// Layout: maxGrade, lockMax, lockMin, then one static/dynamic/current triplet per boundary.
  /// _onBinaryLoad reads in exactly this order.
  /// </summary>
  protected override void _onBinarySave(BinaryWriter bw) {
    bw.Write(_maxGrade.value);
    bw.Write(_lockValueMax);
		bw.Write(_lockValueMin);
    for (int i = 0; i < _staticGradeList.Count; i++) {
			bw.Write(_staticGradeList[i]);
            bw.Write(_dynamicGradeList[i]);
            bw.Write(_gradeList[i]);
    }
  }

  /// <summary>
  /// Reads maxGrade + 1 triplets, so the saved maxGrade must match the saved list length. The grade
  /// itself is not recomputed here.
  /// </summary>
  protected override void _onBinaryLoad(BinaryReader br) {
    _maxGrade.value = br.ReadDouble();
    _lockValueMax = br.ReadBoolean();
		_lockValueMin = br.ReadBoolean();
		_staticGradeList.Clear();
        _dynamicGradeList.Clear();
        _gradeList.Clear();
    for (int i = 0; i < (int)_maxGrade.value + 1; i++) {
			_staticGradeList.Add(br.ReadDouble());
            _dynamicGradeList.Add(br.ReadDouble());
            _gradeList.Add(br.ReadDouble());
    }
		// Unlocked min and max are re-derived from the loaded effective boundaries, the same way
		// reset does.
		if (!_lockValueMin) _min.value = _gradeList[0];
		if (!_lockValueMax) _max.value = _gradeList[_gradeList.Count - 1];
  }

  /// <summary>
  /// maxGrade goes on the current element, followed by one grade child element per boundary, each
  /// repeating both lock flags.
  /// </summary>
  protected override void _onXmlSave(XmlTextWriter xWriter) {
    xWriter.WriteAttributeString("maxGrade", _maxGrade.value.ToString());

    for (int i = 0; i < _staticGradeList.Count; i++) {
      xWriter.WriteStartElement("grade");
      xWriter.WriteAttributeString("static", _staticGradeList[i].ToString());
      xWriter.WriteAttributeString("dynamic", _dynamicGradeList[i].ToString());
      xWriter.WriteAttributeString("current", _gradeList[i].ToString());
			xWriter.WriteAttributeString("lockMax", _lockValueMax.ToString());
			xWriter.WriteAttributeString("lockMin", _lockValueMin.ToString());
      xWriter.WriteEndElement();
    }
  }

  /// <summary>
  /// Expects the reader positioned on the element that carries maxGrade, then reads maxGrade + 1
  /// child elements in document order.
  /// </summary>
  protected override void _onXmlLoad(XmlReader xReader) {
    _maxGrade.value = double.Parse(xReader.GetAttribute("maxGrade"));
		_staticGradeList.Clear();
        _dynamicGradeList.Clear();
        _gradeList.Clear();
    for (int i = 0; i < (int)_maxGrade.value + 1; i++) {
			// Skips text, whitespace and end nodes until the next element start, which is taken as
			// the next grade entry.
			do xReader.Read(); while(xReader.NodeType != XmlNodeType.Element);
			_staticGradeList.Add(double.Parse(xReader.GetAttribute("static")));
            _dynamicGradeList.Add(double.Parse(xReader.GetAttribute("dynamic")));
            _gradeList.Add(double.Parse(xReader.GetAttribute("current")));
			// Overwritten on every entry, so the flags from the last grade element are the ones
			// kept.
			_lockValueMax = bool.Parse(xReader.GetAttribute("lockMax"));
			_lockValueMin = bool.Parse(xReader.GetAttribute("lockMin"));
    }
		if (!_lockValueMin) _min.value = _gradeList[0];
		if (!_lockValueMax) _max.value = _gradeList[_gradeList.Count - 1];
  }

  /// <summary>
  /// Finds the first band whose upper boundary exceeds the value, falling back to the last band.
  /// The grade, its width and the value's offset inside it all come from that band.
  /// </summary>
  protected override void _onValueUpdated() {
		for (int i = 1; i < _gradeList.Count; i++) {
			double limit = _gradeList[i];
			// Example: with [0,10,30,60] and a value of 15, i=1 fails (15 < 10 is false) and i=2
			// matches. That gives grade 2, a range of 20 and a value of 5 in the band. A value of
			// 100 lands in grade 3 with a value in grade of 40, above its range.
			if (_cur.value < limit || i == _gradeList.Count - 1) {
				double lower = _gradeList[i - 1];
				_gradeRange.value = limit - lower;
                _gradeValue.value = _cur.value - lower;
                int oldGrade = (int)_grade.value;
                // The event fires only on a real change of band, not on every value update.
                if (i != oldGrade)
                {
                    _grade.value = i;
                    if (onGradeChangedEvent != null) onGradeChangedEvent(_cur.value, oldGrade, i);
                }         
                break;
            }
		}
  }
  
  /// <summary>
  /// Returns the effective boundary at that index, not a band width; index 0 is the lower bound.
  /// </summary>
  public double getGradeRange(int grade) {
    return _gradeList[grade];
  }

  /// <summary>
  /// -1 selects the coefficient for the current grade; any other number is passed through to the
  /// array as given.
  /// </summary>
  public double getCoeff(int grade = -1) {
    if (_coeff == null) return 0;
    if (grade == -1) return (_coeff.getValue((int)_grade.value)).value;
    return (_coeff.getValue(grade)).value;
  }

	public void bindCoeff(AttributeValueArray array) {
		// The array's value must equal the number of grades, one coefficient per band; otherwise
		// binding is refused with an exception.
		if (_gradeList.Count - 1 != array.value) throw new Exception("级别量与系数量不等!");
		_coeff = array;
	}

	/// <summary>
	/// Replaces the static and effective boundaries with the given ascending list and zeroes all
	/// dynamic offsets. _initGradeList is left unchanged, so a later reset restores the configured
	/// boundaries.
	/// </summary>
	public void setRange(double[] rangeList) {
		_staticGradeList.Clear();
		_staticGradeList.AddRange(rangeList);

        _dynamicGradeList.Clear();
        // A fresh double array is zero-filled, which keeps the dynamic list the same length as the
        // other two.
        _dynamicGradeList.AddRange(new double[rangeList.Length]);

        _gradeList.Clear();
		_gradeList.AddRange(rangeList);

		// Same lock handling as _onReset, including appending a locked max as an extra boundary.
		if (!_lockValueMin) _min.value = _gradeList[0];
		if (!_lockValueMax) _max.value = _gradeList[_gradeList.Count - 1];
		else if (_gradeList[_gradeList.Count - 1] < _max.value) {
			_staticGradeList.Add(_max.value);
			_gradeList.Add(_max.value);
            _dynamicGradeList.Add(0);
        }
		_maxGrade.value = _gradeList.Count - 1;

		// Recomputes grade, band width and position against the new boundaries.
		_onValueUpdated();
	}

	/// <summary>
	/// Sets one static boundary and rebuilds its effective entry from static plus dynamic; only the
	/// two end indices move min and max.
	/// </summary>
	public void setRange(int idx, double range) {
        _staticGradeList[idx] = range;
        // The effective entry is computed from the requested value before the static entry is
        // clamped below.
        _gradeList[idx] = _staticGradeList[idx] + _dynamicGradeList[idx];

        if (idx == 0) {
			if (!_lockValueMin) _min.value = _gradeList[idx];
		} else if (idx == _staticGradeList.Count - 1) {
			if (!_lockValueMax) _max.value = _gradeList[idx];
		} else {
      int lower = idx - 1;
			int upper = idx + 1;
			// Interior boundaries are clamped so each list stays ascending: the static entry
			// against its static neighbours, the effective entry against its effective neighbours.
			// Example: with [0,10,30] and zero offsets, setting index 1 to 40 leaves 30 in both
			// lists.
			if (range < _staticGradeList[lower]) {
				_staticGradeList[idx] = _staticGradeList[lower];
			}
			else if (range > _staticGradeList[upper]) {
				_staticGradeList[idx] = _staticGradeList[upper];
			}
            if (_gradeList[idx] < _gradeList[lower])
            {
                _gradeList[idx] = _gradeList[lower];
            }
            else if (_gradeList[idx] > _gradeList[upper])
            {
                _gradeList[idx] = _gradeList[upper];
            }
        }
        
        _onValueUpdated();
	}

	/// <summary>
	/// Shifts a static boundary by a delta through setRange, so the same clamping applies; it
	/// always reports success.
	/// </summary>
	public bool addRange(int idx, double add) {
		setRange(idx, _staticGradeList[idx] + add);
		return true;
	}

  /// <summary>
  /// Temporary counterpart of addRange: only the dynamic offset changes, and the effective interior
  /// entry is clamped between its effective neighbours.
  /// </summary>
  public bool addDynamicRange(int idx, double add, FunctionEntry buf)
  {
        // Offsets accumulate, so repeated calls at one index add up.
        _dynamicGradeList[idx] += add;
        _gradeList[idx] = _staticGradeList[idx] + _dynamicGradeList[idx];
        
        if (idx == 0) {
            if (!_lockValueMin) _min.value = _gradeList[idx];
        } else if (idx == _staticGradeList.Count - 1) {
            if (!_lockValueMax) _max.value = _gradeList[idx];
        } else {
            int lower = idx - 1;
            int upper = idx + 1;
            if (_gradeList[idx] < _gradeList[lower])
            {
                _gradeList[idx] = _gradeList[lower];
            }
            else if (_gradeList[idx] > _gradeList[upper])
            {
                _gradeList[idx] = _gradeList[upper];
            }
        }

        _onValueUpdated();

        // With a buff entry, the same function is stored on it with the negated amount at the same
        // index, so running that stored call takes the offset back to its earlier value.
        if (buf != null)
        {
            ValueArgs temp = new ValueArgs();
            temp.index = idx;
            temp.value = -add;
            buf.set(createIndexNode(), _funcDictEx[NAME_FUNC_AddGradeRangeBuf], temp, string.Empty, false);
        }

        return true;
  }

	/// <summary>
	/// Caps an addition at the boundary of the given index, for example the upper edge of grade 2
	/// is _gradeList[2]. An index past the last boundary returns false without changing the value.
	/// </summary>
	public bool addValueWithGradeLimit(double add, int grade, bool notify = true) {
        if (grade >= _gradeList.Count) return false;
        return addValueWithLimit(add, _gradeList[grade],notify);
	}

    /// <summary>
    /// Zeroes every dynamic offset and copies the effective boundaries from _initGradeList, not
    /// from the static list. _onReset calls it after recopying the static list.
    /// </summary>
    public void resetAllDynamicRange()
    {
        _dynamicGradeList.Clear();
        _dynamicGradeList.AddRange(new double[_staticGradeList.Count]);
        _gradeList.Clear();
        _gradeList.AddRange(_initGradeList.ToArray());
    }
}
