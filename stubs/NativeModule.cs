// Stand-in for the runtime's native half (renderer, device, script engine and disc content layer),
// which is not part of this repository. Handles point at memory allocated here, and what a run can
// see is kept in the public fields of the structs below. Its rules:
// - Allocate and AllocateObject give zeroed memory; Free, Delete and DeleteObject release it.
// - The device records scenes, option and dimensions. TryProcess succeeds only inside a scene and
//   with a frame, and reports Width * Height pixels processed; ComputeOffset(row) is
//   row * Width * 4, the byte offset of that row of 32-bit pixels.
// - A render stack holds the renderers added to it; Contains(id) looks for a renderer's Id.
//   RenderStack counts one frame on the renderer and records how many renderers the stack held.
// - The content layer opens file: URLs and plain paths by reading the file's bytes into a native
//   stream; a URL it can't open gives an error code and no stream.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public struct NativeRect { public int Left, Top, Right, Bottom; }
public struct NativePoint { public int X, Y; }
public struct NativeSize { public int Width, Height; }
public struct NativeColor { public float R, G, B, A; }
public unsafe struct NativeText { public char* Text; }
public struct NativeFrame { }
public struct NativeState { }
public struct NativeHost { }
public struct NativeRenderableHandle { }
public struct NativeFunctionHandle { }
public struct NativeContextHandle { }
public struct NativeDevice { public int InScene, Scenes, Option, Width, Height, FramesProcessed; }
public struct NativeLevelControl { public int Level; }
public unsafe struct NativeContext { public int GlobalCount; public char** GlobalNames, GlobalValues; }
public struct NativeRendererHandle { public uint Id; public int Frames, LastStackCount; }
public unsafe struct NativeStackHandle { public int Count; public NativeRendererHandle** Renderers; }
public unsafe struct NativeStream { public byte* Data; public long Length, Position; }
public enum NativeErrorCode { Success = 0, InvalidRequest, IOError, NotSupported }

public unsafe struct NativeObject
{
	public int StreamsOpened;

	public static void Free(NativeObject* o) { *o = default(NativeObject); }
}

/// <summary>The cursor block: CursorController reads the fields from HotSpotX on at fixed offsets.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public unsafe struct NativeCursorHandle
{
	public uint X, Y;
	private fixed byte reserved[108];
	public int HotSpotX, HotSpotY, RegionWidth, RegionHeight, RegionX, RegionY;
	public char* Uri;
	public byte Visible;
}

public static unsafe class NativeModule
{
	private static int lastEngineId, lastRendererId;
	public static bool RuntimeInitialized;

	public static void InitRuntime() { RuntimeInitialized = true; }
	public static int NextEngineId() { return Interlocked.Increment(ref lastEngineId); }

	public static void* Allocate(int size)
	{
		byte* p = (byte*)Marshal.AllocHGlobal(size);
		for (int i = 0; i < size; i++)
			p[i] = 0;
		return p;
	}

	public static void* AllocateObject(int size) { return Allocate(size); }
	public static void Free(void* p) { if (p != null) Marshal.FreeHGlobal((IntPtr)p); }
	public static void Delete(void* p) { Free(p); }
	public static void DeleteObject(void* p) { Free(p); }
	public static void CopyAssign<T>(T* target, T* source) where T : unmanaged { *target = *source; }
	public static void CleanupConstruction(delegate*<void*, void> cleanup, void* p) { cleanup(p); }
	public static void Destroy<T>(T* p) where T : unmanaged { *p = default(T); }

	private static void** Append(void** items, int count, void* item)
	{
		void** grown = (void**)Allocate((count + 1) * sizeof(void*));
		for (int i = 0; i < count; i++)
			grown[i] = items[i];
		grown[count] = item;
		Free(items);
		return grown;
	}

	// Device and level control
	public static void BeginScene(NativeDevice* d) { d->InScene = 1; }
	public static void EndScene(NativeDevice* d) { d->InScene = 0; d->Scenes++; }
	public static void SetOption(NativeDevice* d, bool option) { d->Option = option ? 1 : 0; }
	public static void SetDimensions(NativeDevice* d, int width, int height) { d->Width = width; d->Height = height; }
	public static long ComputeOffset(NativeDevice* d, long row) { return row * d->Width * 4; }
	public static void ApplyLevel(NativeLevelControl* l, int level) { l->Level = level; }

	public static bool TryProcess(NativeDevice* d, NativeFrame* frame, int* processed)
	{
		*processed = 0;
		if (d->InScene == 0 || frame == null)
			return false;
		*processed = d->Width * d->Height;
		d->FramesProcessed++;
		return true;
	}

	// Script engine
	public static NativeContext* ConstructContext(NativeContext* c, int a, int b) { return c; }

	public static void DefineGlobal(NativeContext* c, string name, string value)
	{
		c->GlobalNames = (char**)Append((void**)c->GlobalNames, c->GlobalCount, (void*)Marshal.StringToHGlobalUni(name));
		c->GlobalValues = (char**)Append((void**)c->GlobalValues, c->GlobalCount, (void*)Marshal.StringToHGlobalUni(value));
		c->GlobalCount++;
	}

	public static void Destroy(NativeContext* c)
	{
		for (int i = 0; i < c->GlobalCount; i++) {
			Free(c->GlobalNames[i]);
			Free(c->GlobalValues[i]);
		}
		Free(c->GlobalNames);
		Free(c->GlobalValues);
		*c = default(NativeContext);
	}

	// Cursor
	public static void SetCursorPosition(NativeCursorHandle* c, uint x, uint y) { c->X = x; c->Y = y; }
	public static uint GetCursorX(NativeCursorHandle* c) { return c->X; }
	public static uint GetCursorY(NativeCursorHandle* c) { return c->Y; }
	public static void SetCursorVisible(NativeCursorHandle* c, bool visible) { c->Visible = (byte)(visible ? 1 : 0); }

	public static void SetCursorRegion(NativeCursorHandle* c, uint x, uint y, uint height, uint width)
	{
		c->RegionX = (int)x;
		c->RegionY = (int)y;
		c->RegionHeight = (int)height;
		c->RegionWidth = (int)width;
	}

	// Renderer and render stacks
	public static NativeRendererHandle* ConstructRenderer(NativeRendererHandle* r)
	{
		r->Id = (uint)Interlocked.Increment(ref lastRendererId);
		return r;
	}

	public static void RenderStack(NativeRendererHandle* r, NativeStackHandle* s) { r->Frames++; r->LastStackCount = s->Count; }
	public static NativeStackHandle* ConstructStack(NativeStackHandle* s) { return s; }
	public static uint GetStackCount(NativeStackHandle* s) { return (uint)s->Count; }
	public static void ResetStack(NativeStackHandle* s) { s->Count = 0; }

	public static void StackAddRenderer(NativeStackHandle* s, NativeRendererHandle* r)
	{
		s->Renderers = (NativeRendererHandle**)Append((void**)s->Renderers, s->Count, r);
		s->Count++;
	}

	public static bool StackContains(NativeStackHandle* s, uint id)
	{
		for (int i = 0; i < s->Count; i++)
			if (s->Renderers[i]->Id == id)
				return true;
		return false;
	}

	public static bool StackContainsRenderer(NativeStackHandle* s, NativeRendererHandle* r)
	{
		for (int i = 0; i < s->Count; i++)
			if (s->Renderers[i] == r)
				return true;
		return false;
	}

	public static void Delete(NativeStackHandle* s)
	{
		if (s != null)
			Free(s->Renderers);
		Free(s);
	}

	// Content layer
	public static NativeErrorCode OpenStream(NativeObject* content, string url, NativeStream** stream)
	{
		*stream = null;
		Uri uri;
		string path = url;
		if (Uri.TryCreate(url, UriKind.Absolute, out uri)) {
			if (!uri.IsFile)
				return NativeErrorCode.NotSupported;
			path = uri.LocalPath;
		}
		byte[] bytes;
		try {
			bytes = File.ReadAllBytes(path);
		}
		catch (Exception) {
			return NativeErrorCode.IOError;
		}
		NativeStream* s = (NativeStream*)Allocate(sizeof(NativeStream));
		s->Data = (byte*)Allocate(bytes.Length);
		Marshal.Copy(bytes, 0, (IntPtr)s->Data, bytes.Length);
		s->Length = bytes.Length;
		content->StreamsOpened++;
		*stream = s;
		return NativeErrorCode.Success;
	}

	public static int ReadStream(NativeStream* s, byte* buffer, int count)
	{
		long n = Math.Min(count, s->Length - s->Position);
		if (n <= 0)
			return 0;
		Buffer.MemoryCopy(s->Data + s->Position, buffer, count, n);
		s->Position += n;
		return (int)n;
	}

	public static long SeekStream(NativeStream* s, long offset, SeekOrigin origin)
	{
		long start = origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.Current ? s->Position : s->Length;
		s->Position = start + offset;
		return s->Position;
	}

	public static long StreamLength(NativeStream* s) { return s->Length; }

	public static void CloseStream(NativeStream* s)
	{
		Free(s->Data);
		Free(s);
	}
}
