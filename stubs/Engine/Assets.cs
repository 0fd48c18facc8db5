// Stand-in for Unity's engine services (UnityEngine.Debug, SerializeField, PlayerPrefs, Application, WWW, Resources, TextAsset, AudioClip, AudioSource): console output, a prefs file, real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	// Kept in memory and written by Save to one file: UNITY_PREFS_FILE, else playerprefs.txt in the working folder.
	// One line per key: type letter (i, f, s), tab, key, tab, value; backslash, tab and line breaks escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> mValues;

		static string path
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("UNITY_PREFS_FILE");
				return string.IsNullOrEmpty(file) ? "playerprefs.txt" : file;
			}
		}

		static Dictionary<string, object> values
		{
			get
			{
				if (mValues == null)
				{
					mValues = new Dictionary<string, object>();
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
							{
								continue;
							}
							string key = Unescape(parts[1]), value = Unescape(parts[2]);
							if (parts[0] == "i" && int.TryParse(value, out int i)) mValues[key] = i;
							else if (parts[0] == "f" && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f)) mValues[key] = f;
							else if (parts[0] == "s") mValues[key] = value;
						}
					}
				}
				return mValues;
			}
		}

		internal static void Reload() => mValues = null;

		static T Get<T>(string key, T defaultValue) => values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value ?? "";
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();

		/// <summary>
		/// Unlike Unity, which also writes the prefs on quit, changes reach the file only when Save
		/// is called.
		/// </summary>
		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(path, text.ToString());
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		LinuxPlayer = 13
	}

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer here, whatever the host; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// Prints the URL instead of opening it in a browser as Unity does.
		/// </summary>
		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
		public static void CaptureScreenshot(string filename) => Console.Out.WriteLine("CaptureScreenshot: " + filename + " (nothing is drawn, nothing captured)");
	}

	// A real HTTP GET, started at once. WWW_REDIRECT (e.g. http://127.0.0.1:8000) replaces scheme, host and port.
	public class WWW
	{
		static readonly HttpClient mClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		readonly Task mRequest;

		public string url { get; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public bool isDone => mRequest.IsCompleted;

		// The player loop blocks on the request (at most the 5 s timeout) so the result lands on a fixed frame.
		internal void Wait() { mRequest.Wait(); }

		public WWW(string url)
		{
			this.url = url;
			mRequest = Fetch();
		}

		async Task Fetch()
		{
			try
			{
				Uri uri = new Uri(url);
				string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
				if (!string.IsNullOrEmpty(redirect))
				{
					uri = new Uri(redirect.TrimEnd('/') + uri.PathAndQuery);
				}
				using (HttpResponseMessage response = await mClient.GetAsync(uri).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					bytes = body;
				}
			}
			catch (Exception e)
			{
				error = e is TaskCanceledException ? "Request timed out" : e.Message;
			}
		}
	}

	// Text assets from Resources/ beside the program; a blank placeholder, one per name, for art and sound.
	public static class Resources
	{
		static Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (mLoaded.TryGetValue(key, out Object asset) && asset != null)
			{
				return asset;
			}
			if (type == typeof(TextAsset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
				asset = File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
			}
			else if (type == typeof(Sprite))
			{
				// Any path gives a blank placeholder, never null, unlike Unity, which gives null
				// for a missing asset.
				asset = new Sprite();
			}
			else if (type == typeof(AudioClip))
			{
				asset = new AudioClip();
			}
			// Any other type, such as a prefab, gives null here, unlike Unity, which loads it.
			if (asset == null)
			{
				return null;
			}
			asset.name = path;
			mLoaded[key] = asset;
			return asset;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (clip != null)
			{
				// Nothing is heard, and isPlaying stays true until Stop even for a clip that does
				// not loop; Unity clears it when the clip ends.
				isPlaying = true;
				Console.Out.WriteLine("Audio: play " + clip.name + (loop ? " (loop)" : ""));
			}
		}

		public void Stop()
		{
			if (isPlaying)
			{
				Console.Out.WriteLine("Audio: stop " + clip.name);
			}
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip effect)
		{
			if (effect != null)
			{
				Console.Out.WriteLine("Audio: effect " + effect.name);
			}
		}
	}
}
