using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class CacheManager: MonoBehaviour
{
	private static CacheManager instance;
	public static CacheManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject root = new GameObject("CacheManager");
				DontDestroyOnLoad(root);
				instance = root.AddComponent<CacheManager>();
			}
			return instance;
		}
	}

	// получить текстуру, проверим есть ли в кэше, если нет, то скачаем
	public IEnumerator LoadTexture2D(string url, Action<Texture2D> callback)
	{
		// A URL always maps to the same 32-character file name, so a second request for it finds
		// the cached copy.
		string path = Path.Combine(GetFolderPath(), Hash(url));
		if (File.Exists(path))
		{
			yield return Download("file://" + path, callback);
		}
		else
		{
			yield return DownloadAndSave(url, path, callback);
		}
	}

	// скачает файл
	IEnumerator Download(string url, Action<Texture2D> callback)
	{
		WWW www = new WWW(url);
		yield return www;

		// If an error occurs, the callback is never called, and the caller gets only a log entry.
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			yield break;
		}

		if (callback != null)
		{
			callback(www.texture);
		}
	}

	//скачает и сохранит в файл
	IEnumerator DownloadAndSave(string url, string path, Action<Texture2D> callback)
	{
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			yield break;
		}

		// The bytes are saved only after a successful download, so failed requests leave no file
		// to be reused.
		File.WriteAllBytes(path, www.bytes);
		if (callback != null)
		{
			callback(www.texture);
		}
	}

	// получить путь до папки в котором храним кэш
	string GetFolderPath()
	{
		string path = Path.Combine(Application.persistentDataPath, "cache");
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		return path;
	}

	//получить хэш от ссылки на файл
	string Hash(string s)
	{
		MD5 hash = MD5.Create();
		byte[] hashBytes = hash.ComputeHash(Encoding.Default.GetBytes(s));
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits; for example, 10 gives "0a".
			sb.Append(hashBytes[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
