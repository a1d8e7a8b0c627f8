/*
 * Maps XML with a PrefabLevels root into levels, each holding prefab items with their weights.
 */
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("PrefabLevels")]
	
public class DeserializedLevels
	
{	
	
	[XmlElement("Level")]
	public Level[] levels;
		
	public class Level
	{	
		[XmlElement("Item")]
		public Item[] items;
	}	
	public class Item
	{
		[XmlAttribute("prefab")]
		public string prefab;
		/// <summary>
		/// The weight is kept as a string, so callers must parse it themselves.
		/// </summary>
		[XmlAttribute("weight")]
		public string weight;
	}	
}
