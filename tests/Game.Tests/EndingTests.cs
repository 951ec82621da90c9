/*
 * Builds the Ending scene by hand around a profile flagged as ended, runs one frame so the ending
 * actions take effect, then checks what is shown and where Continue and Escape lead. Scene both
 * builds and asserts that first frame, so every test starts from an ending already shown.
 */
using System.Linq;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static UpgradeTests;

// The Ending scene after the last stage is won: the hero's picture and the message naming the hero, then Continue goes back to the map.
public class EndingTests
{
	class Ending
	{
		public Renderer[] Heroes;
		public UIButtonEventDispatcher Continue;
		public UILabel Message;
		public UILabel Named;
	}

	// What the Ending scene holds: the EndingPanel with a sprite per hero, and its FSM's state running the ending actions.
	static Ending Scene()
	{
		Game.Start();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// The flag is set before the scene runs, and the first frame is expected to clear it.
		profile.IsGameEnded = true;
		UpgradeTests.Scene("Ending");
		Ending ending = new Ending { Continue = new GameObject("Continue", typeof(BoxCollider)).AddComponent<UIButtonEventDispatcher>() };
		ending.Heroes = new[] { "Hero1", "Hero2", "Hero3" }.Select(n => new GameObject(n).AddComponent<Renderer>()).ToArray();
		GameObject panel = new GameObject("EndingPanel");
		// The object stays inactive while the private field is filled, so the component's start-up
		// code finds the heroSprite array already set when the panel is activated.
		panel.SetActive(false);
		Set(panel.AddComponent<EndingPanel>(), "heroSprite", ending.Heroes.Select(r => r.gameObject).ToArray());
		ending.Named = panel.transform.Find("endingMessage").GetComponent<UILabel>();
		panel.SetActive(true);
		HutongGames.PlayMaker.FsmState state = new GameObject("FSM").AddComponent<PlayMakerFSM>().Fsm.AddState("Ending");
		UpdateEndingScene update = state.AddAction<UpdateEndingScene>();
		update.heroRenderers = new[] { "Hero1", "Hero2", "Hero3" }.Select(n => new GameObject(n + "Model").AddComponent<Renderer>()).ToArray();
		// All models start hidden, so the later check proves the action enabled only Hero1's
		// model.
		foreach (Renderer r in update.heroRenderers) r.enabled = false;
		update.messageLabel = ending.Message = new GameObject("Message").AddComponent<UILabel>();
		state.AddAction<HandleEndingButtons>().buttonEventDispatchers = new[] { ending.Continue };
		// One frame lets the FSM run UpdateEndingScene and HandleEndingButtons in the Ending
		// state.
		Engine.Frame();
		Assert.False(profile.IsGameEnded);
		Assert.Equal(new[] { true, false, false }, update.heroRenderers.Select(r => r.enabled));
		return ending;
	}

	[Fact]
	public void TheEndingShowsTheHeroThenContinueGoesToTheMap()
	{
		Ending ending = Scene();
		Assert.Equal(new[] { true, false, false }, ending.Heroes.Select(r => r.enabled));
		Assert.Contains("索尔", ending.Named.text);
		Assert.DoesNotContain("txt_", ending.Message.text);
		Engine.Tap(ending.Continue.gameObject);
		// Travel, from UpgradeTests, completes the scene change that the tap started.
		Travel();
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeFirstClosesAPopupThenContinues()
	{
		Scene();
		Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null);
		// Half a second lets the popup open before Escape is pressed.
		Engine.RunFor(0.5f);
		Engine.PressKey(KeyCode.Escape);
		Engine.RunFor(1f);
		Assert.False(Manager.PopupManager.IsShowing);
		// The first Escape only closed the popup, so the scene is still Ending.
		Assert.Equal("Ending", Application.loadedLevelName);
		Engine.PressKey(KeyCode.Escape);
		Travel();
		Assert.Equal("Map", Application.loadedLevelName);
	}
}
