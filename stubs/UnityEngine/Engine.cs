// Stand-in for the Unity engine (UnityEngine.dll) and the part the Unity player plays for scripts:
// only the members the scripts call, plus creating GameObjects, running Start and coroutines, and delivering messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Object {
		public static void DontDestroyOnLoad(Object target)
		{
			//此處不換場景,物件本來就一直存在
		}
	}

	public class GameObject : Object {
		delegate void SendMessageCallback(string gameObject, string methodName, string message);
		static readonly SendMessageCallback NativeSendMessage = com.unity3d.player.UnityPlayer.UnitySendMessage;
		[DllImport("__Internal")] static extern void UnityRegisterSendMessage(SendMessageCallback callback);

		static readonly List<GameObject> All = new List<GameObject>();
		readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
		public string name;

		//原生外掛的UnitySendMessage交給GameObject.Find(...).SendMessage
		static GameObject()
		{
			UnityRegisterSendMessage(NativeSendMessage);
		}

		public GameObject(string name)
		{
			this.name = name;
			All.Add(this);
		}

		public static GameObject Find(string name)
		{
			return All.Find(g => g.name == name);
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			// Start runs here, at once; Unity calls only Awake and OnEnable inside AddComponent
			// and holds Start back until just before the component's first frame update, so code
			// right after AddComponent in this stub already sees Start's work.
			Invoke(component, "Start");
			return component;
		}

		public void SendMessage(string methodName, object value)
		{
			// A component with no matching method is passed over in silence; Unity's SendMessage
			// by default logs an error when no component takes the message.
			foreach (MonoBehaviour component in components.ToArray())
				Invoke(component, methodName, value);
		}

		static void Invoke(MonoBehaviour component, string methodName, params object[] args)
		{
			FindMethod(component.GetType(), methodName, args.Length)?.Invoke(component, args);
		}

		//依名稱與參數數量找方法(含非公開的),如同Unity的訊息與JNI呼叫
		internal static MethodInfo FindMethod(Type type, string methodName, int arity)
		{
			return Array.Find(type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
				method => method.Name == methodName && method.GetParameters().Length == arity);
		}
	}

	public class MonoBehaviour : Object {
		public GameObject gameObject { get; internal set; }

		public static void print(object message)
		{
			Debug.Log(message);
		}

		//執行協程到結束:WaitForSeconds等候該秒數,其他yield為一個影格
		public void StartCoroutine(IEnumerator routine)
		{
			// Unity hands back a Coroutine and resumes the routine over later frames while the
			// caller goes on; here the call blocks until the routine ends.
			while (routine.MoveNext())
			{
				if (routine.Current is WaitForSeconds wait)
					Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
			}
		}
	}

	public class WaitForEndOfFrame {
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class UnityException : Exception {
	}

	public static class Debug {
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}
	}

	public static class Application {
		//資料夾由環境變數UNITY_PERSISTENT_DATA_PATH指定,不存在時建立
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d");
				return Directory.CreateDirectory(path).FullName;
			}
		}
	}

	//屬於persistentDataPath的設定,Save寫入該資料夾的PlayerPrefs.json
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
		}
		static string file;
		static Store store;

		static Store Current
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (path != file)
				{
					file = path;
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				}
				return store;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			return Current.Strings.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Current.Ints.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Current.Strings[key] = value;
		}

		public static void SetInt(string key, int value)
		{
			Current.Ints[key] = value;
		}

		public static void DeleteKey(string key)
		{
			Current.Strings.Remove(key);
			Current.Ints.Remove(key);
		}

		public static void Save()
		{
			Store current = Current;
			File.WriteAllText(file, JsonSerializer.Serialize(current));
		}
	}

	public class Texture2D : Object {
		int width, height;
		byte[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		//解碼PNG/JPG,不是圖片時回傳false
		public bool LoadImage(byte[] data)
		{
			try
			{
				ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				width = image.Width;
				height = image.Height;
				pixels = image.Data;
				return true;
			}catch (Exception)
			{
				return false;
			}
		}

		public byte[] EncodeToJPG()
		{
			MemoryStream stream = new MemoryStream();
			new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
			return stream.ToArray();
		}
	}

	//讀取file://網址的檔案
	public class WWW : IDisposable {
		readonly byte[] bytes;
		public string error { get; }

		public WWW(string url)
		{
			try
			{
				bytes = File.ReadAllBytes(new Uri(url).LocalPath);
			}catch (Exception e)
			{
				error = e.Message;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D picture = new Texture2D(2, 2);
				return bytes != null && picture.LoadImage(bytes) ? picture : null;
			}
		}

		public void Dispose()
		{
		}
	}
}
