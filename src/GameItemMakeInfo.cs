/*
 * Holds the progress of an item that is still being made: its starting usage rate, quality ratio,
 * completion, speed, formula and the material features copied into it. It can be saved and loaded
 * as binary or XML; each load looks the formula up by id and rebuilds the feature list. complete
 * marks the owner item finished, so setOwner must run first.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;


public class GameItemMakeInfo
{
	public double initUsageRate;

	public double qualityRatio;

	public double completionRate;

	public double makeSpeed;

	public ItemFormulaData formula;

	public List<Feature> features = new List<Feature>();

	private ItemGoods m_owner;

	public void setOwner(ItemGoods owner)
	{
		m_owner = owner;
	}

	public void complete()
	{
		m_owner.complete = true;
	}

	/// <summary>
	/// binary_load reads in exactly this order: four doubles, the formula id, the feature count,
	/// then id, level and innate for each feature.
	/// </summary>
	public void binary_save(BinaryWriter bw)
	{
		bw.Write(initUsageRate);
		bw.Write(qualityRatio);
		bw.Write(completionRate);
		bw.Write(makeSpeed);
		bw.Write(formula.id);
		bw.Write(features.Count);
		foreach (Feature feature in features)
		{
			bw.Write(feature.id);
			bw.Write(feature.level);
			bw.Write(feature.innate);
		}
	}

	/// <summary>
	/// Clears features first so a reused instance keeps none of its old ones; the owner isn't saved
	/// and has to be set again.
	/// </summary>
	public GameItemMakeInfo binary_load(BinaryReader br)
	{
		features.Clear();
		initUsageRate = br.ReadDouble();
		qualityRatio = br.ReadDouble();
		completionRate = br.ReadDouble();
		makeSpeed = br.ReadDouble();
		formula = GameItemFormulaManager.instance.getItemFormulaData(br.ReadString());
		int num = br.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			features.Add(new Feature(br.ReadString(), br.ReadInt32(), br.ReadBoolean()));
		}
		return this;
	}

	/// <summary>
	/// Writes a makeInfo element with a nested features element whose num attribute tells xml_load
	/// how many feature elements to read.
	/// </summary>
	public void xml_save(XmlTextWriter xWriter)
	{
		xWriter.WriteStartElement("makeInfo");
		xWriter.WriteAttributeString("usageRate", initUsageRate.ToString());
		xWriter.WriteAttributeString("quality", qualityRatio.ToString());
		xWriter.WriteAttributeString("completion", completionRate.ToString());
		xWriter.WriteAttributeString("makeSpeed", makeSpeed.ToString());
		xWriter.WriteAttributeString("formula", formula.id);
		xWriter.WriteStartElement("features");
		xWriter.WriteAttributeString("num", features.Count.ToString());
		for (int i = 0; i < features.Count; i++)
		{
			Feature feature = features[i];
			xWriter.WriteStartElement("feature");
			xWriter.WriteAttributeString("id", feature.id);
			xWriter.WriteAttributeString("lv", feature.level.ToString());
			xWriter.WriteAttributeString("innate", feature.innate.ToString());
			xWriter.WriteEndElement();
		}
		xWriter.WriteEndElement();
		xWriter.WriteEndElement();
	}

	/// <summary>
	/// Func.xmlReadToNextElement is called before reading makeInfo, then features, then each
	/// feature, following the nesting that xml_save writes.
	/// </summary>
	public void xml_load(XmlReader xReader)
	{
		features.Clear();
		Func.xmlReadToNextElement(xReader);
		initUsageRate = double.Parse(xReader.GetAttribute("usageRate"));
		qualityRatio = double.Parse(xReader.GetAttribute("quality"));
		completionRate = double.Parse(xReader.GetAttribute("completion"));
		makeSpeed = double.Parse(xReader.GetAttribute("makeSpeed"));
		string attribute = xReader.GetAttribute("formula");
		formula = GameItemFormulaManager.instance.getItemFormulaData(attribute);
		Func.xmlReadToNextElement(xReader);
		int num = int.Parse(xReader.GetAttribute("num"));
		for (int i = 0; i < num; i++)
		{
			Func.xmlReadToNextElement(xReader);
			features.Add(new Feature(xReader.GetAttribute("id"), int.Parse(xReader.GetAttribute("lv")), bool.Parse(xReader.GetAttribute("innate"))));
		}
	}
}
