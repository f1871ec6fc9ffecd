/*
 * Declares one static class that holds shared fixed-address state and native entry points for C
 * runtime, Win32 file, registry, event, serial-port and COM calls, C++ standard-library string,
 * stream and exception objects, and a family of com* tag routines. No method here has a managed
 * body: each is extern, so every call crosses into native code, either through a DllImport with an
 * explicit calling convention or through MethodImpl(Unmanaged) alone. The static fields carry
 * FixedAddressValueType, so their addresses stay constant for their lifetime and native code can
 * keep pointers into them. The calling convention on each import decides how arguments are passed.
 * ThisCall entries take the native object as their first argument, StdCall entries follow the
 * Win32 convention, and Cdecl entries follow the C runtime one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Has no instance members. Every field and method is static, so callers reach them as Module1.Name
/// and any write to a field is seen by all callers in the same domain.
/// </summary>
internal class Module1
{
	/// <summary>
	/// A static int at a fixed address, zero until assigned. Because its address does not move
	/// during garbage collection, a pointer to it stays valid. That makes it usable with natives
	/// that take int*, such as InterlockedIncrement and InterlockedDecrement, which update it
	/// atomically.
	/// </summary>
	[FixedAddressValueType]
	internal static int PendingCount;

	/// <summary>
	/// A value of NativeInterop.Progress.State kept at a fixed address, so native code may hold a
	/// pointer to it. Its size and layout come from that type and not from here.
	/// </summary>
	[FixedAddressValueType]
	internal static NativeInterop.Progress.State ProgressStateA;

	/// <summary>
	/// A fixed-address managed bool. Like any static bool, it starts false until something assigns
	/// it.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsInitialized;

	/// <summary>
	/// A fixed-address Progress.State slot. The four Progress.State fields in this class are
	/// separate storage, so writing one never changes another.
	/// </summary>
	[FixedAddressValueType]
	internal static NativeInterop.Progress.State ActiveState;

	/// <summary>
	/// A fixed-address int that starts at zero, like PendingCount.
	/// </summary>
	[FixedAddressValueType]
	internal static int RetryCount;

	/// <summary>
	/// Another independent fixed-address Progress.State slot, laid out as that type defines.
	/// </summary>
	[FixedAddressValueType]
	internal static NativeInterop.Progress.State ReadyState;

	/// <summary>
	/// A fixed-address Progress.State slot, distinct from the three other fields of the same type.
	/// </summary>
	[FixedAddressValueType]
	internal static NativeInterop.Progress.State FinalState;

	/// <summary>
	/// Unsigned and fixed in place. As a uint it cannot hold a negative value; incrementing past
	/// 4294967295 wraps to 0 unless the code runs checked.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static uint __exit_list_size_app_domain;

	/// <summary>
	/// A pointer to a slot holding a parameterless unmanaged function pointer, and null until set.
	/// When it and __onexitend_app_domain point into the same table, end minus begin counts the
	/// slots between them. For example, with 4-byte pointers, a begin of 0x1000 and an end of
	/// 0x1010 span four slots.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Has the same type as __onexitbegin_app_domain, so pointer arithmetic between the two is
	/// measured in function-pointer slots, not bytes.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// An untyped pointer that is null until assigned. It must be cast to a concrete pointer type
	/// before any dereference.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* ExitTablePointer;

	/// <summary>
	/// A fixed-address int, zero until something sets it.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitFlags;

	/// <summary>
	/// Has no DllImport. MethodImplOptions.Unmanaged marks the body as native code resolved inside
	/// this image, and PreserveSig keeps the raw void* return with no HRESULT-to-exception
	/// translation.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Cdecl means the caller pops the single int argument. SetLastError=true makes the marshaller
	/// save the thread's last Win32 error right after the call, so Marshal.GetLastWin32Error can
	/// read it before other calls overwrite it.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	/// <summary>
	/// Takes and returns nothing. Like _getFiberPtrId, it is bound to native code inside the image
	/// rather than through an import.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void __security_init_cookie();

	/// <summary>
	/// StdCall is the Win32 convention in which the callee pops the arguments. Under the Win32
	/// Sleep contract that this signature matches, p0 is in milliseconds: 1000 pauses the calling
	/// thread for about a second, and 0 only yields the rest of its time slice.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// Sends a managed string and a managed Exception across a Cdecl boundary. The marshaller
	/// converts both arguments, so native code receives marshalled forms rather than the managed
	/// objects themselves.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ReportMessageWithException(string p0, Exception p1);

	/// <summary>
	/// Takes only the string form of ReportMessageWithException, with no exception argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ReportMessage(string p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ReportUnknown();

	/// <summary>
	/// Takes two Exception arguments in a fixed order, p0 then p1. Swapping them changes which one
	/// the native side receives first.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ReportNestedException(Exception p0, Exception p1);

	/// <summary>
	/// The EventHandler is marshalled as a native function pointer. The caller must keep the
	/// delegate reachable for as long as native code may invoke it, or the collector can reclaim
	/// the thunk behind that pointer.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ReportHandler(EventHandler p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _cexit();

	/// <summary>
	/// Under the C runtime contract this signature matches, a pointer passed through
	/// _encode_pointer and then _decode_pointer comes back unchanged. The encoded value is opaque
	/// and must never be dereferenced directly.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void* _encode_pointer(void* p0);

	/// <summary>
	/// Reverses _encode_pointer. Decoding a value that was never encoded yields an unrelated
	/// address, so only encoded values should be passed in.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _decode_pointer(void* p0);

	/// <summary>
	/// Returns the encoded form of null. A stored encoded pointer can be compared with this result
	/// to test for "empty" without decoding it first.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* _encoded_null();

	/// <summary>
	/// Takes no arguments. Together with abort, it is one of the native routines here that end the
	/// process rather than return.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern void terminate();

	/// <summary>
	/// With ThisCall, p0 travels as the native this pointer (in ECX on x86), so it must point to a
	/// live facet for the whole call. A facet pointer comes back.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern NativeStandardLibrary.locale.facet* DisposeFacet(NativeStandardLibrary.locale.facet* p0);

	/// <summary>
	/// With ThisCall, p0 is the object the call acts on and p1 the other NativeString. Both must
	/// stay valid NativeString pointers until the call returns.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStandardLibrary.NativeString* CopyNativeString(NativeStandardLibrary.NativeString* p0, NativeStandardLibrary.NativeString* p1);

	/// <summary>
	/// With ThisCall and a single argument, p0 is the only input and acts as the native this.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern void ResetNativeString(NativeStandardLibrary.NativeString* p0);

	/// <summary>
	/// Returns a pointer to narrow characters reached through p0. The pointer is read through the
	/// NativeString object, so it should not be used after that object is released.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern sbyte* GetCString(NativeStandardLibrary.NativeString* p0);

	/// <summary>
	/// The @ prefix escapes the C# keyword new so it can be used as the member name. p0 is an
	/// unsigned size, so a negative int cast to uint becomes a huge request.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void delete(void* p0);

	/// <summary>
	/// Releases an untyped block. Its counterpart in this class is AllocateBlock, which returns
	/// void* from a uint size.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void ReleaseBlock(void* p0);

	/// <summary>
	/// Cdecl with one int argument and no result. SetStatusCode has the same shape but is a
	/// separate entry.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void SetExitCode(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetStatusCode(int p0);

	/// <summary>
	/// With ThisCall, p0 is the exception object acted on and p1 the one read from. An exception*
	/// comes back.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStandardLibrary.exception* CopyException(NativeStandardLibrary.exception* p0, NativeStandardLibrary.exception* p1);

	/// <summary>
	/// With ThisCall and one argument, p0 must be a live exception object and is passed as this.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern void ReleaseException(NativeStandardLibrary.exception* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern void abort();

	/// <summary>
	/// Receives the _EXCEPTION_POINTERS record of an exception being filtered and returns an int
	/// filter result to the native unwinder.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// With ThisCall, p0 is the NativeString acted on and p1 a null-terminated narrow string. If
	/// the terminator is missing, the native side reads past the buffer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStandardLibrary.NativeString* AssignFromCString(NativeStandardLibrary.NativeString* p0, sbyte* p1);

	/// <summary>
	/// With ThisCall, p0 is the record acted on and p1 the source record of the same type. A
	/// pointer to that type comes back.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern NativeStandardLibrary.NativeAssignHelperSeven* AssignRecord(NativeStandardLibrary.NativeAssignHelperSeven* p0, NativeStandardLibrary.NativeAssignHelperSeven* p1);

	/// <summary>
	/// Returns an HRESULT as an int. Zero or positive means success and a negative value means
	/// failure, so callers test the sign rather than comparing with one code.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int OleRun(IUnknown* p0);

	/// <summary>
	/// Under the COM contract this StdCall signature matches, p0 is the class id, p1 is the outer
	/// unknown (null when not aggregating), p2 holds the context flags, p3 is the interface id, and
	/// p4 receives the interface pointer. The int result is an HRESULT, negative on failure.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

	/// <summary>
	/// Atomically adds one and returns the new value, so 5 becomes 6 and the call returns 6. The
	/// int* must not move during the call, which fixed-address fields such as PendingCount ensure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int InterlockedIncrement(int* p0);

	/// <summary>
	/// Bound to native code inside the image, like _getFiberPtrId. It takes an HRESULT, an IUnknown
	/// pointer and an interface id.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _com_issue_errorex(int p0, IUnknown* p1, _GUID* p2);

	/// <summary>
	/// Compares wide strings ignoring case. It returns 0 when they match, and a negative or
	/// positive value by sort order otherwise.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int _wcsicmp(char* p0, char* p1);

	/// <summary>
	/// p1 is the destination capacity in wide characters, including the terminator, not in bytes. A
	/// 10-char buffer holding "abcd" can accept at most 5 more characters: 4 + 5 + 1 = 10. The
	/// function returns 0 on success and a nonzero error code otherwise.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int wcscat_s(char* p0, uint p1, char* p2);

	/// <summary>
	/// Sets the event created by CreateEventW to signaled. It returns nonzero on success.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int SetEvent(void* p0);

	/// <summary>
	/// p1 is a timeout in milliseconds. 0 only polls, and 0xFFFFFFFF (INFINITE) waits without
	/// limit. The return is WAIT_OBJECT_0 when the object was signaled and WAIT_TIMEOUT when the
	/// interval ran out.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint WaitForSingleObject(void* p0, uint p1);

	/// <summary>
	/// A critical section must be initialized before any EnterCriticalSection call, and its
	/// _RTL_CRITICAL_SECTION must stay at one address until DeleteCriticalSection.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Deletes the section. Call it only after no thread owns or waits on the section; the section
	/// must then be initialized again before reuse.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Takes and returns nothing. It is a Cdecl entry from the C runtime family declared here.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern void _invalid_parameter_noinfo();

	/// <summary>
	/// With ThisCall, p0 is the exception object being torn down. An exception* comes back.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStandardLibrary.exception* DestroyException(NativeStandardLibrary.exception* p0);

	/// <summary>
	/// p1 is the destination size in bytes and p3 the byte count to copy. Overlapping source and
	/// destination are allowed. A nonzero result means failure, for example when p3 exceeds p1.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

	/// <summary>
	/// p1 is the address of a variable that holds a narrow-string pointer, not the string itself,
	/// so callers pass &amp;ptr.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStandardLibrary.exception* ConstructException(NativeStandardLibrary.exception* p0, sbyte** p1);

	/// <summary>
	/// With ThisCall, p0 is the exception queried. The result is a narrow character pointer read
	/// from it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern sbyte* GetExceptionMessage(NativeStandardLibrary.exception* p0);

	/// <summary>
	/// Raises a native C++ exception described by p1 with p0 as the thrown object. Control does not
	/// come back through a normal return.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// Each EnterCriticalSection must be matched by exactly one LeaveCriticalSection on the same
	/// thread. Re-entering from the owning thread nests, so two enters need two leaves.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Blocks until the calling thread owns the section. It returns immediately if this thread
	/// already owns it, adding one more level that needs a matching leave.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Allocates a length-prefixed string (BSTR) copy of p0. Each non-null result must be released
	/// exactly once with SysFreeString.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern char* SysAllocString(char* p0);

	/// <summary>
	/// Bound to native code in the image. It takes only the int error code, unlike
	/// _com_issue_errorex.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _com_issue_error(int p0);

	/// <summary>
	/// Atomically subtracts one and returns the new value. Going from 1 to 0 returns 0, which lets
	/// the caller tell that it made the last release.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int InterlockedDecrement(int* p0);

	/// <summary>
	/// Frees a string from SysAllocString or SysAllocStringByteLen. A second free of the same
	/// pointer is not allowed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SysFreeString(char* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	/// <summary>
	/// Returns an int size and takes no input. The __Cxx* entries around it all use Cdecl.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxDetectRethrow(void* p0);

	/// <summary>
	/// Takes two untyped pointers and returns an int. __CxxUnregisterExceptionObject takes a void*
	/// plus an int.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Counts wide characters before the terminator, not bytes. "abc" gives 3 while occupying 8
	/// bytes with its terminator.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern uint wcslen(char* p0);

	/// <summary>
	/// No DllImport: the body is native code inside the image. p0 is an unsigned byte size, and the
	/// result is an untyped block that ReleaseBlock accepts.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* AllocateBlock(uint p0);

	/// <summary>
	/// p1 is the destination capacity in characters, including the terminator. Copying "abcd" needs
	/// at least 5. The function returns 0 on success.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int wcscpy_s(char* p0, uint p1, char* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern int _purecall();

	/// <summary>
	/// p0 selects the code page. With p3 set to -1 the source is read up to and including its
	/// terminator. When p5 is 0 nothing is written and the required byte count comes back instead.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	/// <summary>
	/// Counts wide characters up to the terminator. lstrlenA is the narrow counterpart.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int lstrlenW(char* p0);

	/// <summary>
	/// Under the Win32 contract this signature matches, p3 receives the byte count written, and p4
	/// is null for synchronous I/O. The function returns nonzero on success.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

	/// <summary>
	/// Returns the low 32 bits of the new position. p2, when non-null, supplies and receives the
	/// high 32 bits. p3 picks the origin: 0 from the start, 1 from the current position, 2 from the
	/// end.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint SetFilePointer(void* p0, int p1, int* p2, uint p3);

	/// <summary>
	/// Returns the low 32 bits of the size and stores the high 32 bits through p1. A 5 GiB file
	/// returns 1 GiB with 1 stored in p1.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint GetFileSize(void* p0, uint* p1);

	/// <summary>
	/// The reverse of WideCharToMultiByte. With p5 set to 0, it returns the number of wide
	/// characters needed instead of converting.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int lstrlenA(sbyte* p0);

	/// <summary>
	/// p3 receives the bytes read. On a synchronous handle, a successful call that reads 0 bytes
	/// means end of file, not an error.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

	/// <summary>
	/// On failure it returns INVALID_HANDLE_VALUE, which is all bits set, not null. A successful
	/// handle must be closed once with CloseHandle.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

	/// <summary>
	/// Returns nonzero on success. It fails if the directory already exists or the parent path is
	/// missing.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CreateDirectoryW(char* p0, _SECURITY_ATTRIBUTES* p1);

	/// <summary>
	/// Compares at most p2 characters ignoring case. "abcX" and "ABCy" compare equal when p2 is 3.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int _wcsnicmp(char* p0, char* p1, uint p2);

	/// <summary>
	/// Like _wcsnicmp, but case matters, so "abc" and "ABC" differ even when p2 is 3.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int wcsncmp(char* p0, char* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ResetEvent(void* p0);

	/// <summary>
	/// Converts the time value at p1 into the broken-down tm at p0. It returns 0 on success and an
	/// error code otherwise.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _localtime64_s(tm* p0, long* p1);

	/// <summary>
	/// Returns 0 both for "0" and for text with no leading digits, so 0 alone cannot show that
	/// parsing failed.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int _wtoi(char* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _wtol(char* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int wcsncpy_s(char* p0, uint p1, char* p2, uint p3);

	/// <summary>
	/// Returns seconds since the Unix epoch and also stores them through p0 when it is non-null.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern long _time64(long* p0);

	/// <summary>
	/// Milliseconds since system start, wrapping to 0 after about 49.7 days. Unsigned subtraction
	/// of two readings still gives elapsed time across one wrap: 0x100 minus 0xFFFFFF00 is 0x200,
	/// which is 512 ms.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern uint GetTickCount();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int wcscmp(char* p0, char* p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int CloseHandle(void* p0);

	/// <summary>
	/// Turns a broken-down tm back into seconds since the epoch. It returns -1 when the tm cannot
	/// be represented.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern long _mktime64(tm* p0);

	/// <summary>
	/// p1, when non-null, receives where parsing stopped. If that equals p0, no number was read and
	/// the result is 0.0.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern double wcstod(char* p0, char** p1);

	/// <summary>
	/// Enumerates values by index starting at 0. p3 is in/out: it gives the name buffer size in
	/// characters and receives the length. The function returns ERROR_NO_MORE_ITEMS past the last
	/// value.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int RegEnumValueW(HKEY__* p0, uint p1, char* p2, uint* p3, uint* p4, uint* p5, byte* p6, uint* p7);

	/// <summary>
	/// Enumerates subkey names by index from 0. It returns 0 on success and ERROR_NO_MORE_ITEMS
	/// once the index passes the last subkey.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int RegEnumKeyW(HKEY__* p0, uint p1, char* p2, uint p3);

	/// <summary>
	/// Returns the characters required, including the terminator. A result larger than p2 means the
	/// buffer was too small and holds no complete expansion.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint ExpandEnvironmentStringsW(char* p0, char* p1, uint p2);

	/// <summary>
	/// p3 is the registry value type and p5 the byte size of p4. For a wide string, that size
	/// includes the terminator: "ab" is 6 bytes.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int RegSetValueExW(HKEY__* p0, char* p1, uint p2, uint p3, byte* p4, uint p5);

	/// <summary>
	/// p7 receives the opened or created key, which must be closed with RegCloseKey. p8, when
	/// non-null, reports whether the key was created or already existed.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int RegCreateKeyExW(HKEY__* p0, char* p1, uint p2, char* p3, uint p4, uint p5, _SECURITY_ATTRIBUTES* p6, HKEY__** p7, uint* p8);

	/// <summary>
	/// Returns 0 when the variable is absent. When p2 is too small, it returns the size needed,
	/// including the terminator.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint GetEnvironmentVariableW(char* p0, char* p1, uint p2);

	/// <summary>
	/// If the section or key is missing, the default in p2 is copied into p3. The return is the
	/// number of characters copied, excluding the terminator.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint GetPrivateProfileStringW(char* p0, char* p1, char* p2, char* p3, uint p4, char* p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int RegCloseKey(HKEY__* p0);

	/// <summary>
	/// p5 is in/out: the caller's buffer size in bytes in, the bytes stored out. With p4 null, only
	/// the needed size is reported.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

	/// <summary>
	/// On success p2 receives a key handle that must later be released with RegCloseKey.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int RegOpenKeyW(HKEY__* p0, char* p1, HKEY__** p2);

	/// <summary>
	/// Returns p0 minus p1 in seconds as a double: 130 and 100 give 30.0.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern double _difftime64(long p0, long p1);

	/// <summary>
	/// Bound to native code inside the image. It turns a narrow string into a wide one, the reverse
	/// of ConvertToNarrow.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern char* ConvertToWide(sbyte* p0);

	/// <summary>
	/// Returns the character count stored in the BSTR prefix, not a scan for a terminator, so
	/// embedded nulls are counted.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern uint SysStringLen(char* p0);

	/// <summary>
	/// Releases whatever the VARIANT holds and resets its type to empty. The VARIANT must have been
	/// initialized with VariantInit first.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int VariantClear(tagVARIANT* p0);

	/// <summary>
	/// Returns a pseudo-handle that refers to the calling thread wherever it is used. It needs no
	/// CloseHandle.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* GetCurrentThread();

	/// <summary>
	/// Bound to native code inside the image, taking a wide string and returning a narrow one.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern sbyte* ConvertToNarrow(char* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int atoi(sbyte* p0);

	/// <summary>
	/// Copies p1 bytes from p0 into a new BSTR without any conversion. SysStringByteLen then
	/// reports p1.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

	/// <summary>
	/// Counts bytes, not characters: a BSTR holding "abc" gives 6 here and 3 from SysStringLen.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint SysStringByteLen(char* p0);

	/// <summary>
	/// Fills p1 with the file's status. It returns 0 on success and -1 when the path cannot be
	/// read.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int _wstat64i32(char* p0, _stat64i32* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int abs(int p0);

	/// <summary>
	/// p1 nonzero makes a manual-reset event and p2 nonzero starts it signaled. p3 is an optional
	/// name. The returned handle must be closed with CloseHandle.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);

	/// <summary>
	/// p1 is the destination size and p3 the bytes to copy. Overlapping ranges need memmove_s
	/// instead.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	/// <summary>
	/// With p3 set to 0, nothing is written and the required character count is returned instead.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int GetLocaleInfoW(uint p0, uint p1, char* p2, int p3);

	/// <summary>
	/// Each successful LoadLibraryW is balanced by one FreeLibrary. The module stays loaded while
	/// its load count is above zero.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int FreeLibrary(HINSTANCE__* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void OutputDebugStringA(sbyte* p0);

	/// <summary>
	/// Returns null on failure, in which case the last error holds the reason.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern HINSTANCE__* LoadLibraryW(char* p0);

	/// <summary>
	/// Returns 0 when the first p2 bytes match. The sign of the first differing byte pair gives the
	/// order.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int memcmp(void* p0, void* p1, uint p2);

	/// <summary>
	/// Only the low byte of p1 is stored, so a value of 0x1FF fills the memory with 0xFF. The
	/// function returns p0.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* memset(void* p0, int p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int fclose(_iobuf* p0);

	/// <summary>
	/// p2 is the origin: 0 from the start, 1 from the current position, 2 from the end. It returns
	/// 0 on success.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int fseek(_iobuf* p0, int p1, int p2);

	/// <summary>
	/// Reads at most p1 - 1 characters and stops after a newline. It returns null at end of file
	/// when nothing was read.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern sbyte* fgets(sbyte* p0, int p1, _iobuf* p2);

	/// <summary>
	/// On success it returns 0 and stores the stream through p0. The stream must later be closed
	/// with fclose.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int fopen_s(_iobuf** p0, sbyte* p1, sbyte* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern int toupper(int p0);

	/// <summary>
	/// Discards queued serial input and/or output according to the flags in p1.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int PurgeComm(void* p0, uint p1);

	/// <summary>
	/// With p3 nonzero, it waits until the overlapped operation completes. p2 then receives the
	/// bytes transferred.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int GetOverlappedResult(void* p0, _OVERLAPPED* p1, uint* p2, int p3);

	/// <summary>
	/// p1 points to p0 handles. The result is WAIT_OBJECT_0 plus the index of the handle that
	/// fired, so the third handle gives 2 when p2 does not wait for all of them.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern uint WaitForMultipleObjects(uint p0, void** p1, int p2, uint p3);

	/// <summary>
	/// p1 is the destination capacity and p3 the maximum count to copy. The result is terminated
	/// and returns 0 on success.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern uint GetLastError();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int SetCommTimeouts(void* p0, _COMMTIMEOUTS* p1);

	/// <summary>
	/// p1 and p2 are the requested input and output queue sizes in bytes.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int SetupComm(void* p0, uint p1, uint p2);

	/// <summary>
	/// Usual order: GetCommState fills the _DCB, the caller edits fields, then SetCommState applies
	/// them. This keeps any fields the caller does not touch.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int SetCommState(void* p0, _DCB* p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int GetCommState(void* p0, _DCB* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int EscapeCommFunction(void* p0, uint p1);

	/// <summary>
	/// Returns a value from 0 through RAND_MAX. Seeding srand with the same value repeats the same
	/// sequence.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int rand();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void srand(uint p0);

	/// <summary>
	/// Returns null on success. A non-null result is the handle that could not be freed.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* LocalFree(void* p0);

	/// <summary>
	/// VariantInit must run before VariantCopy or VariantClear touch the VARIANT.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void VariantInit(tagVARIANT* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	/// <summary>
	/// MarshalAs(U1) reads the native result as a one-byte bool. Without it, the default four-byte
	/// BOOL marshalling would read three extra bytes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool IsStreamGood(NativeStandardLibrary.ios_base* p0);

	/// <summary>
	/// With ThisCall, p0 is the stream object acted on.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern void CloseFileStream(NativeStandardLibrary.NativeFileStream* p0);

	/// <summary>
	/// With ThisCall, p0 is the stream acted on and p1 a wide path. The three ints follow, and the
	/// same stream pointer type comes back.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern NativeStandardLibrary.NativeFileStream* OpenFileStream(NativeStandardLibrary.NativeFileStream* p0, char* p1, int p2, int p3, int p4);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern char* comGetTagFields(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern char* comGetAllTagDataFields();

	/// <summary>
	/// Takes a narrow string and an int and returns a wide string. Input and output widths differ,
	/// so converters such as ConvertToWide and ConvertToNarrow bridge them.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern char* comTagListItemGet(sbyte* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int comTagListItemCount(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int comGetBlockCount(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern char* comGetTagData(void* p0, sbyte* p1);

	/// <summary>
	/// Takes an untyped object pointer plus two narrow strings. The read counterpart,
	/// comGetTagData, returns wide text instead.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void comSetTagData(void* p0, sbyte* p1, sbyte* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int comGetTagFormat(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern char* comGetTagBlock(void* p0, int p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int comGetTagType(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern int comGetTagUtilsVersion();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void comDestroyTagData(void* p0);

	/// <summary>
	/// Returns an untyped pointer of the kind the other com* entries taking void* accept.
	/// comDestroyTagData takes the same void* type.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* comCreateTagFromData(int p0, sbyte* p1);

	/// <summary>
	/// Builds an object from two ints and returns it as an untyped pointer.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* comCreateTagObject(int p0, int p1);
}
