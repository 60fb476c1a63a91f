// Rules of the AL toolkit: hit testing, buttons, sliders, keyboard, alerts, navigation, resource counts.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact calls Engine.Fresh first and builds its views by hand. Host's Mouse runs one Update
/// per mouse state, so each state gets a frame of its own.
/// </summary>
public class ALToolkitRuleTests
{
	// A screen whose root view the test fills; logs every observer call it gets.
	class Host : ALViewController, ALKeyboardViewObserver
	{
		/// <summary>
		/// Observer calls in the order they arrive; each fact compares the whole list against its
		/// expected sequence.
		/// </summary>
		public readonly List<string> log = new List<string>();
		public override void LoadView() { _view = new ALView("Root"); }
		public void Add(ALView v) { _view.AddSubview(v); _view.active = true; }
		/// <summary>
		/// The sender is cast to ALView to read its name, so a report from a sender of any other
		/// type would throw here.
		/// </summary>
		public override void buttonWasPressed(object v) { log.Add("pressed " + ((ALView)v).name); }
		public override void buttonWasReleased(object v) { log.Add("released " + ((ALView)v).name); }
		public override void alertWindowWasConfirmed(ALAlertWindow w) { log.Add("confirmed"); }
		public override void alertWindowWasCanceled(ALAlertWindow w) { log.Add("canceled"); }
		/// <summary>
		/// The letter is appended unchanged, so the space key logs "letter" followed by two spaces.
		/// </summary>
		public void letterWasTouched(object k, string letter) { log.Add("letter " + letter); }
		public void backspaceWasTouched(object k) { log.Add("backspace"); }
		public void Mouse(float x, float y, bool held) { Engine.Mouse(x, y, held); Update(); }
		/// <summary>
		/// A press and a lift at the same point, taking two frames.
		/// </summary>
		public void Click(float x, float y) { Mouse(x, y, true); Mouse(x, y, false); }
	}

	// Exposes the shared resource manager's reference counts.
	class CountingManager : ALResourceManager
	{
		/// <summary>
		/// Must run before any view is created, so that the views' resource loads are counted by
		/// this manager.
		/// </summary>
		public static CountingManager Install() { var m = new CountingManager(); _sharedResourceManager = m; return m; }
		/// <summary>
		/// A null lookup counts as 0, which is what a path reads after its last release.
		/// </summary>
		public int Count(string path) { var info = (ALResourceInfo)_loadedResourcesByPath[path]; return info == null ? 0 : info.retainCount; }
		public bool Tracks(Object o) { return _loadedResourcesByResource.ContainsKey(o); }
	}

	/// <summary>
	/// A spans x 100..180 and B spans 120..200, both y 100..140. At (150,120) both are hit, and B
	/// wins because it was added later and has equal z. Raising A's zIndex to 10 makes A win there.
	/// (300,300) hits nothing and gives null.
	/// </summary>
	[Fact]
	public void HitTest_returns_the_hit_view_with_the_highest_z()
	{
		Engine.Fresh();
		var host = new Host();
		var a = new ALImageButtonView("A", "_GUI/pause64", new Rect(100, 100, 80, 40));
		var b = new ALImageButtonView("B", "_GUI/pause64", new Rect(120, 100, 80, 40));
		host.Add(a);
		host.Add(b);
		Assert.Same(b, host.view.HitTest(new Vector2(150, 120)));
		Assert.Same(a, host.view.HitTest(new Vector2(110, 120)));
		a.zIndex = 10;
		Assert.Same(a, host.view.HitTest(new Vector2(150, 120)));
		Assert.Null(host.view.HitTest(new Vector2(300, 300)));
	}

	/// <summary>
	/// The rect is x 100..180, y 100..140. Lifting outside after a drag reports nothing. A plain
	/// button never reports its press, so a click inside logs only the release.
	/// </summary>
	[Fact]
	public void Button_reports_a_release_only_when_lifted_inside_its_hit_area()
	{
		Engine.Fresh();
		var host = new Host();
		var button = new ALButtonView("Play", "PLAY", new Rect(100, 100, 80, 40));
		button.observer = host;
		host.Add(button);

		host.Mouse(140, 120, true);
		host.Mouse(300, 250, true);
		host.Mouse(300, 250, false);
		Assert.Empty(host.log);

		host.Click(140, 120);
		Assert.Equal(new[] { "released Play" }, host.log);
	}

	/// <summary>
	/// With continuous on, leaving while held reports a release, and coming back inside at
	/// (150,110) reports a new press. With it off, the same moves log only the first press and the
	/// final release.
	/// </summary>
	[Fact]
	public void Continuous_image_button_reports_leaving_and_reentering_while_held()
	{
		Engine.Fresh();
		var host = new Host();
		var steer = new ALImageButtonView("Steer", "_GUI/pause64", new Rect(100, 100, 80, 40));
		steer.observer = host;
		steer.continuous = true;
		host.Add(steer);

		host.Mouse(140, 120, true);
		host.Mouse(300, 250, true);
		host.Mouse(150, 110, true);
		host.Mouse(150, 110, false);
		Assert.Equal(new[] { "pressed Steer", "released Steer", "pressed Steer", "released Steer" }, host.log);

		host.log.Clear();
		steer.continuous = false;
		host.Mouse(140, 120, true);
		host.Mouse(300, 250, true);
		host.Mouse(150, 110, true);
		host.Mouse(150, 110, false);
		Assert.Equal(new[] { "pressed Steer", "released Steer" }, host.log);
	}

	/// <summary>
	/// x 200 is the middle of the rail and reads 0.5. x 1000 and −50 lie off the rail and clamp to
	/// 1 and 0. Nothing reports while the mouse is held; only the lift does.
	/// </summary>
	[Fact]
	public void Slider_maps_knob_position_to_0_1_and_reports_on_release()
	{
		Engine.Fresh();
		var host = new Host();
		// Rail x 100..300, knob 16 wide: the knob's left edge runs 100..284.
		var slider = new ALSliderView("Music", new Rect(100, 100, 200, 10));
		slider.observer = host;
		host.Add(slider);

		slider.sliderValue = 0.25f;
		Assert.Equal(0.25f, slider.sliderValue, 4);

		host.Mouse(154, 100, true);
		host.Mouse(200, 100, true);
		Assert.Equal(0.5f, slider.sliderValue, 4);
		host.Mouse(1000, 100, true);
		Assert.Equal(1f, slider.sliderValue, 4);
		host.Mouse(-50, 100, true);
		Assert.Equal(0f, slider.sliderValue, 4);
		Assert.Empty(host.log);
		host.Mouse(-50, 100, false);
		Assert.Equal(new[] { "released Music" }, host.log);
	}

	/// <summary>
	/// Each click lands on a key centre. H is the eighth key, x 318..362, centre 340, on the row at
	/// y 186..230, centre 208. Backspace fills the ninth slot of the y 98 row and S the first.
	/// </summary>
	[Fact]
	public void Keyboard_sends_letters_space_and_backspace()
	{
		Engine.Fresh();
		var host = new Host();
		// Keys are 44x44 from x 10: A-I on the row at y 186, S-Z + backspace at y 98, space at y 54 from x 98.
		var keyboard = new ALKeyboardView("Keyboard", new Rect(10, 10, 396, 176));
		keyboard.observer = host;
		host.Add(keyboard);

		host.Click(340, 208);   // H
		host.Click(384, 208);   // I
		host.Click(200, 76);    // space
		host.Click(384, 120);   // backspace
		host.Click(32, 120);    // S
		Assert.Equal(new[] { "letter H", "letter I", "letter  ", "backspace", "letter S" }, host.log);
	}

	[Fact]
	public void Alert_YES_confirms_and_NO_cancels()
	{
		Engine.Fresh();
		var host = new Host();
		var alert = new ALAlertWindow("Alert");
		alert.observer = host;
		host.Add(alert);

		host.Click(300, 138);
		host.Click(160, 138);
		Assert.Equal(new[] { "confirmed", "canceled" }, host.log);
	}

	class Page : ALViewController
	{
		/// <summary>
		/// Static and shared by every Page, so a test clears it before reading.
		/// </summary>
		public static readonly List<string> log = new List<string>();
		readonly string id;
		public Page(string id) { this.id = id; }
		public override void LoadView() { _view = new ALView("Page"); }
		public override void viewWillAppear() { log.Add(id + " willAppear"); }
		public override void viewDidAppear() { log.Add(id + " didAppear"); }
		public override void viewWillDisappear() { log.Add(id + " willDisappear"); }
	}

	/// <summary>
	/// A push hides the page below and shows the new one at zIndex 100, with its
	/// navigationController set and one extra retain. A pop undoes each of these. Popping the root
	/// leaves nothing active, and one more pop only logs an error.
	/// </summary>
	[Fact]
	public void Navigation_push_covers_the_top_and_pop_brings_it_back()
	{
		Engine.Fresh();
		var a = new Page("A");
		var b = new Page("B");
		var nav = new ALNavigationController(null, a);
		Page.log.Clear();

		nav.PushViewController(b);
		Assert.Equal(new[] { "A willDisappear", "B willAppear", "B didAppear" }, Page.log);
		Assert.False(a.active);
		Assert.True(b.active);
		Assert.Equal(100f, b.view.zIndex);
		Assert.Same(nav, b.navigationController);
		Assert.Equal(2, b.retainCount);

		Page.log.Clear();
		nav.PopViewController();
		Assert.Equal(new[] { "B willDisappear", "A willAppear", "A didAppear" }, Page.log);
		Assert.True(a.active);
		Assert.False(b.active);
		Assert.Null(b.navigationController);
		Assert.Equal(1, b.retainCount);

		nav.PopViewController();	// the root too: nothing left to show
		Assert.False(a.active);
		nav.PopViewController();
		Assert.Contains("Error: Tried to pop with nothing on the stack!", Debug.Lines);
	}

	/// <summary>
	/// Two views on one path share one texture at count 2. SetImage to the same path adds nothing,
	/// and a view's Release drops one. Moving the last holder to a new path takes the old count to
	/// 0 and drops the texture from the reverse map.
	/// </summary>
	[Fact]
	public void ResourceManager_counts_references_and_frees_at_zero()
	{
		Engine.Fresh();
		var manager = CountingManager.Install();
		var one = new ALImageView("One", "_GUI/pause64", new Rect(0, 0, 64, 64));
		var two = new ALImageView("Two", "_GUI/pause64", new Rect(0, 0, 64, 64));
		Assert.Same(one.texture, two.texture);
		Assert.Equal(2, manager.Count("_GUI/pause64"));
		one.SetImage("_GUI/pause64");	// the same path: skipped
		Assert.Equal(2, manager.Count("_GUI/pause64"));

		Assert.Same(one.texture, manager.GetResource("_GUI/pause64"));
		Assert.Equal(3, manager.Count("_GUI/pause64"));
		manager.ReleaseResource(one.texture);
		Assert.Equal(2, manager.Count("_GUI/pause64"));

		Texture texture = one.texture;
		one.Release();
		Assert.Equal(1, manager.Count("_GUI/pause64"));
		Assert.True(manager.Tracks(texture));
		two.SetImage("_GUI/AlertBackground");	// a new path gives the old texture back
		Assert.Equal(0, manager.Count("_GUI/pause64"));
		Assert.False(manager.Tracks(texture));
		two.Release();
		Assert.Equal(0, manager.Count("_GUI/AlertBackground"));
	}
}
