using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads the level and item-level tables from Resources/Data and keeps the enemy prefabs that
/// LevelControl loads, so each is loaded once.
/// </summary>
public class DeserializedLevelsLoader
{
	public DeserializedLevels deserializedLevels;
	public DeserializedItemLevels deserializedItemLevels;
	public Dictionary<string, GameObject> prefabPool = new Dictionary<string, GameObject>();

	public void generateItems()
	{
		deserializedLevels = Deserialize<DeserializedLevels>("Levels");
		deserializedItemLevels = Deserialize<DeserializedItemLevels>("ItemLevels");
	}

	private T Deserialize<T>(string fileName)
	{
		TextAsset xml = Resources.Load<TextAsset>(Constants.DATA_FOLDER + fileName);
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using (StringReader reader = new StringReader(xml.text))
		{
			return (T)serializer.Deserialize(reader);
		}
	}
}
