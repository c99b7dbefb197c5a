/*
 * Exercises the core services, each test from a clean start made by Engine.Fresh. The tests cover
 * the event dispatcher when listeners remove or add listeners during a dispatch, settings that
 * persist across a restart, and the eased timing of a point-cache animation. Because Fresh resets
 * all static state, no test depends on the order in which the tests run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreServiceTests
{
	[Fact]
	public void EventBusDispatchesToListenersAndRemovesDuringADispatchAfterIt()
	{
		Engine.Fresh();
		EventDispatcher.ClearListeners();
		EventDispatcher.ClearListeners();
		List<string> calls = new List<string>();
		// once is declared as null first so that the lambda can refer to itself when it removes
		// its own registration.
		System.Action<CoreEvent> once = null;
		once = e => { calls.Add("once " + e.eventType); EventDispatcher.RemoveEventListener("playPause", once); };
		EventDispatcher.AddEventListener("playPause", once);
		EventDispatcher.AddEventListener("playPause", e => calls.Add("always"));
		EventDispatcher.AddEventListener("restartScene", e => calls.Add("restart"));

		EventDispatcher.DispatchEvent("playPause");
		EventDispatcher.DispatchEvent("playPause");

		// The listener removed during the first dispatch fires only once, while the listener after
		// it in the same list still runs in that dispatch. restartScene's listener never fires
		// because that event is never dispatched here.
		Assert.Equal(new[] { "once playPause", "always", "always" }, calls);
	}

	[Fact]
	public void ListenersMayRemoveAndAddListenersInADirectOrANestedDispatch()
	{
		Engine.Fresh();
		List<string> calls = new List<string>();
		System.Action<CoreEvent> first = null, second = null;
		// first removes itself and then dispatches restartScene from inside the playPause
		// dispatch.
		first = e => { calls.Add("first"); EventDispatcher.RemoveEventListener("playPause", first); EventDispatcher.DispatchEvent("restartScene"); };
		second = e => { calls.Add("second"); EventDispatcher.RemoveEventListener("playPause", second); };
		EventDispatcher.AddEventListener("playPause", first);
		EventDispatcher.AddEventListener("playPause", second);
		EventDispatcher.AddEventListener("restartScene", e => calls.Add("restart"));
		EventDispatcher.DispatchEvent("playPause");
		EventDispatcher.DispatchEvent("playPause");
		// The nested restartScene dispatch runs before second does. The second playPause dispatch
		// finds both listeners removed, so nothing more is recorded.
		Assert.Equal(new[] { "first", "restart", "second" }, calls);

		// This listener adds a new listener for the very event being dispatched. The check only
		// needs the last recorded call to come from such an added listener after the second
		// dispatch.
		EventDispatcher.AddEventListener("updateSizes", e => EventDispatcher.AddEventListener("updateSizes", f => calls.Add("added")));
		EventDispatcher.DispatchEvent(new CoreEvent("updateSizes"));
		EventDispatcher.DispatchEvent(new CoreEvent("updateSizes"));
		Assert.Equal("added", calls[^1]);
	}

	[Fact]
	public void SettingsAreSavedWhileRunningAndSurviveARestart()
	{
		Engine.Fresh();
		Engine.Boot();
		Assert.Equal(0.5f, Settings.sound_volume);
		Settings.sound_volume = 0.2f;
		Settings.newsNotification_lastNewsDateSeen = "2015-03-02";
		// Restart keeps only what was persisted, so the changed values must be written during
		// these frames while the program runs, not at quit.
		Host.RunFrames(11 * 60);

		Engine.Restart();
		Engine.Boot();

		Assert.Equal(0.2f, Settings.sound_volume);
		Assert.Equal("2015-03-02", Settings.newsNotification_lastNewsDateSeen);
	}

	[Fact]
	public void SoftenedPointCacheTimeEasesInAndOut()
	{
		Engine.Fresh();
		GlobalControl.isPaused = false;
		PointCacheAnimationTime time = new PointCacheAnimationTime(2f, 3f, true);
		Assert.Equal(2f, time.GetTime());

		// With softening on, one Update of 15 gives a percent of 0.125 to four decimals. Ten more
		// steps bring the time to the end value 3.
		time.Update(15f);
		Assert.Equal(0.125f, time.GetPercent(), 4);

		for (int i = 0; i < 10; i++) time.Update(15f);
		Assert.Equal(3f, time.GetTime());
	}
}
