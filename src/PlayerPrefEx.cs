/*
 * Wraps Unity PlayerPrefs with typed getters that fall back to defaults. Lists, dictionaries and
 * other objects are serialized with BinaryFormatter and stored as Base64 strings under the given
 * key. init runs the version check: when the stored marker differs from the current one, it
 * deletes every pref and then writes the marker. Each object method creates a fresh formatter and
 * stream in the shared static fields, so those fields hold only the latest call's state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public class PlayerPrefEx
{
	/// <summary>
	/// This is the marker init compares against; calling setPrefVersion with a new value before
	/// init makes that init clear all saved prefs.
	/// </summary>
	private static string _playerPrefEx = "0.0.10";

	private static BinaryFormatter _binaryFormatter;
	private static MemoryStream _memoryStream;

	public static void init()
	{
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		// getString returns an empty string for a missing key, so a first launch also takes this
		// branch.
		if (getString("_playerPrefEx") != _playerPrefEx)
		{
			PlayerPrefs.DeleteAll();
			setString("_playerPrefEx", _playerPrefEx);
		}

	}

	public static void setPrefVersion(string ver)
	{
		_playerPrefEx = ver;
	}

	public static string getPrefVersion()
	{
		return _playerPrefEx;
	}

	public static void setInt(string key, int inInt)
	{
		PlayerPrefs.SetInt(key, inInt);
	}

	/// <summary>
	/// defaultInt is returned only when the key is absent; a stored 0 comes back as 0.
	/// </summary>
	public static int getInt(string key, int defaultInt = 0)
	{

		int ret = defaultInt;

		if (PlayerPrefs.HasKey(key))
		{
			ret = PlayerPrefs.GetInt(key);
		}

		return ret;
	}

	public static void setString(string key, string inString)
	{

		PlayerPrefs.SetString(key, inString);
	}

	/// <summary>
	/// A missing key and a stored empty string both give string.Empty, so callers can't tell them
	/// apart.
	/// </summary>
	public static string getString(string key)
	{
		string ret = string.Empty;

		if (PlayerPrefs.HasKey(key))
		{
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
			{
				ret = PlayerPrefs.GetString(key);
			}
		}

		return ret;
	}

	/// <summary>
	/// Serializes _saveMe, replaces the key's entry with its Base64 form and returns that same
	/// string.
	/// </summary>
	public static string ObjectToStr<T>(string key, T _saveMe)
	{

		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		_binaryFormatter.Serialize(_memoryStream, _saveMe);
		if (PlayerPrefs.GetString(key) != null)
		{
			PlayerPrefs.DeleteKey(key);
		}

		PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
		return Convert.ToBase64String(_memoryStream.GetBuffer());
	}

	/// <summary>
	/// Gives null for a missing or empty key; otherwise it decodes and deserializes, and "as" also
	/// yields null when the stored object isn't a T.
	/// </summary>
	public static T StrToObject<T>(string key) where T : class
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		T ret = default(T);
		string obj = PlayerPrefs.GetString(key);

		if (!string.IsNullOrEmpty(obj))
		{
			_memoryStream = new MemoryStream(Convert.FromBase64String(obj));
			ret = _binaryFormatter.Deserialize(_memoryStream) as T;
		}


		return ret;
	}

	public static void setList<T>(string key, List<T> inList)
	{

		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		_binaryFormatter.Serialize(_memoryStream, inList);

		if (PlayerPrefs.GetString(key) != null)
		{
			PlayerPrefs.DeleteKey(key);
		}

		PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
	}

	/// <summary>
	/// Unlike getDic, a missing or empty key yields null rather than an empty list, so callers must
	/// check for null.
	/// </summary>
	public static List<T> getList<T>(string key)
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		List<T> retList = null;

		if (PlayerPrefs.HasKey(key))
		{
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
			{
				_memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
				retList = (List<T>)_binaryFormatter.Deserialize(_memoryStream);
			}
			else
			{
				retList = null;
			}

		}


		return retList;
	}

	public static void setDic<Tkey, TValue>(string key, Dictionary<Tkey, TValue> inDic)
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		_binaryFormatter.Serialize(_memoryStream, inDic);
		PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
	}

	/// <summary>
	/// A missing or empty key yields a new empty dictionary instead of null.
	/// </summary>
	public static Dictionary<TKey, TValue> getDic<TKey, TValue>(string key)
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();
		Dictionary<TKey, TValue> retDic = null;

		if (PlayerPrefs.HasKey(key) && !string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
		{
			_memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
			retDic = (Dictionary<TKey, TValue>)_binaryFormatter.Deserialize(_memoryStream);
		}
		else
		{
			retDic = new Dictionary<TKey, TValue>();
		}

		return retDic;
	}

	public static void setClass<T>(string key, T inClass)
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();

		_binaryFormatter.Serialize(_memoryStream, inClass);
		PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));

	}

	/// <summary>
	/// A missing or empty key gives default(T), which is null for reference types and zero-like for
	/// value types; a stored object of another type fails at the cast.
	/// </summary>
	public static T getClass<T>(string key)
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();
		T retClass;

		if (PlayerPrefs.HasKey(key))
		{
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
			{
				_memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
				retClass = (T)_binaryFormatter.Deserialize(_memoryStream);
			}
			else
			{
				retClass = default(T);
			}

		}
		else
		{
			retClass = default(T);
		}

		return retClass;
	}

	/// <summary>
	/// Same lookup as the one-argument overload, but it returns defaultValue for both the missing
	/// and the empty case.
	/// </summary>
	public static T getClass<T>(string key, T defaultValue)
	{
		_binaryFormatter = new BinaryFormatter();
		_memoryStream = new MemoryStream();
		T retClass;
		if (PlayerPrefs.HasKey(key))
		{
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
			{
				_memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
				retClass = (T)_binaryFormatter.Deserialize(_memoryStream);
			}
			else
			{
				retClass = defaultValue;
			}

		}
		else
		{
			retClass = defaultValue;
		}

		return retClass;
	}
}
