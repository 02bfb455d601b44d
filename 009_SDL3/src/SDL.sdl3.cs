/*
 * Declares a set of native SDL3 entry points as source-generated LibraryImport partial methods on
 * the static partial SDL class, all using the cdecl calling convention. The using aliases at the
 * top give SDL's handle and ID names to plain IntPtr, UInt32 or UInt64, so the signatures read
 * like the C API but marshal as primitives; SDL_Camera, SDL_Window and SDL_Joystick are all just
 * IntPtr. Functions that return lists hand back a raw pointer and report the element count through
 * an out int. Functions that fill structures take them by out or ref. String results are decoded
 * as UTF-8 through one of two marshallers, chosen per function.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

using SDL_bool = SDL3.SDL.SDLBool;
using SDL_AudioDeviceID = System.UInt32;
using SDL_AudioStream = System.IntPtr;
using SDL_CameraID = System.UInt32;
using SDL_Camera = System.IntPtr;
using SDL_ClipboardCleanupCallback = SDL3.SDL.SDL_ClipboardCleanupCallback;
using SDL_ClipboardDataCallback = SDL3.SDL.SDL_ClipboardDataCallback;
using SDL_DisplayID = System.UInt32;
using SDL_DisplayMode =  SDL3.SDL.SDL_DisplayMode;
using SDL_DisplayOrientation =  SDL3.SDL.SDL_DisplayOrientation;
using SDL_EGLAttribArrayCallback = SDL3.SDL.SDL_EGLAttribArrayCallback;
using SDL_EGLIntArrayCallback = SDL3.SDL.SDL_EGLIntArrayCallback;
using SDL_FunctionPointer = System.IntPtr;
using SDL_GLAttr =  SDL3.SDL.SDL_GLAttr;
using SDL_GUID =  SDL3.SDL.SDL_GUID;
using SDL_HintPriority =  SDL3.SDL.SDL_HintPriority;
using SDL_JoystickConnectionState =  SDL3.SDL.SDL_JoystickConnectionState;
using SDL_JoystickID = System.UInt32;
using SDL_JoystickType =  SDL3.SDL.SDL_JoystickType;
using SDL_Joystick = System.IntPtr;
using SDL_MouseButtonFlags = System.UInt32;
using SDL_MouseID = System.UInt32;
using SDL_PenID = System.UInt32;
using SDL_PenInputFlags = System.UInt32;
using SDL_PixelFormat =  SDL3.SDL.SDL_PixelFormat;
using SDL_PowerState =  SDL3.SDL.SDL_PowerState;
using SDL_PropertiesID = System.UInt32;
using SDL_SensorID = System.UInt32;
using SDL_SensorType =  SDL3.SDL.SDL_SensorType;
using SDL_TextInputType =  SDL3.SDL.SDL_TextInputType;
using SDL_TouchID = System.UInt64;
using SDL_Window = System.IntPtr;

namespace SDL3
{
	public static unsafe partial class SDL
	{
		/// <summary>
		/// The spec is passed by ref, so native code receives the address of the caller's struct
		/// rather than a copy. The returned IntPtr is the camera handle that SDL_GetCameraFormat
		/// and SDL_AcquireCameraFrame take as their first argument.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_OpenCamera(SDL_CameraID instance_id, ref SDL_CameraSpec spec);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetCameraFormat(SDL_Camera camera, out SDL_CameraSpec spec);
		

		/// <summary>
		/// The camera parameter is typed IntPtr here and SDL_Camera elsewhere. The alias makes them
		/// the same type, so handles from SDL_OpenCamera pass straight in. The frame comes back as
		/// a raw pointer, and its timestamp is written through the out ulong.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_AcquireCameraFrame(IntPtr camera, out ulong timestampNS);
		

		/// <summary>
		/// Clipboard and primary-selection text use CallerOwnedStringMarshaller, while the driver,
		/// display, window and sensor names below use SDLOwnedStringMarshaller. Because the
		/// marshaller handles the returned pointer, a new string-returning import must copy the
		/// marshaller of the matching case rather than the nearest neighbour.
		/// </summary>
		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(CallerOwnedStringMarshaller))]
		public static partial string SDL_GetClipboardText();
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(CallerOwnedStringMarshaller))]
		public static partial string SDL_GetPrimarySelectionText();
		

		/// <summary>
		/// The marshalled function pointers stay valid only while the managed delegates stay alive.
		/// Callers must therefore keep their own references to callback and cleanup for as long as
		/// the native side may call them. mime_types is a raw pointer to num_mime_types entries,
		/// and UIntPtr matches the native size_t width.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_SetClipboardData(SDL_ClipboardDataCallback? callback, SDL_ClipboardCleanupCallback? cleanup, IntPtr userdata, IntPtr mime_types, UIntPtr num_mime_types);
		
		

		/// <summary>
		/// Only the pointer comes back, and the number of entries behind it is reported through the
		/// out UIntPtr. Reading past that count walks off the native array.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetClipboardMimeTypes(out UIntPtr num_mime_types);
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetVideoDriver(int index);
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetCurrentVideoDriver();
		

		/// <summary>
		/// The result points to count SDL_DisplayID values of four bytes each, since the alias is
		/// UInt32; a count of 2 means 8 readable bytes.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetDisplays(out int count);
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetDisplayName(SDL_DisplayID displayID);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetDisplayBounds(SDL_DisplayID displayID, out SDL_Rect rect);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetDisplayUsableBounds(SDL_DisplayID displayID, out SDL_Rect rect);
		

		/// <summary>
		/// Like SDL_GetDisplays, this returns a bare pointer plus an out count, so the caller walks
		/// count entries itself.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetFullscreenDisplayModes(SDL_DisplayID displayID, out int count);
		

		/// <summary>
		/// The include_high_density_modes flag is an SDL_bool, not a C# bool, so it crosses the
		/// boundary in SDLBool's own layout. The chosen mode is written through the out parameter.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetClosestFullscreenDisplayMode(SDL_DisplayID displayID, int w, int h, float refresh_rate, SDL_bool include_high_density_modes, out SDL_DisplayMode mode);
		

		/// <summary>
		/// The point is taken by ref only so that native code gets its address. The display is
		/// identified by the returned UInt32.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_DisplayID SDL_GetDisplayForPoint(ref SDL_Point point);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_DisplayID SDL_GetDisplayForRect(ref SDL_Rect rect);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_SetWindowFullscreenMode(SDL_Window window, ref SDL_DisplayMode mode);
		

		/// <summary>
		/// The profile comes back as a raw pointer, and its length in bytes is written to size as a
		/// native-width unsigned integer.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetWindowICCProfile(SDL_Window window, out UIntPtr size);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetWindows(out int count);
		

		/// <summary>
		/// The window parameter is IntPtr rather than SDL_Window, which is the same type through
		/// the alias.
		/// </summary>
		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetWindowTitle(IntPtr window);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowPosition(SDL_Window window, out int x, out int y);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowSize(SDL_Window window, out int w, out int h);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowSafeArea(SDL_Window window, out SDL_Rect rect);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowAspectRatio(SDL_Window window, out float min_aspect, out float max_aspect);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowBordersSize(SDL_Window window, out int top, out int left, out int bottom, out int right);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowSizeInPixels(SDL_Window window, out int w, out int h);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowMinimumSize(SDL_Window window, out int w, out int h);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowMaximumSize(SDL_Window window, out int w, out int h);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetWindowSurfaceVSync(SDL_Window window, out int vsync);
		

		/// <summary>
		/// The span is passed as a pointer to its first element, and native code reads numrects
		/// rectangles from there. numrects must not exceed rects.Length; for example, a span of 4
		/// with numrects 2 uses only the first two rectangles.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_UpdateWindowSurfaceRects(SDL_Window window, Span<SDL_Rect> rects, int numrects);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_SetWindowMouseRect(SDL_Window window, ref SDL_Rect rect);
		

		/// <summary>
		/// The hit-test callback is stored for later use, so the delegate passed here must stay
		/// referenced until it is replaced or cleared. Otherwise its function pointer outlives it.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_SetWindowHitTest(SDL_Window window, SDL_HitTest? callback, IntPtr callback_data);
		
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GL_GetAttribute(SDL_GLAttr attr, out int value);
		

		/// <summary>
		/// Three independent callbacks share a single userdata pointer, and each may be null. As
		/// with the other callback setters, live delegates must be kept referenced by the caller.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial void SDL_EGL_SetAttributeCallbacks(SDL_EGLAttribArrayCallback? platformAttribCallback, SDL_EGLIntArrayCallback? surfaceAttribCallback, SDL_EGLIntArrayCallback? contextAttribCallback, IntPtr userdata);
		
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GL_GetSwapInterval(out int interval);
		

		/// <summary>
		/// The power state is the return value, while the remaining time and charge level come back
		/// through the two out ints.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_PowerState SDL_GetPowerInfo(out int seconds, out int percent);
		

		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetSensors(out int count);
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetSensorNameForID(SDL_SensorID instance_id);
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetSensorName(IntPtr sensor);
		

		/// <summary>
		/// SpanMarshaller&lt;,&gt; is named explicitly to pass the span's storage to native code.
		/// num_values should not exceed data.Length; for example, a span of 3 floats pairs with
		/// num_values 3.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial SDL_bool SDL_GetSensorData(IntPtr sensor, [MarshalUsing(typeof(SpanMarshaller<,>))] Span<float> data, int num_values);
		

		/// <summary>
		/// Joystick IDs come back as a raw pointer to count UInt32 values, the same pattern as the
		/// sensor and display lists above.
		/// </summary>
		[LibraryImport("SDL3")]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		public static partial IntPtr SDL_GetJoysticks(out int count);
		

		[LibraryImport("SDL3", StringMarshalling = StringMarshalling.Utf8)]
		[UnmanagedCallConv(CallConvs = [typeof(CallConvCdecl)])]
		[return: MarshalUsing(typeof(SDLOwnedStringMarshaller))]
		public static partial string SDL_GetJoystickNameForID(SDL_JoystickID instance_id);
		
	}
}
