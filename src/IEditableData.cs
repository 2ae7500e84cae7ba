using System.Collections.Generic;

/// <summary>
/// A record the editors create, save, list and search: events, buffs, objectives, items, formulas
/// and features.
/// </summary>
public interface IEditableData
{
    int DataIndex { get; set; }
    string DataId { get; set; }
    string DataName { get; }
    int DataInsideId { get; set; }
    string DataAuthorId { get; }
    string DataAuthorName { get; }
    string DataTag { get; }
    List<string> DataTagList { get; }
    bool DataQueryTag(string keyword);
    bool DataQueryTitle(string keyword);
    bool DataQueryMethod(string keyword);
    bool DataQueryText(string keyword);
}
