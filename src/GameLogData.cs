/*
 * Per-game log record holding attribute values grouped by an integer age, objective counters,
 * event strings and the game's end state. Write and Read share one field order: id, state name,
 * then each dictionary preceded by its count, with attribute groups nested as age, entry count and
 * entries. buildBinaryData returns these bytes.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class GameLogData
{
	[System.Serializable]
	public enum GameDataState
	{
		Normal = 0,
		Discard = 1,
		End = 2,
		End_Dead = 3
	}

	public string id;

	public GameDataState gameDataState;

	public Dictionary<int, Dictionary<string, string>> attributeDict = new Dictionary<int, Dictionary<string, string>>();

	public Dictionary<string, int> objectiveDict = new Dictionary<string, int>();

	public Dictionary<string, string> eventDict = new Dictionary<string, string>();

	public GameLogData()
	{
	}

	public GameLogData(string id)
	{
		this.id = id;
	}

	/// <summary>
	/// Leaves the id, state and attributes untouched.
	/// </summary>
	public void clearEventData()
	{
		objectiveDict.Clear();
		eventDict.Clear();
	}

	/// <summary>
	/// Creates the age's group on first use; a repeated name overwrites its value.
	/// </summary>
	public void setAttributeData(int age, string name, string value)
	{
		Dictionary<string, string> bucket;
		if (!attributeDict.TryGetValue(age, out bucket))
		{
			bucket = new Dictionary<string, string>();
			attributeDict[age] = bucket;
		}
		bucket[name] = value;
	}

	public void Write(BinaryWriter bw)
	{
		bw.Write(id);
		// The state is stored by name, so renumbering the enum keeps saved data readable but
		// renaming a member does not.
		bw.Write(gameDataState.ToString());
		bw.Write(attributeDict.Count);
		foreach (KeyValuePair<int, Dictionary<string, string>> item in attributeDict)
		{
			bw.Write(item.Key);
			bw.Write(item.Value.Count);
			foreach (KeyValuePair<string, string> entry in item.Value)
			{
				bw.Write(entry.Key);
				bw.Write(entry.Value);
			}
		}
		bw.Write(objectiveDict.Count);
		foreach (KeyValuePair<string, int> objective in objectiveDict)
		{
			bw.Write(objective.Key);
			bw.Write(objective.Value);
		}
		bw.Write(eventDict.Count);
		foreach (KeyValuePair<string, string> evt in eventDict)
		{
			bw.Write(evt.Key);
			bw.Write(evt.Value);
		}
	}

	/// <summary>
	/// Fills the existing dictionaries without clearing them: a repeated age replaces its group,
	/// while an objective or event key already present makes Add throw.
	/// </summary>
	public GameLogData Read(BinaryReader br)
	{
		id = br.ReadString();
		gameDataState = (GameDataState)(int)System.Enum.Parse(typeof(GameDataState), br.ReadString());
		int num = br.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			Dictionary<string, string> bucket = new Dictionary<string, string>();
			attributeDict[br.ReadInt32()] = bucket;
			int entryCount = br.ReadInt32();
			for (int j = 0; j < entryCount; j++)
			{
				bucket.Add(br.ReadString(), br.ReadString());
			}
		}
		num = br.ReadInt32();
		for (int k = 0; k < num; k++)
		{
			objectiveDict.Add(br.ReadString(), br.ReadInt32());
		}
		num = br.ReadInt32();
		for (int l = 0; l < num; l++)
		{
			eventDict.Add(br.ReadString(), br.ReadString());
		}
		return this;
	}

	public byte[] buildBinaryData()
	{
		byte[] array = null;
		try
		{
			MemoryStream memoryStream = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(memoryStream);
			Write(bw);
			// ToArray copies only the written data, without the buffer's unused capacity.
			array = memoryStream.ToArray();
			bw.Close();
			memoryStream.Dispose();
		}
		catch
		{
			// Any failure while writing returns null instead of throwing.
			return null;
		}
		return array;
	}
}
