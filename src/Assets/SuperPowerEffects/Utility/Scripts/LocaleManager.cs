/*
 * Reads the device's default language code through Android's java.util.Locale and disposes both
 * JNI handles before returning.
 */
using UnityEngine;

public class LocaleManager {
	
	
	public LocaleManager()	{}
	
	public static string DeviceLocale()
	{
		AndroidJavaClass jc = new AndroidJavaClass("java.util.Locale");
		AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault");
		string locale = jo.Call<string>("getLanguage");
		jo.Dispose();
		jc.Dispose();
		return locale;
	}
}
