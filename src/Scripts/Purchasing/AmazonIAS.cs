/*
 * Static wrapper around a Java plugin singleton. The static constructor loads the plugin class
 * through AndroidJavaClass, gets its instance from getInstance and disposes the class handle,
 * logging before and after each step. The first call to any method triggers this load. Each method
 * forwards its argument to the Java method with the matching name.
 */
using UnityEngine;

public class AmazonIAS
{
	#region StaticVariables
	static private AndroidJavaObject iasPlugin;
	#endregion StaticVariables

	#region DefaultConstructors
	// Constructors
	static AmazonIAS ()
	{
		Debug.Log("getInstance 1");
		var unityClass = new AndroidJavaClass ("com.amazon.device.iap.physical.unity.AmazonIASUnity");
		Debug.Log("getInstance 2");
		AmazonIAS.iasPlugin = unityClass.CallStatic<AndroidJavaObject> ("getInstance");
		Debug.Log("getInstance 3");
		// Only the class handle is released. The instance stays in iasPlugin for every later call.
		unityClass.Dispose ();
		Debug.Log("getInstance 4");
	}
	#endregion DefaultConstructors

	#region StaticFunctions
	static public void SetCategory (string category)
	{
		// The arguments go in an object array whose order must match the Java method's parameters.
		iasPlugin.CallStatic ("setCategory", new object[]{category});
	}

	static public void SetSearchTerm (string searchTerm)
	{
		iasPlugin.CallStatic ("setSearchTerm", new object[]{searchTerm});
	}

	static public void ShowPopup ()
	{
		iasPlugin.CallStatic ("showPopup", new object[]{});
	}
	#endregion StaticFunctions
}
