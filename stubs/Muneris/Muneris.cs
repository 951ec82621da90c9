// Stand-in for the Muneris plug-in (ads, takeovers, offers, messages, cloud cargo, billing, analytics).
// No such service here: ads and takeovers show nothing, and there are no offers, messages or cargo and a
// purchase answers unpaid unless a test's own call supplies them through the static test hooks below.
// What it is asked to show or record (closed ads, more apps, support, completed actions) it logs.
using System.Collections.Generic;
using UnityEngine;

public interface AlertListener { } // TitleEventListener implements it; nothing here raises an alert

[StandIn]
public class Muneris : MonoBehaviour {
	public enum MessageType { Credit, Text }
	public enum AdAlignment { }

	public interface MessageListener { void OnMessagesReceived(Message[] messages); }
	public interface TakeoverListener { void DidFailedToLoadTakeover(); bool ShouldShowTakeover(); }
	public interface OfferListener : MessageListener, TakeoverListener { }
	public interface AdListener { void OnBannerFailed(string error); }

	public class Message {
		internal readonly MessageType type;
		readonly string text;
		readonly long credits;
		public Message(MessageType type, string text, long credits) { this.type = type; this.text = text; this.credits = credits; }
		public string GetText() { return text; }
		public long GetCredits() { return credits; }
	}

	// Test hooks: only a test sets these. An offer is the reward message the player gets for taking it.
	public static bool PurchasePaid;
	public static string Cargo;
	public static readonly List<Message> Messages = new List<Message>(), Offers = new List<Message>();

	static Muneris instance;
	public GameObject eventMessageTarget;

	void Awake() { instance = this; }

	public static void LogEvent(string name) { }
	public static void LogEventParams(string name, params object[] parameters) { }
	public static void CompleteAction(string action) { Debug.Log("Muneris.CompleteAction " + action); }
	public static string GetCargo() { return Cargo; }
	public static bool HasOffers() { return Offers.Count > 0; }
	public static void LoadAds(string zone, AdListener listener, AdAlignment alignment) { listener.OnBannerFailed("no ads"); }
	public static void CloseAds() { Debug.Log("Muneris.CloseAds"); }
	public static void LoadTakeover(string zone, TakeoverListener listener) { listener.DidFailedToLoadTakeover(); }
	public static void ShowMoreApps() { Debug.Log("Muneris.ShowMoreApps"); }
	public static void ShowCustomerSupport() { Debug.Log("Muneris.ShowCustomerSupport"); }

	public static void CheckMessages(MessageType[] types, MessageListener listener) {
		Message[] found = Messages.FindAll(m => System.Array.IndexOf(types, m.type) >= 0).ToArray();
		Messages.RemoveAll(m => System.Array.IndexOf(found, m) >= 0);
		listener.OnMessagesReceived(found);
	}

	public static void ShowOffers(OfferListener listener) {
		if (Offers.Count == 0) { listener.DidFailedToLoadTakeover(); return; }
		if (!listener.ShouldShowTakeover()) return;
		Message[] rewards = Offers.ToArray();
		Offers.Clear();
		listener.OnMessagesReceived(rewards);
	}

	public static void RequestPurchase(string item) {
		if (instance != null && instance.eventMessageTarget != null)
			instance.eventMessageTarget.SendMessage(PurchasePaid ? "onPurchaseSucceeded" : "onPurchaseFailed", item);
	}
}
