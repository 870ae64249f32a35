/*
 * Static helpers for raw file access and for BinaryFormatter serialization to and from a file or a
 * byte array. Paths are passed through unchanged to System.IO, so missing files and I/O errors
 * come out as the usual exceptions.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public class FileManager
{
	public static bool Exists(string filePath)
	{
		return File.Exists(filePath);
	}

	public static void Delete(string filePath)
	{
		File.Delete(filePath);
	}

	public static void Save(string filePath, byte[] bytes)
	{
		File.WriteAllBytes(filePath, bytes);
	}

	public static byte[] Load(string filePath)
	{
		return File.ReadAllBytes(filePath);
	}

	public static void Serialize<T>(T obj, string filePath)
	{
		// FileMode.Create truncates any existing file, so a failed serialization can leave a
		// partial file behind.
		FileStream fileStream = new FileStream(filePath, FileMode.Create);
		BinaryFormatter serializer = new BinaryFormatter();

		try
		{
			serializer.Serialize(fileStream, obj);
		}
		catch (SerializationException serE)
		{
			// Only serialization errors are logged. They are rethrown afterwards, so callers still
			// see every failure.
			Debug.LogError("Failed to serialize. Reason: " + serE.Message);
			throw;
		}
		finally
		{
			fileStream.Close();
		}
	}

	public static T Deserialize<T>(string filePath)
	{
		T res;

		FileStream fileStream = new FileStream(filePath, FileMode.Open);
		try
		{
			BinaryFormatter deSerializer = new BinaryFormatter();

			res = (T)deSerializer.Deserialize(fileStream);
		}
		catch (SerializationException serE)
		{
			Debug.LogError("Failed to deserialize. Reason: " + serE.Message);
			throw;
		}
		finally
		{
			// The stream is closed in finally, so the file handle is released even when
			// deserialization throws.
			fileStream.Close();
		}

		return res;
	}

	public static T Deserialize<T>(byte[] bites)
	{
		T res;

		Stream stream = new MemoryStream(bites);
		try
		{
			BinaryFormatter deSerializer = new BinaryFormatter();

			res = (T)deSerializer.Deserialize(stream);
		}
		catch (SerializationException serE)
		{
			Debug.LogError("Failed to deserialize. Reason: " + serE.Message);
			throw;
		}
		finally
		{
			stream.Close();
		}

		return res;
	}

	public static string GetStreamingAssetsPath()
	{
		// This builds the jar URL for the assets folder inside the APK. It is meaningful only
		// where dataPath is the package path, as on Android.
		return "jar:file://" + Application.dataPath + "!/assets";
	}

	public static string GetPersistentDataPathPath()
	{
		return "file:///" + Application.persistentDataPath;
	}
}
