// Initialises SDL video, opens a window and prints what the SDL3 bindings report.
// SDL picks its video driver itself; set SDL_VIDEO_DRIVER (e.g. offscreen, dummy) to choose one.
using static SDL3.SDL;

// Reading the arrays SDL returns through raw pointers needs an unsafe context. The return value of
// these top-level statements becomes the process exit code.
unsafe
{
	// Everything below needs video up, so a failed init exits with 1 straight away.
	if (!SDL_Init(SDL_INIT_VIDEO))
	{
		Console.Error.WriteLine($"SDL_Init(VIDEO) failed: {SDL_GetError()}");
		return 1;
	}

	Console.Write("video drivers:");
	// The type pattern fails on null, so the loop stops at the first index that yields no driver
	// name.
	for (int i = 0; SDL_GetVideoDriver(i) is string name; i++)
		Console.Write($" {name}");
	Console.WriteLine($"\ncurrent video driver: {SDL_GetCurrentVideoDriver()}");

	// One buffer holds displayCount ids. It is read in full and released with SDL_free only after
	// the loop.
	uint* displays = (uint*)SDL_GetDisplays(out int displayCount);
	for (int i = 0; i < displayCount; i++)
	{
		uint id = displays[i];
		SDL_GetDisplayBounds(id, out SDL_Rect b);
		SDL_GetDisplayUsableBounds(id, out SDL_Rect u);
		Console.WriteLine($"display {id} '{SDL_GetDisplayName(id)}': bounds {Fmt(b)}, usable {Fmt(u)}");
		// An array of pointers; each entry is dereferenced for its fields, and one SDL_free on the
		// array follows.
		SDL_DisplayMode** modes = (SDL_DisplayMode**)SDL_GetFullscreenDisplayModes(id, out int modeCount);
		for (int m = 0; m < modeCount; m++)
			Console.WriteLine($"  mode {modes[m]->w}x{modes[m]->h} @{modes[m]->refresh_rate}Hz {modes[m]->format} density {modes[m]->pixel_density}");
		SDL_free((IntPtr)modes);
		if (SDL_GetClosestFullscreenDisplayMode(id, b.w, b.h, 0f, true, out SDL_DisplayMode closest))
			Console.WriteLine($"  closest to {b.w}x{b.h}: {closest.w}x{closest.h} @{closest.refresh_rate}Hz");
	}
	SDL_free((IntPtr)displays);

	IntPtr window = SDL_CreateWindow("SDL3 bindings example", 640, 480, 0);
	// Init succeeded earlier, so SDL_Quit still runs on this failure path.
	if (window == IntPtr.Zero)
	{
		Console.Error.WriteLine($"SDL_CreateWindow failed: {SDL_GetError()}");
		SDL_Quit();
		return 1;
	}
	SDL_GetWindowPosition(window, out int x, out int y);
	SDL_GetWindowSize(window, out int w, out int h);
	SDL_GetWindowSizeInPixels(window, out int pw, out int ph);
	SDL_GetWindowMinimumSize(window, out int minW, out int minH);
	SDL_GetWindowMaximumSize(window, out int maxW, out int maxH);
	SDL_GetWindowSafeArea(window, out SDL_Rect safe);
	Console.WriteLine($"window '{SDL_GetWindowTitle(window)}': position {x},{y}, size {w}x{h}, pixels {pw}x{ph}, " +
		$"min {minW}x{minH}, max {maxW}x{maxH}, safe area {Fmt(safe)}");

	bool set = SDL_SetClipboardText("hello from SDL3 bindings");
	Console.WriteLine($"clipboard (set {set}): '{SDL_GetClipboardText()}'");

	SDL_PowerState power = SDL_GetPowerInfo(out int seconds, out int percent);
	Console.WriteLine($"power: {power}, {seconds} s, {percent}%");

	// A second init adds subsystems to the already running video one. If it fails, the error is
	// only printed and the program goes on to clean up.
	if (SDL_Init(SDL_INIT_JOYSTICK | SDL_INIT_SENSOR))
	{
		uint* sensors = (uint*)SDL_GetSensors(out int sensorCount);
		Console.WriteLine($"sensors: {sensorCount}");
		for (int i = 0; i < sensorCount; i++)
			Console.WriteLine($"  sensor {sensors[i]}: {SDL_GetSensorNameForID(sensors[i])}");
		SDL_free((IntPtr)sensors);

		uint* joysticks = (uint*)SDL_GetJoysticks(out int joystickCount);
		Console.WriteLine($"joysticks: {joystickCount}");
		for (int i = 0; i < joystickCount; i++)
			Console.WriteLine($"  joystick {joysticks[i]}: {SDL_GetJoystickNameForID(joysticks[i])}");
		SDL_free((IntPtr)joysticks);
	}
	else
		Console.WriteLine($"joystick/sensor init failed: {SDL_GetError()}");

	// The window is destroyed before SDL_Quit shuts the library down.
	SDL_DestroyWindow(window);
	SDL_Quit();
	return 0;
}

// A rect at 0,0 sized 1920x1080 prints as "0,0 1920x1080".
static string Fmt(SDL_Rect r) => $"{r.x},{r.y} {r.w}x{r.h}";
