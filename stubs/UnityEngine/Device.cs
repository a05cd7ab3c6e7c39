// Stand-in for UnityEngine's WWW and WWWForm (a real form POST), AndroidJavaObject/AndroidJavaClass
// (answering the device calls the code makes), SystemInfo, QualitySettings and Handheld.
// Own code, no Unity source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public WWWForm()
        {
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }
    }

    /// <summary>Posts the form (url-encoded, fields in order) in the background; never blocks the caller.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        string body;
        string failure;

        public WWW(string url, WWWForm form)
        {
            _ = Send(url, new FormUrlEncodedContent(form.fields));
        }

        async Task Send(string url, HttpContent content)
        {
            try
            {
                using (HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
            done = true;
        }

        /// <summary>True once the response or the error has arrived. // host hook</summary>
        public bool isDone // host hook
        {
            get { return done; }
        }

        /// <summary>The response body. // host hook</summary>
        public string text // host hook
        {
            get { return done ? body ?? "" : ""; }
        }

        /// <summary>Null on success. // host hook</summary>
        public string error // host hook
        {
            get { return done ? failure : null; }
        }

        /// <summary>The request runs on; nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Stands in for the Java side: answers the calls the code makes (the activity's files folder,
    /// a folder "files" under Application.persistentDataPath, and the default locale, from LANG).
    /// Any other call logs an error and returns the default.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string javaClass;
        readonly string value;

        internal AndroidJavaObject(string javaClass, string value)
        {
            this.javaClass = javaClass;
            this.value = value;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, Invoke(methodName, args));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, InvokeStatic(methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            object result = null;
            if (javaClass == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                result = new AndroidJavaObject("android.app.Activity", null);
            }
            return Answer<T>(fieldName, result);
        }

        public void Call(string methodName, params object[] args)
        {
            if (Invoke(methodName, args) == null)
            {
                Unknown(methodName);
            }
        }

        public void Dispose()
        {
        }

        object Invoke(string method, object[] args)
        {
            switch (javaClass + "." + method)
            {
                case "android.app.Activity.getFilesDir":
                    string files = Path.Combine(Application.persistentDataPath, "files");
                    Directory.CreateDirectory(files);
                    return new AndroidJavaObject("java.io.File", Path.GetFullPath(files));
                case "java.io.File.getAbsolutePath":
                case "java.io.File.getCanonicalPath":
                case "java.io.File.getPath":
                case "java.io.File.toString":
                case "java.util.Locale.toString":
                    return value;
                case "java.util.Locale.getLanguage":
                    return value.Split('_')[0];
                case "java.util.Locale.getCountry":
                    return value.Contains('_') ? value.Split('_')[1] : "";
            }
            return null;
        }

        object InvokeStatic(string method, object[] args)
        {
            if (javaClass == "java.util.Locale" && method == "getDefault")
            {
                return new AndroidJavaObject("java.util.Locale", SystemLocale());
            }
            return null;
        }

        /// <summary>LANG as Java writes it ("de_AT.UTF-8" gives "de_AT"); unset, C or POSIX gives "en_US".</summary>
        static string SystemLocale()
        {
            string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
            lang = lang.Split('.', '@')[0];
            return lang == "" || lang == "C" || lang == "POSIX" ? "en_US" : lang;
        }

        T Answer<T>(string member, object result)
        {
            if (result is T answer)
            {
                return answer;
            }
            Unknown(member);
            return default(T);
        }

        void Unknown(string member)
        {
            Debug.LogError("AndroidJavaObject stand-in: " + javaClass + "." + member + " has no answer here");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null)
        {
        }
    }

    public static class SystemInfo
    {
        static SystemInfo()
        {
            EngineLoop.OnReset(() => systemMemorySize = 4096);
        }

        /// <summary>In MB; the host may set it. // host hook (set)</summary>
        public static int systemMemorySize { get; set; } = 4096; // host hook (set)
    }

    public static class QualitySettings
    {
        static string[] levelNames = new string[0];
        static int level;

        static QualitySettings()
        {
            EngineLoop.OnReset(() =>
            {
                levelNames = new string[0];
                level = 0;
            });
        }

        /// <summary>The quality level names are project settings: the host sets them. // host hook</summary>
        public static void SetNames(params string[] names) // host hook
        {
            levelNames = (string[])names.Clone();
        }

        public static string[] names
        {
            get { return (string[])levelNames.Clone(); }
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }

        public static int GetQualityLevel() // host hook
        {
            return level;
        }
    }

    public static class Handheld
    {
        static Handheld()
        {
            EngineLoop.OnReset(() =>
            {
                ActivityIndicatorStyle = AndroidActivityIndicatorStyle.DontShow;
                ActivityIndicatorRunning = false;
            });
        }

        /// <summary>The style last set. // host hook</summary>
        public static AndroidActivityIndicatorStyle ActivityIndicatorStyle { get; private set; } = AndroidActivityIndicatorStyle.DontShow; // host hook

        /// <summary>True once StartActivityIndicator was called. // host hook</summary>
        public static bool ActivityIndicatorRunning { get; private set; } // host hook

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
            ActivityIndicatorStyle = style;
        }

        public static void StartActivityIndicator()
        {
            ActivityIndicatorRunning = true;
        }
    }
}
