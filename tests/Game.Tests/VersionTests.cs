using UnityEngine;
using Xunit;

// Version bookkeeping: VersionControl (Manager view) compares the saved appVersion with this build's on start.
public class VersionTests
{
	[Theory]
	[InlineData(null, "IsVersionUpdate False")]
	[InlineData("v0.9.5 (A)", "IsVersionUpdate True")]
	[InlineData("v1.1.0 (A)", "IsVersionUpdate False")]
	[InlineData("1.0", "format is incorrect in one of the version 1.0, v1.0.0 (A)")]
	public void StartComparesTheSavedVersionWithThisBuilds(string saved, string logged)
	{
		Game.Start();
		if (saved != null) PlayerPrefs.SetString("appVersion", saved);
		Game.Start(restart: true);
		Assert.Contains(logged, Engine.Log);
		Assert.Equal(saved ?? Manager.Version, PlayerPrefs.GetString("appVersion"));
	}
}
