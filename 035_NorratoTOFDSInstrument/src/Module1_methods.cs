/*
 * Tracks when the native module starts and stops, using reason fields that treat uint.MaxValue as
 * unset. Startup and teardown share a reference count, InitializedCount, so cleanup runs only for
 * the caller that brings it to zero. A failure message travels in a GCHandle whose pointer is
 * stored inside the native support block. A lock object with its own count guards on-exit lists,
 * which begin as 128-byte buffers. Facets are kept in a linked list that is freed at module exit.
 * Formula callbacks turn wide native strings into managed strings for FormulaValueProviderLink,
 * and copy helpers duplicate instrument part records at fixed byte offsets.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using Norrato.TOFDS.Instrument.BonanzaTD;

internal partial class Module1
{
    /// <summary>
    /// uint.MaxValue is the only value that means unset, so any other value counts as set,
    /// including 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonSet()
    {
        int isSet;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            isSet = 0;
        }
        else
        {
            isSet = 1;
        }
        return isSet != 0;
    }

    /// <summary>
    /// Only the value 1 matches, so the unset sentinel uint.MaxValue is never read as attach.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessAttach() => __native_dllmain_reason == 1;

    /// <summary>
    /// Only 0 matches, so an unset reason (uint.MaxValue) is never mistaken for detach.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessDetach() => __native_dllmain_reason == 0;

    /// <summary>
    /// Uses the same uint.MaxValue sentinel as IsDllMainReasonSet, but checks the separate vcclrit
    /// reason field.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsVcclritReasonSet()
    {
        int isSet;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            isSet = 0;
        }
        else
        {
            isSet = 1;
        }
        return isSet != 0;
    }

    /// <summary>
    /// Returns true in three cases: the DLL-main reason is unset, the vcclrit reason is set, or the
    /// DLL-main reason is neither 1 nor 0. For example, reason 2 with no vcclrit reason gives true,
    /// while reason 1 with no vcclrit reason gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNeutralDllState()
    {
        int hasDllMainReason;
        int hasVcclritReason;
        int isNeutral;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            hasDllMainReason = 0;
        }
        else
        {
            hasDllMainReason = 1;
        }
        // An unset DLL-main reason returns at once, so the vcclrit field is read only when a
        // DLL-main reason exists.
        if (hasDllMainReason == 0) return true;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            hasVcclritReason = 0;
        }
        else
        {
            hasVcclritReason = 1;
        }
        if (hasVcclritReason != 0)
        {
            return true;
        }
        if (__native_dllmain_reason != 1 && __native_dllmain_reason != 0)
        {
            isNeutral = 1;
        }
        else
        {
            isNeutral = 0;
        }
        return isNeutral != 0;
    }

    /// <summary>
    /// Ignores the cookie and always reports 0, so it can be handed to code that expects a callback
    /// with this shape.
    /// </summary>
    internal static unsafe int NoOpCookieCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsStartupInProgress()
    {
        int inProgress;
        // Because && binds tighter than ||, the uninitialized startup-state test qualifies only
        // the vcclrit branch. A DLL-main initialization that is needed but not done counts as in
        // progress whatever the startup state is.
        if (NeedsDllMainInitialization() && !DllMainInitialized || NeedsVcclritInitialization() && !VcclritInitialized && __native_startup_state == __enative_startup_state.__uninitialized)
        {
            inProgress = 1;
        }
        else
        {
            inProgress = 0;
        }
        return inProgress != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsFlagSet() => StartupFlag;

    /// <summary>
    /// OnAppExit does nothing while RetryCount is zero, so this call disables the exit path until
    /// RetryCount is set again.
    /// </summary>
    internal static void ResetExitPending()
    {
        RetryCount = 0;
    }

    /// <summary>
    /// Clearing PendingCount re-arms the one-shot Interlocked.Exchange in OnAppExit, so the next
    /// exit event can run the callback again.
    /// </summary>
    internal static void ResetExitCallbackFlag()
    {
        PendingCount = 0;
    }

    internal static void ClearHandlerRegistered()
    {
        IsInitialized = false;
    }

    /// <summary>
    /// Each of these four resets sets a different state field to Stop, so a caller must pick the
    /// method that matches the field it means to stop.
    /// </summary>
    internal static void ResetProgressStateH()
    {
        ReadyState = NativeInterop.Progress.State.Stop;
    }

    internal static void ResetProgressStateC()
    {
        ActiveState = NativeInterop.Progress.State.Stop;
    }

    internal static void ResetProgressStateK()
    {
        FinalState = NativeInterop.Progress.State.Stop;
    }

    internal static void ResetProgressStateX()
    {
        ProgressStateA = NativeInterop.Progress.State.Stop;
    }

    /// <summary>
    /// The message is stored before the work starts. If a later failure reads the block through
    /// GetNativeHandleMessage, it reports this stage rather than an earlier one.
    /// </summary>
    internal unsafe static void ReportAppDomainInitFailure(NativeInterop.LanguageSupport* support)
    {
        SetNativeHandleMessage((NativeHandleBlock*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomainCore();
    }

    /// <summary>
    /// Follows the same message-first pattern, then hands OnAppExit to ReportHandler as an
    /// EventHandler.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void RegisterUnloadEvents(NativeInterop.LanguageSupport* support)
    {
        SetNativeHandleMessage((NativeHandleBlock*)support, "The C++ module failed to load during registration for the unload events.\n");
        ReportHandler(new EventHandler(OnAppExit));
    }

    internal static void InvokeAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback and clears DllMainInitialized. It calls _cexit only when
    /// NativeStarted is set, and it clears that flag and resets the startup state so a second call
    /// does not repeat the runtime shutdown. VcclritInitialized is cleared last, and the cookie is
    /// ignored.
    /// </summary>
    internal static unsafe int RunExitCallbacks(void* cookie)
    {
        _exit_callback();
        DllMainInitialized = false;
        if (NativeStarted)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            NativeStarted = false;
        }
        VcclritInitialized = false;
        return 0;
    }

    /// <summary>
    /// Runs at most once per arming. RetryCount must be nonzero, and the exchange of PendingCount
    /// from 0 to 1 admits only the first caller, even when exit events arrive on several threads.
    /// </summary>
    [PrePrepareMethod, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnAppExit(object source, EventArgs arguments)
    {
        if (RetryCount != 0 && Interlocked.Exchange(ref PendingCount, 1) == 0)
        {
            // The decrement result is captured before the callback. With a count of 2, a first
            // exit drops it to 1 and skips cleanup, and a second drops it to 0 and runs
            // CleanupModule.
            bool isLastReference = Interlocked.Decrement(ref InitializedCount) == 0;
            _app_exit_callback();
            if (isLastReference)
            {
                CleanupModule();
            }
        }
    }

    /// <summary>
    /// Undoes the increment made by InitializeNativeModule when initialization fails, running the
    /// exit callback and cleaning up if this was the last reference. Exceptions raised during that
    /// cleanup are reported together with innerException instead of propagating.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void OnDomainUnloadFailure(NativeInterop.LanguageSupport* support, Exception innerException)
    {
        try
        {
            bool isLastReference;
            isLastReference = Interlocked.Decrement(ref InitializedCount) == 0;
            InvokeAppExitCallback();
            if (isLastReference)
            {
                CleanupModule();
            }
        }
        catch (Exception ex)
        {
            ReportNestedException(innerException, ex);
        }
        catch
        {
            // A bare catch also traps thrown objects that are not Exception, so there is no
            // exception object to pass and null is reported instead.
            ReportNestedException(innerException, null);
        }
    }

    /// <summary>
    /// Records a generic failure message, increments InitializedCount and runs
    /// InitializeModuleCore. On any failure it rolls the count back through OnDomainUnloadFailure
    /// and reports whatever message the block holds at that moment.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void InitializeNativeModule(NativeInterop.LanguageSupport* support)
    {
        bool countIncremented = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetNativeHandleMessage((NativeHandleBlock*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment sits in the finally block of an empty try inside a constrained
                // region, so a thread abort cannot land between the increment and setting
                // countIncremented. The catch blocks rely on that flag to know whether a rollback
                // is owed.
                Interlocked.Increment(ref InitializedCount);
                countIncremented = true;
            }
            InitializeModuleCore(support);
        }
        catch (Exception ex)
        {
            if (countIncremented)
            {
                OnDomainUnloadFailure(support, ex);
            }
            // The message reported here is the last one stored in the block: the generic text set
            // above, or a more specific one set by a later stage.
            ReportMessageWithException(GetNativeHandleMessage((NativeHandleBlock*)support), ex);
        }
        catch
        {
            if (countIncremented)
            {
                OnDomainUnloadFailure(support, null);
            }
            ReportMessageWithException(GetNativeHandleMessage((NativeHandleBlock*)support), null);
        }
    }

    /// <summary>
    /// Returns the same pointer it was given, so the allocation can be chained inside an
    /// expression.
    /// </summary>
    internal static unsafe NativeInterop.LanguageSupport* AllocateNativeHandle(NativeInterop.LanguageSupport* support)
    {
        AllocNativeGCHandle((NativeHandleBlock*)support);
        return support;
    }

    internal unsafe static void FreeNativeHandleWrapper(NativeInterop.LanguageSupport* support)
    {
        FreeNativeHandle((NativeHandleBlock*)support);
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its pointer as a 32-bit value in the
    /// block's first four bytes. SetNativeHandleMessage and GetNativeHandleMessage later recover
    /// the handle from there, and FreeNativeHandle must release it exactly once.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static NativeHandleBlock* AllocNativeGCHandle(NativeHandleBlock* block)
    {
        IntPtr ptr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)block = ptr.ToInt32();
        return block;
    }

    /// <summary>
    /// Frees the handle and zeroes the stored value. After this, the accessors must not be used on
    /// the block until AllocNativeGCHandle runs again, because GCHandle.FromIntPtr rejects a zero
    /// pointer.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeNativeHandle(NativeHandleBlock* block)
    {
        IntPtr ptr = new IntPtr(*(int*)block);
        GCHandle handle = GCHandle.FromIntPtr(ptr);
        handle.Free();
        *(int*)block = 0;
    }

    /// <summary>
    /// Replaces the handle's target, so the previous message string is no longer referenced by the
    /// block.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static NativeHandleBlock* SetNativeHandleMessage(NativeHandleBlock* block, string t)
    {
        IntPtr ptr = new IntPtr(*(int*)block);
        GCHandle handle = GCHandle.FromIntPtr(ptr);
        handle.Target = t;
        return block;
    }

    /// <summary>
    /// A handle that has never been given a message returns null, because its target is still the
    /// null it was allocated with.
    /// </summary>
    internal unsafe static string GetNativeHandleMessage(NativeHandleBlock* block)
    {
        IntPtr ptr = new IntPtr(*(int*)block);
        GCHandle handle = GCHandle.FromIntPtr(ptr);
        return (string)handle.Target;
    }

    /// <summary>
    /// Returns the GCHandle boxed as a ValueType, which lets the method return null when
    /// ExitTablePointer is unset.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static ValueType GetManagedHandleValue()
    {
        if (ExitTablePointer != null)
        {
            IntPtr ptr = new IntPtr(ExitTablePointer);
            return GCHandle.FromIntPtr(ptr);
        }
        return null;
    }

    [DebuggerStepThrough]
    internal static unsafe void SetManagedHandleValue(object value)
    {
        // The pointer is cleared before StoreManagedHandle records the new value, so no stale
        // pointer survives the store.
        ExitTablePointer = null;
        StoreManagedHandle(value);
    }

    /// <summary>
    /// Decides only from whether GetManagedLock yields an object; no separate flag is consulted.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsManagedHandleAllocated()
    {
        int allocated;
        if (GetManagedLock() == null)
        {
            allocated = 0;
        }
        else
        {
            allocated = 1;
        }
        return allocated != 0;
    }

    /// <summary>
    /// ExitFlags counts the users of the lock object. The first caller creates the object and sets
    /// the count to 0 so the increment below leaves 1, and each later caller adds one.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void EnsureManagedHandle()
    {
        if (!IsManagedHandleAllocated())
        {
            object lockObject = new object();
            ExitTablePointer = null;
            StoreManagedHandle(lockObject);
            ExitFlags = 0;
        }
        ExitFlags++;
    }

    /// <summary>
    /// Each call must pair with one EnsureManagedHandle. For example, two ensures give 2, and the
    /// second release drops the count to 0 and releases the handle, so the next ensure builds a
    /// fresh lock object.
    /// </summary>
    [DebuggerStepThrough]
    internal static void ReleaseLockCount()
    {
        ExitFlags--;
        if (ExitFlags == 0)
        {
            ReleaseManagedHandle();
        }
    }

    [DebuggerStepThrough]
    internal static void EnterLock()
    {
        // Assumes the lock object already exists, since Monitor.Enter throws ArgumentNullException
        // for null. It must pair with ExitLock on the same thread.
        Monitor.Enter(GetManagedLock());
    }

    [DebuggerStepThrough]
    internal static void ExitLock()
    {
        Monitor.Exit(GetManagedLock());
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        // Returns false without locking when no lock object exists. Callers should call
        // TryExitLock only when this returned true.
        bool result = false;
        if (IsManagedHandleAllocated())
        {
            Monitor.Enter(GetManagedLock());
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool result = false;
        if (IsManagedHandleAllocated())
        {
            Monitor.Exit(GetManagedLock());
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureAndCheckHandle()
    {
        // Always adds one to the lock count, even though the caller only sees whether the lock
        // object exists afterwards. The count must be balanced later either way.
        EnsureManagedHandle();
        return IsManagedHandleAllocated();
    }

    /// <summary>
    /// Behaves the same as ReleaseLockCount: it decrements ExitFlags and releases the handle when
    /// the count reaches zero.
    /// </summary>
    [DebuggerStepThrough]
    internal static void ReleaseLockCountOnExit()
    {
        ExitFlags--;
        if (ExitFlags == 0)
        {
            ReleaseManagedHandle();
        }
    }

    /// <summary>
    /// Allocates 128 bytes as 32 entries of 4 bytes each and stores the encoded start pointer.
    /// Setting the end equal to the start marks the list as empty. Returns 1 only when the lock
    /// object is available, otherwise 0 with nothing allocated.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool expected = true;
        int result = 0;
        if (EnsureAndCheckHandle() == expected)
        {
            IntPtr ptr = Marshal.AllocHGlobal(128);
            ExitListBegin = (delegate*<void>*)_encode_pointer(ptr.ToPointer());
            ExitListEnd = ExitListBegin;
            ExitListSize = 32;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Builds the per-appdomain list the same way, but returns 1 even when the lock object is
    /// unavailable and no buffer was allocated.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        bool expected = true;
        if (EnsureAndCheckHandle() == expected)
        {
            IntPtr ptr = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(ptr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }
        return 1;
    }

    /// <summary>
    /// Copies nothing and returns the target unchanged, so the assignment can still be chained.
    /// </summary>
    [SpecialName]
    internal static unsafe NativeStandardLibrary._Container_base_aux* AssignContainerBase(NativeStandardLibrary._Container_base_aux* target, NativeStandardLibrary._Container_base_aux* source)
    {
        return target;
    }

    /// <summary>
    /// Reads the message string stored 12 bytes into the error object; GetRuntimeErrorMessage reads
    /// the same offset.
    /// </summary>
    internal unsafe static sbyte* GetLogicErrorMessage(NativeStandardLibrary.logic_error* error)
    {
        return GetCString((NativeStandardLibrary.NativeString*)((byte*)error + 12));
    }

    internal unsafe static sbyte* GetRuntimeErrorMessage(NativeStandardLibrary.runtime_error* error)
    {
        return GetCString((NativeStandardLibrary.NativeString*)((byte*)error + 12));
    }

    /// <summary>
    /// A nonzero result from the registration ends the process through abort instead of returning
    /// to the caller.
    /// </summary>
    internal unsafe static void _AtModuleExit_m(delegate*<void> pf)
    {
        if (_atexit_m_appdomain(pf) != 0)
        {
            abort();
        }
    }

    internal unsafe static NativeStandardLibrary._Fac_node* InitFacetNode(NativeStandardLibrary._Fac_node* node, NativeStandardLibrary._Fac_node* _Nextarg, NativeStandardLibrary.locale.facet* _Facptrarg)
    {
        *(NativeStandardLibrary._Fac_node**)node = _Nextarg;
        *(NativeStandardLibrary.locale.facet**)((byte*)node + 4) = _Facptrarg;
        return node;
    }

    /// <summary>
    /// Empties the facet list from its head. SetStatusCode runs in the outer finally only if
    /// SetExitCode ran first, and the constrained inner finally keeps those two calls paired.
    /// </summary>
    internal unsafe static void _Fac_tidy_m()
    {
        NativeStandardLibrary._Fac_node* node;
        int state = 0;
        bool stateSet = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                SetExitCode(state);
                stateSet = true;
            }
            while (FacetListHead != null)
            {
                node = FacetListHead;
                // The head is advanced before the node is destroyed, so FacetListHead never points
                // at freed memory.
                FacetListHead = *(NativeStandardLibrary._Fac_node**)FacetListHead;
                DestroyFacetNode(node, 1u);
            }
        }
        finally
        {
            if (stateSet)
            {
                SetStatusCode(state);
            }
        }
    }

    /// <summary>
    /// Always releases the node's contents. Bit 0 of flags also frees the node itself, and in that
    /// case the returned pointer no longer points at live memory.
    /// </summary>
    internal unsafe static void* DestroyFacetNode(NativeStandardLibrary._Fac_node* node, uint flags)
    {
        ReleaseFacetNode(node);
        if ((flags & 1) != 0)
        {
            delete((void*)node);
        }
        return (void*)node;
    }

    /// <summary>
    /// Prepends the facet to FacetListHead. Scheduling _Fac_tidy_m only while the list is empty
    /// means cleanup is registered again each time an emptied list gets a new entry.
    /// </summary>
    internal unsafe static void RegisterFacet(NativeStandardLibrary.locale.facet* facet)
    {
        if (FacetListHead == null)
        {
            _AtModuleExit_m(&_Fac_tidy_m);
        }
        NativeStandardLibrary._Fac_node* ptr = (NativeStandardLibrary._Fac_node*)@new(8u);
        bool constructed = false;
        NativeStandardLibrary._Fac_node* result;
        try
        {
            if (ptr != null)
            {
                *(NativeStandardLibrary._Fac_node**)ptr = FacetListHead;
                *(NativeStandardLibrary.locale.facet**)((byte*)ptr + 4) = facet;
                result = ptr;
            }
            else
            {
                result = null;
            }
            constructed = true;
        }
        finally
        {
            // The node is deleted only if setting its fields did not finish, so a node that was
            // built is never freed here.
            if (!constructed)
            {
                delete((void*)ptr);
            }
        }
        FacetListHead = result;
    }

    /// <summary>
    /// Like AssignContainerBase, it copies nothing and returns the target.
    /// </summary>
    [SpecialName]
    internal static unsafe NativeStandardLibrary.NativeBlock* AssignBlock(NativeStandardLibrary.NativeBlock* target, NativeStandardLibrary.NativeBlock* source)
    {
        return target;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // Uses the module that contains NativeInterop.ThisModule, which is the module that
        // ResolveFunctionPointer resolves tokens against.
        return typeof(NativeInterop.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The incoming pointer value is treated as a metadata method token, cast to int and
        // resolved against this module to the method's native entry point.
        IntPtr ptr = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        return (delegate*<void*>)ptr.ToPointer();
    }

    internal unsafe static void DestroyTokenParse(tagTokenParse* tokenParse)
    {
        // tagTokenParse begins with a tstring, so destroying the whole structure means destroying
        // that string at offset 0.
        DestroyTString((tstring*)tokenParse);
    }

    internal unsafe static void ApplyFormulaState(CFormulaOwnerProxy* owner, char* szState)
    {
        string sState = null;
        IntPtr instance = new IntPtr(owner);
        IntPtr intPtr2 = new IntPtr(szState);
        // The length comes from wcslen, so the copy stops at the terminator. The owner pointer
        // passed as an IntPtr is how FormulaValueProviderLink finds the matching managed instance.
        sState = Marshal.PtrToStringAuto(intPtr2, (int)wcslen(szState));
        FormulaValueProviderLink.ApplyState(instance, sState);
    }

    internal unsafe static void JumpToFormulaState(CFormulaOwnerProxy* owner, char* szState)
    {
        string sState = null;
        IntPtr instance = new IntPtr(owner);
        IntPtr intPtr2 = new IntPtr(szState);
        sState = Marshal.PtrToStringAuto(intPtr2, (int)wcslen(szState));
        FormulaValueProviderLink.JumpToState(instance, sState);
    }

    internal unsafe static void AuditFormulaMessage(CFormulaOwnerProxy* owner, char* szMessage)
    {
        string sMessage = null;
        IntPtr instance = new IntPtr(owner);
        IntPtr intPtr2 = new IntPtr(szMessage);
        sMessage = Marshal.PtrToStringAuto(intPtr2, (int)wcslen(szMessage));
        FormulaValueProviderLink.AuditMessage(instance, sMessage);
    }

    internal unsafe static void TagFormulaCommands(CFormulaOwnerProxy* owner, char* szMessage)
    {
        string sCommands = null;
        IntPtr instance = new IntPtr(owner);
        IntPtr intPtr2 = new IntPtr(szMessage);
        sCommands = Marshal.PtrToStringAuto(intPtr2, (int)wcslen(szMessage));
        // Follows the same conversion as the state and message callbacks but forwards to
        // TagCommands.
        FormulaValueProviderLink.TagCommands(instance, sCommands);
    }

    /// <summary>
    /// Both pointers are read without a null check, so each must point at a terminated string. The
    /// name is converted before the value.
    /// </summary>
    internal unsafe static void SetFormulaVariable(CFormulaOwnerProxy* owner, char* szParamName, char* szParamValue)
    {
        string sValue;
        string sName = null;
        sValue = null;
        IntPtr intPtr = new IntPtr(szParamName);
        sName = Marshal.PtrToStringAuto(intPtr, (int)wcslen(szParamName));
        IntPtr intPtr2 = new IntPtr(szParamValue);
        sValue = Marshal.PtrToStringAuto(intPtr2, (int)wcslen(szParamValue));
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.SetVariable(instance, sName, sValue);
    }

    internal unsafe static void RestartFormulaSample(CFormulaOwnerProxy* owner)
    {
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.RestartSample(instance);
    }

    /// <summary>
    /// A null szError is forwarded as a null string instead of being converted. NextSample can
    /// therefore tell "no error" apart from an empty message.
    /// </summary>
    internal unsafe static void NextFormulaSample(CFormulaOwnerProxy* owner, char* szError)
    {
        string sError = null;
        sError = null;
        if (szError != null)
        {
            IntPtr intPtr = new IntPtr(szError);
            sError = Marshal.PtrToStringAuto(intPtr, (int)wcslen(szError));
        }
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.NextSample(instance, sError);
    }

    internal unsafe static void NextFormulaState(CFormulaOwnerProxy* owner)
    {
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.NextState(instance);
    }

    /// <summary>
    /// Uses the same null handling as NextFormulaSample, forwarding to PauseSample.
    /// </summary>
    internal unsafe static void PauseFormulaSample(CFormulaOwnerProxy* owner, char* szError)
    {
        string sMessage = null;
        sMessage = null;
        if (szError != null)
        {
            IntPtr intPtr = new IntPtr(szError);
            sMessage = Marshal.PtrToStringAuto(intPtr, (int)wcslen(szError));
        }
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.PauseSample(instance, sMessage);
    }

    /// <summary>
    /// Uses the same null handling, forwarding to Warning.
    /// </summary>
    internal unsafe static void WarnFormula(CFormulaOwnerProxy* owner, char* szError)
    {
        string sMessage = null;
        sMessage = null;
        if (szError != null)
        {
            IntPtr intPtr = new IntPtr(szError);
            sMessage = Marshal.PtrToStringAuto(intPtr, (int)wcslen(szError));
        }
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.Warning(instance, sMessage);
    }

    /// <summary>
    /// Uses the same null handling, forwarding to EndSequence.
    /// </summary>
    internal unsafe static void EndFormulaSequence(CFormulaOwnerProxy* owner, char* szError)
    {
        string sError = null;
        sError = null;
        if (szError != null)
        {
            IntPtr intPtr = new IntPtr(szError);
            sError = Marshal.PtrToStringAuto(intPtr, (int)wcslen(szError));
        }
        IntPtr instance = new IntPtr(owner);
        FormulaValueProviderLink.EndSequence(instance, sError);
    }

    /// <summary>
    /// Returns the provider's answer unchanged, marshalled as a one-byte bool for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsFormulaOptionInstalled(CFormulaOwnerProxy* owner, char* szOption)
    {
        string sOption = null;
        IntPtr intPtr = new IntPtr(szOption);
        sOption = Marshal.PtrToStringAuto(intPtr, (int)wcslen(szOption));
        IntPtr instance = new IntPtr(owner);
        return FormulaValueProviderLink.IsOptionInstalled(instance, sOption);
    }

    internal unsafe static void ProcessFormulaFileData(CFormulaOwnerProxy* owner, tstring* sFilename, tstring* sData)
    {
    }

    internal unsafe static void ReleaseFormulaOwner(CFormulaOwnerProxy* owner)
    {
        DestroyFormulaOwner((CFormulaOwner*)owner);
    }

    /// <summary>
    /// Offset 0 is left untouched. Strings are assigned through AssignTString at 12-byte spacing
    /// (8, 20, 32, 44, then 72, 84), and the ints at 4 and 56 to 68 are copied by value.
    /// </summary>
    internal unsafe static void CopyScheduleFields(CSchedule* target, CSchedule* cCopy)
    {
        *(int*)((byte*)target + 4) = *(int*)((byte*)cCopy + 4);
        AssignTString((tstring*)((byte*)target + 8), (tstring*)((byte*)cCopy + 8));
        AssignTString((tstring*)((byte*)target + 20), (tstring*)((byte*)cCopy + 20));
        AssignTString((tstring*)((byte*)target + 32), (tstring*)((byte*)cCopy + 32));
        AssignTString((tstring*)((byte*)target + 44), (tstring*)((byte*)cCopy + 44));
        *(int*)((byte*)target + 56) = *(int*)((byte*)cCopy + 56);
        *(int*)((byte*)target + 60) = *(int*)((byte*)cCopy + 60);
        *(int*)((byte*)target + 64) = *(int*)((byte*)cCopy + 64);
        *(int*)((byte*)target + 68) = *(int*)((byte*)cCopy + 68);
        AssignTString((tstring*)((byte*)target + 72), (tstring*)((byte*)cCopy + 72));
        AssignTString((tstring*)((byte*)target + 84), (tstring*)((byte*)cCopy + 84));
    }

    internal static unsafe void ResetSchedule(CSchedule* schedule)
    {
    }

    internal static unsafe CSchedule* AssignSchedule(CSchedule* target, CSchedule* cCopy)
    {
        // The self-assignment check matters because resetting the target first would otherwise
        // clear the source before it is read.
        if (cCopy != target)
        {
            ResetSchedule(target);
            CopyScheduleFields(target, cCopy);
        }
        return target;
    }

    /// <summary>
    /// Disposes the time-indexed map at offset 60 and the sample buffer storage at offset 92.
    /// </summary>
    internal unsafe static void DisposeSampleMembers(CSample* sample)
    {
        DisposeTimeIndexedMap((NativeStandardLibrary.TimeIndexedMap*)((byte*)sample + 60));
        ReleaseSampleBufferStorage((NativeStandardLibrary.SampleBufferStorage*)((byte*)sample + 92));
    }

    internal unsafe static void ReleaseFeState(NativeStandardLibrary.TimeIndexedMapState* state)
    {
        DestroyTimeIndexedMap((NativeStandardLibrary.TimeIndexedMap*)state);
    }

    internal static unsafe void ReleaseSampleQueue(CSampleQueue* queue)
    {
        DisposeSequenceMap((NativeStandardLibrary.SequenceMap*)((byte*)queue + 4));
    }

    internal static unsafe void ReleaseFrState(NativeStandardLibrary.SequenceMapState* state)
    {
        DestroySequenceMap((NativeStandardLibrary.SequenceMap*)state);
    }

    internal static unsafe char* ExecuteInstrumentCommand(CInstrument* instrument, char* sCmd, tstring* sRes, uint* pdwRes, int bSync, int bReconnect)
    {
        char* result = null;
        return result;
    }

    internal static unsafe void InitializeInstrument(CInstrument* instrument)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LoadInstrumentFile(CInstrument* instrument, char* sFile)
    {
        bool result = false;
        return result;
    }

    internal static unsafe void ConnectInstrument(CInstrument* instrument)
    {
    }

    internal static unsafe void DisconnectInstrument(CInstrument* instrument)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInstrumentConnected(CInstrument* instrument)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OpenInstrumentPort(CInstrument* instrument, char* szPort)
    {
        return false;
    }

    internal unsafe static void ReleaseFtState(NativeStandardLibrary.ValueMapState* state)
    {
        DestroyValueMap((NativeStandardLibrary.ValueMap*)state);
    }

    [SpecialName]
    internal unsafe static CSimInstrument.Heater* AssignHeater(CSimInstrument.Heater* target, CSimInstrument.Heater* cCopy)
    {
        // Delegates to CopyHeater, which deep-copies the name, and returns the target so the
        // assignment can chain.
        CopyHeater(target, cCopy);
        return target;
    }

    internal unsafe static void DestroyHeater(CSimInstrument.Heater* heater)
    {
        FreeHeaterName(heater);
    }

    /// <summary>
    /// Duplicates the wide-string name at offset 0 into a new block, then copies eighteen ints
    /// (offsets 4 to 72) and two floats (76 and 80) by value.
    /// </summary>
    internal unsafe static void CopyHeater(CSimInstrument.Heater* target, CSimInstrument.Heater* cCopy)
    {
        // The element count includes the terminator. For a name of "Oven", 4 characters plus 1
        // gives 5 elements, which is 10 bytes.
        uint numElements = (uint)(wcslen(*(char**)cCopy) + 1);
        int length = (int)numElements;
        // Doubling converts characters to bytes. An element count above int.MaxValue turns length
        // negative, so the size saturates to uint.MaxValue instead of wrapping.
        uint byteCount; if ((uint)length <= 2147483647U) { byteCount = (uint)(length * 2); } else { byteCount = uint.MaxValue; }
        char* buffer = (char*)AllocateBlock(byteCount);
        *(char**)target = buffer;
        // wcscpy_s is bounded by numElements, which is exactly the source length plus its
        // terminator.
        wcscpy_s(*(char**)target, numElements, *(char**)cCopy);
        *(int*)((byte*)target + 4) = *(int*)((byte*)cCopy + 4);
        *(int*)((byte*)target + 8) = *(int*)((byte*)cCopy + 8);
        *(int*)((byte*)target + 12) = *(int*)((byte*)cCopy + 12);
        *(int*)((byte*)target + 16) = *(int*)((byte*)cCopy + 16);
        *(int*)((byte*)target + 20) = *(int*)((byte*)cCopy + 20);
        *(int*)((byte*)target + 24) = *(int*)((byte*)cCopy + 24);
        *(int*)((byte*)target + 28) = *(int*)((byte*)cCopy + 28);
        *(int*)((byte*)target + 32) = *(int*)((byte*)cCopy + 32);
        *(int*)((byte*)target + 36) = *(int*)((byte*)cCopy + 36);
        *(int*)((byte*)target + 40) = *(int*)((byte*)cCopy + 40);
        *(int*)((byte*)target + 44) = *(int*)((byte*)cCopy + 44);
        *(int*)((byte*)target + 48) = *(int*)((byte*)cCopy + 48);
        *(int*)((byte*)target + 52) = *(int*)((byte*)cCopy + 52);
        *(int*)((byte*)target + 56) = *(int*)((byte*)cCopy + 56);
        *(int*)((byte*)target + 60) = *(int*)((byte*)cCopy + 60);
        *(int*)((byte*)target + 64) = *(int*)((byte*)cCopy + 64);
        *(int*)((byte*)target + 68) = *(int*)((byte*)cCopy + 68);
        *(int*)((byte*)target + 72) = *(int*)((byte*)cCopy + 72);
        *(float*)((byte*)target + 76) = *(float*)((byte*)cCopy + 76);
        *(float*)((byte*)target + 80) = *(float*)((byte*)cCopy + 80);
    }

    /// <summary>
    /// Only the name block needs releasing; every other field is a plain value copied by
    /// CopyHeater.
    /// </summary>
    internal unsafe static void FreeHeaterName(CSimInstrument.Heater* heater)
    {
        ReleaseBlock(*(void**)heater);
    }

    internal static unsafe void DestroyValve(CSimInstrument.Valve* valve)
    {
        FreeValveName(valve);
    }

    [SpecialName]
    internal static unsafe CSimInstrument.Valve* AssignValve(CSimInstrument.Valve* target, CSimInstrument.Valve* cCopy)
    {
        CopyValve(target, cCopy);
        return target;
    }

    /// <summary>
    /// Deep-copies the name in the same way as CopyHeater, then copies the single int at offset 4.
    /// </summary>
    internal unsafe static void CopyValve(CSimInstrument.Valve* target, CSimInstrument.Valve* cCopy)
    {
        uint numElements = (uint)(wcslen(*(char**)cCopy) + 1);
        int length = (int)numElements;
        uint byteCount; if ((uint)length <= 2147483647U) { byteCount = (uint)(length * 2); } else { byteCount = uint.MaxValue; }
        char* buffer = (char*)AllocateBlock(byteCount);
        *(char**)target = buffer;
        wcscpy_s(*(char**)target, numElements, *(char**)cCopy);
        *(int*)((byte*)target + 4) = *(int*)((byte*)cCopy + 4);
    }

    internal unsafe static void FreeValveName(CSimInstrument.Valve* valve)
    {
        ReleaseBlock(*(void**)valve);
    }

    internal static unsafe void DestroyMfc(CSimInstrument.MassFlowController* controller)
    {
        FreeMfcName(controller);
    }

    [SpecialName]
    internal static unsafe CSimInstrument.MassFlowController* AssignMfc(CSimInstrument.MassFlowController* target, CSimInstrument.MassFlowController* cCopy)
    {
        CopyMfc(target, cCopy);
        return target;
    }

    /// <summary>
    /// Deep-copies the name, then copies the ints at 4, 12 and 8 and the floats at 16, 20 and 24.
    /// The fields do not overlap, so the order of the copies does not matter.
    /// </summary>
    internal unsafe static void CopyMfc(CSimInstrument.MassFlowController* target, CSimInstrument.MassFlowController* cCopy)
    {
        uint numElements = (uint)(wcslen(*(char**)cCopy) + 1);
        int length = (int)numElements;
        uint byteCount; if ((uint)length <= 2147483647U) { byteCount = (uint)(length * 2); } else { byteCount = uint.MaxValue; }
        char* buffer = (char*)AllocateBlock(byteCount);
        *(char**)target = buffer;
        wcscpy_s(*(char**)target, numElements, *(char**)cCopy);
        *(int*)((byte*)target + 4) = *(int*)((byte*)cCopy + 4);
        *(int*)((byte*)target + 12) = *(int*)((byte*)cCopy + 12);
        *(float*)((byte*)target + 16) = *(float*)((byte*)cCopy + 16);
        *(float*)((byte*)target + 20) = *(float*)((byte*)cCopy + 20);
        *(float*)((byte*)target + 24) = *(float*)((byte*)cCopy + 24);
        *(int*)((byte*)target + 8) = *(int*)((byte*)cCopy + 8);
    }

    internal unsafe static void FreeMfcName(CSimInstrument.MassFlowController* controller)
    {
        ReleaseBlock(*(void**)controller);
    }

    internal static unsafe void DestroyTagBoard(CSimInstrument.TagBoard* tagBoard)
    {
        FreeTagBoardName(tagBoard);
    }

    [SpecialName]
    internal static unsafe CSimInstrument.TagBoard* AssignTagBoard(CSimInstrument.TagBoard* target, CSimInstrument.TagBoard* cCopy)
    {
        CopyTagBoard(target, cCopy);
        return target;
    }

    /// <summary>
    /// Deep-copies the name, then copies three ints at offsets 4, 8 and 12.
    /// </summary>
    internal unsafe static void CopyTagBoard(CSimInstrument.TagBoard* target, CSimInstrument.TagBoard* cCopy)
    {
        uint numElements = (uint)(wcslen(*(char**)cCopy) + 1);
        int length = (int)numElements;
        uint byteCount; if ((uint)length <= 2147483647U) { byteCount = (uint)(length * 2); } else { byteCount = uint.MaxValue; }
        char* buffer = (char*)AllocateBlock(byteCount);
        *(char**)target = buffer;
        wcscpy_s(*(char**)target, numElements, *(char**)cCopy);
        *(int*)((byte*)target + 4) = *(int*)((byte*)cCopy + 4);
        *(int*)((byte*)target + 8) = *(int*)((byte*)cCopy + 8);
        *(int*)((byte*)target + 12) = *(int*)((byte*)cCopy + 12);
    }

    internal static unsafe void DestroyPressureGauge(CSimInstrument.PressureGauge* gauge)
    {
        FreePressureGaugeName(gauge);
    }

    [SpecialName]
    internal static unsafe CSimInstrument.PressureGauge* AssignPressureGauge(CSimInstrument.PressureGauge* target, CSimInstrument.PressureGauge* cCopy)
    {
        CopyPressureGauge(target, cCopy);
        return target;
    }

    /// <summary>
    /// Deep-copies the name, then copies the int at 4, the floats at 8 and 12, and the int at 16.
    /// </summary>
    internal unsafe static void CopyPressureGauge(CSimInstrument.PressureGauge* target, CSimInstrument.PressureGauge* cCopy)
    {
        uint numElements = (uint)(wcslen(*(char**)cCopy) + 1);
        int length = (int)numElements;
        uint byteCount; if ((uint)length <= 2147483647U) { byteCount = (uint)(length * 2); } else { byteCount = uint.MaxValue; }
        char* buffer = (char*)AllocateBlock(byteCount);
        *(char**)target = buffer;
        wcscpy_s(*(char**)target, numElements, *(char**)cCopy);
        *(int*)((byte*)target + 4) = *(int*)((byte*)cCopy + 4);
        *(float*)((byte*)target + 8) = *(float*)((byte*)cCopy + 8);
        *(float*)((byte*)target + 12) = *(float*)((byte*)cCopy + 12);
        *(int*)((byte*)target + 16) = *(int*)((byte*)cCopy + 16);
    }

    internal unsafe static void FreePressureGaugeName(CSimInstrument.PressureGauge* gauge)
    {
        ReleaseBlock(*(void**)gauge);
    }

    internal static unsafe void DestroyThermistor(CSimInstrument.Thermistor* thermistor)
    {
        FreeThermistorName(thermistor);
    }

    /// <summary>
    /// Releases the name block that the thermistor holds at offset 0.
    /// </summary>
    internal unsafe static void FreeThermistorName(CSimInstrument.Thermistor* thermistor)
    {
        ReleaseBlock(*(void**)thermistor);
    }

    internal static unsafe void DestroySampleTube(CSimInstrument.SampleTube* tube)
    {
        FreeSampleTubeName(tube);
    }

    [SpecialName]
    internal static unsafe CSimInstrument.SampleTube* AssignSampleTube(CSimInstrument.SampleTube* target, CSimInstrument.SampleTube* cCopy)
    {
        // Returns the target after CopySampleTube so the assignment can be chained.
        CopySampleTube(target, cCopy);
        return target;
    }
}
