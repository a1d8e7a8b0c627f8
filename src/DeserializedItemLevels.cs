using System.Xml;
using System.Xml.Serialization;

[XmlRoot("ItemLevels")]
	
public class DeserializedItemLevels
	
{	
	
	[XmlElement("Level")]
	public Level[] levels;
		
	/// <summary>
	/// Every value is read as text; callers parse it, and a missing one falls back to their
	/// default.
	/// </summary>
	public class Level
	{	
		[XmlAttribute("touchPower")]
		public string touchPower;
		[XmlAttribute("touchPrice")]
		public string touchPrice;
		[XmlAttribute("bombPower")]
		public string bombPower;
		[XmlAttribute("bombPrice")]
		public string bombPrice;
		[XmlAttribute("heartPower")]
		public string heartPower;
		[XmlAttribute("heartPrice")]
		public string heartPrice;
		[XmlAttribute("meatPower")]
		public string meatPower;
		[XmlAttribute("meatPrice")]
		public string meatPrice;
		[XmlAttribute("levelBoost")]
		public string levelBoost;
		[XmlAttribute("speedBoost")]
		public string speedBoost;
		[XmlAttribute("spawnRate")]
		public string spawnRate;
		[XmlAttribute("playTime")]
		public string playTime;
		[XmlAttribute("bossHealth")]
		public string bossHealth;
	}	
}
