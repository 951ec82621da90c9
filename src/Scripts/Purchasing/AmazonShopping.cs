/*
 * Static wrapper around a Java plugin instance, loaded once by the static constructor through the
 * class's getInstance method. The class handle is disposed afterwards. Each method forwards one
 * setting (category, search term, exchange rate or currency) or a popup request to the instance
 * method of the same name via AndroidJavaObject.Call.
 */
using UnityEngine;

public class AmazonShopping
{
	#region StaticVariables
	static private AndroidJavaObject plugin;
	#endregion StaticVariables

	#region DefaultConstructors
	// Constructors
	static AmazonShopping ()
	{
		var unityClass = new AndroidJavaClass ("com.amazon.device.iap.physical.unity.AmazonShoppingPlugin");
		AmazonShopping.plugin = unityClass.CallStatic<AndroidJavaObject> ("getInstance");
		// The instance kept in plugin outlives the disposed class handle.
		unityClass.Dispose ();
	}
	#endregion DefaultConstructors

	#region StaticFunctions
	static public void Initialize ()
	{
		plugin.Call ("initialize");
	}

	static public void SetCategory (string category)
	{
		plugin.Call ("setCategory", new object[]{category});
	}

	static public void SetSearchTerm (string searchTerm)
	{
		plugin.Call ("setSearchTerm", new object[]{searchTerm});
	}

	static public void SetExchangeRate (float exchangeRate)
	{
		// The float is boxed and passed to the Java method as its single argument.
		plugin.Call ("setExchangeRate", new object[]{exchangeRate});
	}

	static public void SetCurrency (string currency)
	{
		plugin.Call ("setCurrency", new object[]{currency});
	}

	static public void ShowPopup ()
	{
		plugin.Call ("showPopup");
	}
	#endregion StaticFunctions
}
