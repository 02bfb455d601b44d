/*
 * Runs SDL3 video tests against one shared window. An xUnit collection fixture starts the video
 * subsystem once, falling back from a real display to the offscreen and then the dummy driver,
 * creates a window, and tears both down after the whole collection. The test class gets that
 * fixture through its primary constructor and only reads from SDL: window, displays, clipboard and
 * driver list. Parallel runs are turned off for the collection so that no two tests call SDL at
 * once.
 */
using System.Runtime.InteropServices;
using static SDL3.SDL;

namespace Content.Tests;

/// <summary>SDL video is process-global: init once, make one window, quit at the end.</summary>
public sealed class Sdl3VideoFixture : IDisposable
{
	/// <summary>
	/// The non-ASCII letter makes the title check also cover string marshalling in both directions.
	/// </summary>
	public const string Title = "Sdl3Tests window ü";
	public const int Width = 320, Height = 240;
	public readonly IntPtr Window;

	public Sdl3VideoFixture()
	{
		// No X11/Wayland display: ask SDL for its offscreen driver, then dummy.
		bool hasDisplay = Environment.GetEnvironmentVariable("DISPLAY") is { Length: > 0 }
			|| Environment.GetEnvironmentVariable("WAYLAND_DISPLAY") is { Length: > 0 };
		// Because of the short-circuit, SDL_Init is never tried on the default driver when neither
		// display variable is set, so ok stays false and the loop picks a fallback.
		bool ok = hasDisplay && SDL_Init(SDL_INIT_VIDEO);
		// A driver is tried only while ok is still false, and one whose hint is refused is
		// skipped, so the first driver that starts wins. For example, if offscreen starts, dummy
		// is never touched.
		foreach (var driver in new[] { "offscreen", "dummy" })
			if (!ok && SDL_SetHint("SDL_VIDEO_DRIVER", driver))
				ok = SDL_Init(SDL_INIT_VIDEO);
		// A failure here fails fixture construction, so every test in the collection reports SDL's
		// error text instead of running without video.
		Assert.True(ok, $"SDL_Init(VIDEO): {SDL_GetError()}");
		Window = SDL_CreateWindow(Title, Width, Height, 0);
		Assert.True(Window != IntPtr.Zero, $"SDL_CreateWindow: {SDL_GetError()}");
	}

	/// <summary>
	/// This runs once after the collection's last test; the window is destroyed before SDL_Quit
	/// shuts down the subsystem that owns it.
	/// </summary>
	public void Dispose()
	{
		SDL_DestroyWindow(Window);
		SDL_Quit();
	}
}

[CollectionDefinition("SDL3", DisableParallelization = true)]
public sealed class Sdl3Collection : ICollectionFixture<Sdl3VideoFixture>;

[Collection("SDL3")]
public sealed class Sdl3Tests(Sdl3VideoFixture fx)
{
	[Fact]
	public void Window_GivesBackTitleAndSize()
	{
		Assert.Equal(Sdl3VideoFixture.Title, SDL_GetWindowTitle(fx.Window));
		Assert.True(SDL_GetWindowSize(fx.Window, out int w, out int h));
		Assert.Equal((Sdl3VideoFixture.Width, Sdl3VideoFixture.Height), (w, h));
		Assert.True(SDL_GetWindowSafeArea(fx.Window, out SDL_Rect safe));
		// The safe area may be smaller than the window but must not be empty or larger.
		Assert.True(safe.w > 0 && safe.h > 0 && safe.w <= w && safe.h <= h);
	}

	[Fact]
	public void DisplayBounds_ContainUsableBounds()
	{
		uint primary = SDL_GetPrimaryDisplay();
		Assert.NotEqual(0u, primary);
		IntPtr ids = SDL_GetDisplays(out int count);
		// SDL returns an unmanaged array of 32-bit ids; each one is read at byte offset i * 4 into
		// a managed list, because the pointer is freed on the next line.
		var idList = Enumerable.Range(0, count).Select(i => (uint)Marshal.ReadInt32(ids, i * sizeof(uint))).ToList();
		SDL_free(ids);
		Assert.Contains(primary, idList);

		Assert.True(SDL_GetDisplayBounds(primary, out SDL_Rect b));
		Assert.True(SDL_GetDisplayUsableBounds(primary, out SDL_Rect u));
		Assert.True(b.w > 0 && b.h > 0);
		// The usable rectangle must lie wholly inside the full bounds. For example, bounds 0,0
		// 1920x1080 allow usable 0,0 1920x1040.
		Assert.True(u.x >= b.x && u.y >= b.y && u.x + u.w <= b.x + b.w && u.y + u.h <= b.y + b.h);
		// Integer halves pick a pixel inside the display: x 0 with width 320 gives 160, which must
		// map back to the primary display.
		var centre = new SDL_Point { x = b.x + b.w / 2, y = b.y + b.h / 2 };
		Assert.Equal(primary, SDL_GetDisplayForPoint(ref centre));
	}

	[Fact]
	public void Clipboard_ReturnsTextSet()
	{
		const string text = "sdl3 clipboard: grüße ✓";
		Assert.True(SDL_SetClipboardText(text), SDL_GetError());
		Assert.Equal(text, SDL_GetClipboardText());
	}

	[Fact]
	public void BadDisplayId_ReturnsErrorResult()
	{
		const uint id = 12345;
		Assert.False(SDL_GetDisplayBounds(id, out _));
		Assert.False(SDL_GetDisplayUsableBounds(id, out _));
		Assert.True(string.IsNullOrEmpty(SDL_GetDisplayName(id)));
		// The failed queries above must have left an error message behind.
		Assert.NotEmpty(SDL_GetError());
		Assert.Equal(IntPtr.Zero, SDL_GetFullscreenDisplayModes(id, out _));
	}

	[Fact]
	public void CurrentVideoDriver_IsOneOfTheListed()
	{
		var drivers = new List<string>();
		// The loop stops at the first index that returns no name.
		for (int i = 0; SDL_GetVideoDriver(i) is string name; i++)
			drivers.Add(name);
		Assert.Contains(SDL_GetCurrentVideoDriver(), drivers);
	}
}
