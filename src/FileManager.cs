/*
 * Stores objects as JSON files under Application.persistentDataPath using Unity's JsonUtility.
 * Load deserializes an existing file, or builds a default instance and writes it through Save so
 * the file exists next time. Save logs write exceptions instead of throwing them.
 */
using UnityEngine;
using System.IO;

public class FileManager
{
	public static T Load<T>(string filename) where T : new()
	{
		string filePath = Path.Combine(Application.persistentDataPath, filename);

		T t;

		if (File.Exists(filePath))
		{
			string jsonContent = File.ReadAllText(filePath);
			t = JsonUtility.FromJson<T>(jsonContent);
		}
		else
		{
			t = new T();
			Save<T>(filename, t);
		}

		return t;
	}

	public static void Save<T>(string filename, T content)
	{
		string filePath = Path.Combine(Application.persistentDataPath, filename);

		Debug.Log("Save: " + filePath); 

		string jsonContent = JsonUtility.ToJson(content);

		try
		{
			File.WriteAllText(filePath, jsonContent);
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception: " + e);
		}
	}
}
