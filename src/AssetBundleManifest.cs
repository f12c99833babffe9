/*
 * Holds the file size and hash of each bundle, read from a UTF-8 JSON object whose keys are bundle
 * names and whose values are objects with FileSize and Hash fields. Lookups return 0 or an empty
 * string for unknown names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class AssetBundleManifest
{
	public Dictionary<string, Data> datas { get; private set; }

	public class Data
	{
		public Data(int fileSize, string hash)
		{
			FileSize	= fileSize;
			Hash		= hash;
		}

		/// <summary>
		/// A missing field leaves the property at its default, 0 or null.
		/// </summary>
		public Data(Hashtable jsonObj)
		{
			if (jsonObj.ContainsKey("FileSize"))
			{
				FileSize = int.Parse(jsonObj["FileSize"].ToString());
			}
			if (jsonObj.ContainsKey("Hash"))
			{
				Hash = jsonObj["Hash"].ToString();
			}
		}

		public int FileSize { get; private set; }
		public string Hash { get; private set; }

		public Hashtable ToJsonObj()
		{
			Hashtable jsonObj = new Hashtable();

			jsonObj["FileSize"]	= FileSize;
			jsonObj["Hash"]		= Hash;

			return jsonObj;
		}
	}

	public AssetBundleManifest()
	{
		datas = new Dictionary<string, Data>();
	}

	public AssetBundleManifest(byte[] bytes)
	{
		datas = new Dictionary<string, Data>();
		Load(bytes);
	}

	/// <summary>
	/// Returns false on null bytes or when decoding yields null. Entries are merged into datas, so
	/// a repeated name overwrites the earlier one and older entries stay.
	/// </summary>
	public bool Load(byte[] bytes)
	{
		if (bytes == null)	return false;

		string jsonStr = Encoding.UTF8.GetString(bytes);

		Hashtable jsonObj = (Hashtable)MiniJSON.JsonDecode(jsonStr);
		if (jsonObj == null) return false;

		foreach(DictionaryEntry pair in jsonObj)
		{
			datas[(string)pair.Key] = new Data((Hashtable)pair.Value);
		}
		return true;
	}

	public int GetFileSize(string key)
	{
		if (!datas.ContainsKey(key))	return 0;
		return datas[key].FileSize;
	}

	public int GetAllFileSize()
	{
		int sum = 0;
		foreach(KeyValuePair<string, Data> pair in datas)
		{
			sum += pair.Value.FileSize;
		}
		return sum;
	}

	public string GetHash(string key)
	{
		if (!datas.ContainsKey(key))	return "";
		return datas[key].Hash;
	}
}
