/*
 * Declares the structs, enums, callback delegates and string marshallers that mirror SDL3's C
 * types, plus the few imports needed to start and stop SDL, read its error text and create a
 * window. Structs use sequential layout, so their fields sit in the order and width the native
 * library expects. Enums take SDL's numbers by position unless a value is given.
 * SDLOwnedStringMarshaller only copies the text SDL hands back, while CallerOwnedStringMarshaller
 * also frees the native buffer with SDL_free after copying. Every import binds to the native
 * library named SDL3 with the C calling convention.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace SDL3
{
	public static unsafe partial class SDL
	{
		/// <summary>C99 bool as SDL3 uses it: one byte, 0 or 1.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public readonly struct SDLBool
		{
			/// <summary>
			/// Values built by the constructor are always 0 or 1, but the conversion to bool treats
			/// any non-zero byte from native code as true.
			/// </summary>
			private readonly byte value;
			public SDLBool(bool b) => value = b ? (byte)1 : (byte)0;
			public static implicit operator bool(SDLBool b) => b.value != 0;
			public static implicit operator SDLBool(bool b) => new(b);
			/// <summary>
			/// Prints True or False through the bool conversion.
			/// </summary>
			public override string ToString() => ((bool)this).ToString();
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_Point
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_Rect
		{
			public int x;
			public int y;
			public int w;
			public int h;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_GUID
		{
			/// <summary>
			/// The fixed buffer keeps all 16 bytes inline, so the struct is 16 bytes long and
			/// passes by value with no pointer.
			/// </summary>
			public fixed byte data[16];
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_CameraSpec
		{
			public SDL_PixelFormat format;
			public uint colorspace; // SDL_Colorspace
			public int width;
			public int height;
			public int framerate_numerator;
			public int framerate_denominator;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_DisplayMode
		{
			public uint displayID;
			public SDL_PixelFormat format;
			public int w;
			public int h;
			public float pixel_density;
			public float refresh_rate;
			public int refresh_rate_numerator;
			public int refresh_rate_denominator;
			/// <summary>
			/// The @ lets the C field name internal, a C# keyword, be used, and IntPtr matches the
			/// native pointer width.
			/// </summary>
			public IntPtr @internal;
		}

		public enum SDL_DisplayOrientation
		{
			SDL_ORIENTATION_UNKNOWN,
			SDL_ORIENTATION_LANDSCAPE,
			SDL_ORIENTATION_LANDSCAPE_FLIPPED,
			SDL_ORIENTATION_PORTRAIT,
			SDL_ORIENTATION_PORTRAIT_FLIPPED,
		}

		public enum SDL_GLAttr
		{
			SDL_GL_RED_SIZE,
			SDL_GL_GREEN_SIZE,
			SDL_GL_BLUE_SIZE,
			SDL_GL_ALPHA_SIZE,
			SDL_GL_BUFFER_SIZE,
			SDL_GL_DOUBLEBUFFER,
			SDL_GL_DEPTH_SIZE,
			SDL_GL_STENCIL_SIZE,
			SDL_GL_ACCUM_RED_SIZE,
			SDL_GL_ACCUM_GREEN_SIZE,
			SDL_GL_ACCUM_BLUE_SIZE,
			SDL_GL_ACCUM_ALPHA_SIZE,
			SDL_GL_STEREO,
			SDL_GL_MULTISAMPLEBUFFERS,
			SDL_GL_MULTISAMPLESAMPLES,
			SDL_GL_ACCELERATED_VISUAL,
			SDL_GL_RETAINED_BACKING,
			SDL_GL_CONTEXT_MAJOR_VERSION,
			SDL_GL_CONTEXT_MINOR_VERSION,
			SDL_GL_CONTEXT_FLAGS,
			SDL_GL_CONTEXT_PROFILE_MASK,
			SDL_GL_SHARE_WITH_CURRENT_CONTEXT,
			SDL_GL_FRAMEBUFFER_SRGB_CAPABLE,
			SDL_GL_CONTEXT_RELEASE_BEHAVIOR,
			SDL_GL_CONTEXT_RESET_NOTIFICATION,
			SDL_GL_CONTEXT_NO_ERROR,
			SDL_GL_FLOATBUFFERS,
			SDL_GL_EGL_PLATFORM,
		}

		public enum SDL_HintPriority
		{
			SDL_HINT_DEFAULT,
			SDL_HINT_NORMAL,
			SDL_HINT_OVERRIDE,
		}

		public enum SDL_HitTestResult
		{
			SDL_HITTEST_NORMAL,
			SDL_HITTEST_DRAGGABLE,
			SDL_HITTEST_RESIZE_TOPLEFT,
			SDL_HITTEST_RESIZE_TOP,
			SDL_HITTEST_RESIZE_TOPRIGHT,
			SDL_HITTEST_RESIZE_RIGHT,
			SDL_HITTEST_RESIZE_BOTTOMRIGHT,
			SDL_HITTEST_RESIZE_BOTTOM,
			SDL_HITTEST_RESIZE_BOTTOMLEFT,
			SDL_HITTEST_RESIZE_LEFT,
		}

		public enum SDL_JoystickConnectionState
		{
			/// <summary>
			/// Members after an explicit value continue from it, so UNKNOWN is 0, WIRED is 1 and
			/// WIRELESS is 2.
			/// </summary>
			SDL_JOYSTICK_CONNECTION_INVALID = -1,
			SDL_JOYSTICK_CONNECTION_UNKNOWN,
			SDL_JOYSTICK_CONNECTION_WIRED,
			SDL_JOYSTICK_CONNECTION_WIRELESS,
		}

		public enum SDL_JoystickType
		{
			SDL_JOYSTICK_TYPE_UNKNOWN,
			SDL_JOYSTICK_TYPE_GAMEPAD,
			SDL_JOYSTICK_TYPE_WHEEL,
			SDL_JOYSTICK_TYPE_ARCADE_STICK,
			SDL_JOYSTICK_TYPE_FLIGHT_STICK,
			SDL_JOYSTICK_TYPE_DANCE_PAD,
			SDL_JOYSTICK_TYPE_GUITAR,
			SDL_JOYSTICK_TYPE_DRUM_KIT,
			SDL_JOYSTICK_TYPE_ARCADE_PAD,
			SDL_JOYSTICK_TYPE_THROTTLE,
			/// <summary>
			/// Because it comes last, COUNT equals the number of types before it, 10.
			/// </summary>
			SDL_JOYSTICK_TYPE_COUNT,
		}

		/// <summary>Only the common formats; values follow SDL_DEFINE_PIXELFORMAT / SDL_DEFINE_PIXELFOURCC.</summary>
		public enum SDL_PixelFormat : uint
		{
			SDL_PIXELFORMAT_UNKNOWN = 0,
			SDL_PIXELFORMAT_RGB565 = 0x15151002u,
			SDL_PIXELFORMAT_XRGB8888 = 0x16161804u,
			SDL_PIXELFORMAT_XBGR8888 = 0x16561804u,
			SDL_PIXELFORMAT_ARGB8888 = 0x16362004u,
			SDL_PIXELFORMAT_RGBA8888 = 0x16462004u,
			SDL_PIXELFORMAT_ABGR8888 = 0x16762004u,
			SDL_PIXELFORMAT_BGRA8888 = 0x16862004u,
			SDL_PIXELFORMAT_XRGB2101010 = 0x16172004u,
			SDL_PIXELFORMAT_RGB24 = 0x17101803u,
			SDL_PIXELFORMAT_BGR24 = 0x17401803u,
			SDL_PIXELFORMAT_YV12 = 0x32315659u,
			SDL_PIXELFORMAT_IYUV = 0x56555949u,
			SDL_PIXELFORMAT_YUY2 = 0x32595559u,
			SDL_PIXELFORMAT_UYVY = 0x59565955u,
			SDL_PIXELFORMAT_NV12 = 0x3231564eu,
			SDL_PIXELFORMAT_NV21 = 0x3132564eu,
			SDL_PIXELFORMAT_MJPG = 0x47504a4du,
		}

		public enum SDL_PowerState
		{
			/// <summary>
			/// ERROR is -1, and the members after it count up from 0.
			/// </summary>
			SDL_POWERSTATE_ERROR = -1,
			SDL_POWERSTATE_UNKNOWN,
			SDL_POWERSTATE_ON_BATTERY,
			SDL_POWERSTATE_NO_BATTERY,
			SDL_POWERSTATE_CHARGING,
			SDL_POWERSTATE_CHARGED,
		}

		public enum SDL_SensorType
		{
			/// <summary>
			/// INVALID is -1, so ACCEL is 1 and GYRO is 2.
			/// </summary>
			SDL_SENSOR_INVALID = -1,
			SDL_SENSOR_UNKNOWN,
			SDL_SENSOR_ACCEL,
			SDL_SENSOR_GYRO,
			SDL_SENSOR_ACCEL_L,
			SDL_SENSOR_GYRO_L,
			SDL_SENSOR_ACCEL_R,
			SDL_SENSOR_GYRO_R,
		}

		public enum SDL_TextInputType
		{
			SDL_TEXTINPUT_TYPE_TEXT,
			SDL_TEXTINPUT_TYPE_TEXT_NAME,
			SDL_TEXTINPUT_TYPE_TEXT_EMAIL,
			SDL_TEXTINPUT_TYPE_TEXT_USERNAME,
			SDL_TEXTINPUT_TYPE_TEXT_PASSWORD_HIDDEN,
			SDL_TEXTINPUT_TYPE_TEXT_PASSWORD_VISIBLE,
			SDL_TEXTINPUT_TYPE_NUMBER,
			SDL_TEXTINPUT_TYPE_NUMBER_PASSWORD_HIDDEN,
			SDL_TEXTINPUT_TYPE_NUMBER_PASSWORD_VISIBLE,
		}

		/// <summary>
		/// Cdecl makes a delegate handed to native code as a function pointer use the C convention.
		/// The delegate must stay reachable for as long as SDL may call it, or it can be collected.
		/// size points at a pointer-sized unsigned value.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr SDL_ClipboardDataCallback(IntPtr userdata, byte* mime_type, UIntPtr* size);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void SDL_ClipboardCleanupCallback(IntPtr userdata);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr SDL_EGLAttribArrayCallback(IntPtr userdata);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr SDL_EGLIntArrayCallback(IntPtr userdata, IntPtr display, IntPtr config);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate SDL_HitTestResult SDL_HitTest(IntPtr win, SDL_Point* area, IntPtr data);

		/// <summary>Copies an SDL-owned UTF-8 string; SDL keeps the memory.</summary>
		[CustomMarshaller(typeof(string), MarshalMode.Default, typeof(SDLOwnedStringMarshaller))]
		public static class SDLOwnedStringMarshaller
		{
			/// <summary>
			/// PtrToStringUTF8 copies up to the terminating zero. For a null pointer it yields
			/// null, which the ! only hides from nullability checks.
			/// </summary>
			public static string ConvertToManaged(byte* unmanaged) => Marshal.PtrToStringUTF8((IntPtr)unmanaged)!;
		}

		/// <summary>Copies a caller-owned UTF-8 string, then releases it with SDL_free.</summary>
		[CustomMarshaller(typeof(string), MarshalMode.Default, typeof(CallerOwnedStringMarshaller))]
		public static class CallerOwnedStringMarshaller
		{
			public static string ConvertToManaged(byte* unmanaged) => Marshal.PtrToStringUTF8((IntPtr)unmanaged)!;
			/// <summary>
			/// The generated stub calls this after ConvertToManaged, so the native buffer is freed
			/// only once its text has been copied.
			/// </summary>
			public static void Free(byte* unmanaged) => SDL_free((IntPtr)unmanaged);
		}

		// Entry calls a caller needs before the functions in SDL.sdl3.cs answer.
		public const uint SDL_INIT_VIDEO = 0x00000020u;
		/// <summary>
		/// Each init flag is a single bit, so subsystems combine with |, as in SDL_INIT_JOYSTICK |
		/// SDL_INIT_SENSOR.
		/// </summary>
		public const uint SDL_INIT_JOYSTICK = 0x00000200u;
		public const uint SDL_INIT_SENSOR = 0x00008000u;

		/// <summary>
		/// Releases memory SDL allocated, such as the id and mode arrays the example reads and the
		/// strings taken by CallerOwnedStringMarshaller.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial void SDL_free(IntPtr mem);

		/// <summary>
		/// Returning SDLBool keeps the signature blittable and the width at SDL's one byte; callers
		/// use the result as a bool through the implicit conversion.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDLBool SDL_Init(uint flags);

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial void SDL_Quit();

		/// <summary>
		/// Both strings go in as temporary null-terminated UTF-8 copies that last only for the
		/// call.
		/// </summary>
		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDLBool SDL_SetHint(string name, string value);

		/// <summary>
		/// The error text is copied and never freed here.
		/// </summary>
		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetError();

		/// <summary>flags is SDL_WindowFlags (Uint64); returns the SDL_Window handle or IntPtr.Zero.</summary>
		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_CreateWindow(string title, int w, int h, ulong flags);

		/// <summary>
		/// Takes the handle SDL_CreateWindow returned; the example calls this before SDL_Quit.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial void SDL_DestroyWindow(IntPtr window);

		/// <summary>
		/// The text is passed as a UTF-8 copy that lasts for the call.
		/// </summary>
		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDLBool SDL_SetClipboardText(string text);

		/// <summary>
		/// Returns a display id of the same uint type the example reads from SDL_GetDisplays.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial uint SDL_GetPrimaryDisplay();
	}
}
