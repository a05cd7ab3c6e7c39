using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh save folder, a reset stand-in and the game's static fields back at
/// their start values, as if the app had just been launched.
/// </summary>
public abstract class EngineTest : IDisposable
{
	static List<KeyValuePair<FieldInfo, object>> startValues;
	protected readonly string dataPath;

	protected EngineTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "horsegame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		EngineLoop.Reset();
		RestoreGameStatics();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Directory.Delete(dataPath, true);
	}

	/// <summary>Ends the app and starts it again on the same saved data.</summary>
	protected static void Restart()
	{
		EngineLoop.Reset();
		RestoreGameStatics();
	}

	static void RestoreGameStatics()
	{
		if (startValues == null)
		{
			startValues = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(QualitySetter).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsLiteral)
					{
						startValues.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
					}
				}
			}
		}
		foreach (var start in startValues)
		{
			if (!start.Key.IsInitOnly)
			{
				start.Key.SetValue(null, Copy(start.Value));
			}
			else if (start.Value is Array savedArray && start.Key.GetValue(null) is Array currentArray)
			{
				Array.Copy(savedArray, currentArray, savedArray.Length);
			}
			else if (start.Value is IList saved && start.Key.GetValue(null) is IList current)
			{
				current.Clear();
				foreach (object item in saved)
				{
					current.Add(item);
				}
			}
		}
	}

	static object Copy(object value)
	{
		if (value is IList list && !(value is Array))
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list)
			{
				copy.Add(item);
			}
			return copy;
		}
		if (value is IDictionary dictionary)
		{
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry entry in dictionary)
			{
				copy.Add(entry.Key, entry.Value);
			}
			return copy;
		}
		return value is Array array ? array.Clone() : value;
	}

	/// <summary>An inactive object, so fields can be set before Awake, as a scene holds them.</summary>
	protected static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	/// <summary>Runs frames of 1/60 s for the given time.</summary>
	protected static void Run(float seconds)
	{
		EngineLoop.Run(seconds);
	}
}
