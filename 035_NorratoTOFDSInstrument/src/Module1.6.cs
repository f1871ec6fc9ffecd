/*
 * Low-level helpers over native memory: byte copies of pointer arrays, overflow-checked unsigned
 * arithmetic, COM and ATL value transfers for BSTR, VARIANT, handle and registry-key holders,
 * tag-object wrappers, and checked iterators for a vector of 16-byte elements. The vector is read
 * through fixed offsets: +8 allocator, +12 first element, +16 end of used elements, +20 end of
 * reserved storage. Iterators keep their element pointer at +4 and are checked against their
 * container before they are dereferenced, moved or compared. The handle and registry-key
 * assignments move ownership, leaving the source null.
 */
using System;
using System.Runtime.CompilerServices;
using ATL;
using NativeStandardLibrary;

internal partial class Module1 : Object
{
	/// <summary>
	/// Copies the pointer array [first, last) to dest as raw bytes, counting 4 bytes per pointer,
	/// and returns the slot just past the last copied one; the allocator and tag parameters are not
	/// read. Example: a range of 3 pointers gives count 3, moves 12 bytes and returns dest + 3,
	/// while an empty range skips the move and returns dest.
	/// </summary>
	internal static unsafe CSimInstrument.MassFlowController** CopyMfcPointerRange(CSimInstrument.MassFlowController** first, CSimInstrument.MassFlowController** last, CSimInstrument.MassFlowController** dest, NativeNode* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		uint count = (uint)(last - first);
		if (count > 0u)
		{
			// memmove_s gives memmove semantics, so a destination that overlaps the source range
			// is still copied correctly.
			memmove_s(dest, count * 4u, first, count * 4u);
		}
		return dest + count;
	}

	/// <summary>
	/// Same 4-bytes-per-pointer copy as above, for pressure gauge pointers.
	/// </summary>
	internal static unsafe CSimInstrument.PressureGauge** CopyPressureGaugePointerRange(CSimInstrument.PressureGauge** first, CSimInstrument.PressureGauge** last, CSimInstrument.PressureGauge** dest, NativeCell* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		uint count = (uint)(last - first);
		if (count > 0u)
		{
			memmove_s(dest, count * 4u, first, count * 4u);
		}
		return dest + count;
	}

	internal static unsafe CSimInstrument.Thermistor** CopyThermistorPointerRange(CSimInstrument.Thermistor** first, CSimInstrument.Thermistor** last, CSimInstrument.Thermistor** dest, NativeBlock2* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		uint count = (uint)(last - first);
		if (count > 0u)
		{
			memmove_s(dest, count * 4u, first, count * 4u);
		}
		return dest + count;
	}

	internal static unsafe CSimInstrument.SampleTube** CopySampleTubePointerRange(CSimInstrument.SampleTube** first, CSimInstrument.SampleTube** last, CSimInstrument.SampleTube** dest, NativeToken* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		uint count = (uint)(last - first);
		if (count > 0u)
		{
			memmove_s(dest, count * 4u, first, count * 4u);
		}
		return dest + count;
	}

	/// <summary>
	/// Only the tstring pointers are copied; the strings they point at are neither duplicated nor
	/// touched.
	/// </summary>
	internal static unsafe tstring** CopyTstringPointerRange(tstring** first, tstring** last, tstring** dest, NativeFrame* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		uint count = (uint)(last - first);
		if (count > 0u)
		{
			memmove_s(dest, count * 4u, first, count * 4u);
		}
		return dest + count;
	}

	internal static unsafe CSimInstrument.TagBoard** CopyTagBoardPointerRange(CSimInstrument.TagBoard** first, CSimInstrument.TagBoard** last, CSimInstrument.TagBoard** dest, NativeAssignHelperOne* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		uint count = (uint)(last - first);
		if (count > 0u)
		{
			memmove_s(dest, count * 4u, first, count * 4u);
		}
		return dest + count;
	}

	/// <summary>
	/// Unsigned addition wraps in C#'s default unchecked context, so a sum smaller than addend
	/// means it wrapped. Example: 4294967295 + 2 wraps to 1, 1 &lt; 2, so -1 is returned and
	/// *result is not written; 5 + 7 stores 12 and returns 0.
	/// </summary>
	internal static unsafe int AddUnsignedChecked(uint augend, uint addend, uint* result)
	{
		if (augend + addend < addend)
		{
			return -1;
		}
		*result = augend + addend;
		return 0;
	}

	/// <summary>
	/// Multiplies in 64 bits, where two uint values cannot overflow, then compares with the uint
	/// maximum. Example: 65536 × 65536 = 4294967296 is too large, so -1 is returned and *result is
	/// not written; 1000 × 1000 stores 1000000 and returns 0.
	/// </summary>
	internal static unsafe int MultiplyUnsignedChecked(uint multiplicand, uint multiplier, uint* result)
	{
		ulong product = (ulong)multiplicand * (ulong)multiplier;
		if (product <= 4294967295ul)
		{
			*result = (uint)product;
			return 0;
		}
		return -1;
	}

	/// <summary>
	/// Passes time straight to the CRT _time64, which returns the current time and also stores it
	/// through time when that pointer is non-null.
	/// </summary>
	internal static unsafe long GetTime64(long* time)
	{
		return _time64(time);
	}

	/// <summary>
	/// Writes hr into the exception's first 32-bit field and returns the same pointer so the call
	/// can be used as an expression.
	/// </summary>
	internal static unsafe CAtlException* SetException(CAtlException* exception, int hr)
	{
		*(int*)exception = hr;
		return exception;
	}

	/// <summary>
	/// The return value is a constant 0; once deleted, the section must be initialized again before
	/// any further use.
	/// </summary>
	internal static unsafe int DeleteCriticalSectionLock(CComCriticalSection* section)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)section);
		return 0;
	}

	/// <summary>
	/// Reads source's first field as an IUnknown pointer, hands it with target to puv, and returns
	/// target for chaining.
	/// </summary>
	[SpecialName]
	internal static unsafe AtlUzHolder* AssignUz(AtlUzHolder* target, AtlUzHolder* source)
	{
		puv((AtlVsHolder*)target, *(IUnknown**)source);
		return target;
	}

	/// <summary>
	/// Reads source's first field as an IUnknown pointer and passes it with target to
	/// AttachUnknown; target is returned.
	/// </summary>
	[SpecialName]
	internal static unsafe AtlVaHolder* AssignVa(AtlVaHolder* target, AtlVaHolder* source)
	{
		AttachUnknown((AtlVbHolder*)target, *(IUnknown**)source);
		return target;
	}

	internal static unsafe void ReleaseVb(AtlVbHolder* holder)
	{
		puy((AtlVuHolder*)holder);
	}

	/// <summary>
	/// Target's BSTR field is overwritten with a fresh copy of source's string. If source held a
	/// string but the copy came back null, psl is called with a fixed negative HRESULT; a null
	/// source simply leaves target null.
	/// </summary>
	[SpecialName]
	internal static unsafe ComBString* AssignBString(ComBString* target, ComBString* source)
	{
		*(char**)target = AllocBStringCopy(source);
		if (!IsBStringEmpty(source) && IsBStringEmpty(target))
		{
			psl(-2147024882);
		}
		return target;
	}

	/// <summary>
	/// Duplicates by byte length using SysStringByteLen, so embedded nulls and odd byte counts
	/// survive the copy; a null source yields null, not an empty BSTR.
	/// </summary>
	internal static unsafe char* AllocBStringCopy(ComBString* source)
	{
		if (IsBStringEmpty(source))
		{
			return null;
		}
		if (*(char**)source != null)
		{
			return SysAllocStringByteLen((sbyte*)*(char**)source, SysStringByteLen(*(char**)source));
		}
		return SysAllocStringByteLen(null, 0u);
	}

	/// <summary>
	/// Empty means only a null BSTR pointer here; an allocated zero-length string counts as not
	/// empty.
	/// </summary>
	internal static unsafe bool IsBStringEmpty(ComBString* value)
	{
		return *(char**)value == null;
	}

	/// <summary>
	/// The field still holds the freed pointer afterwards, so it must not be read or freed again
	/// through this holder.
	/// </summary>
	internal static unsafe void FreeBString(ComBString* value)
	{
		SysFreeString(*(char**)value);
	}

	/// <summary>
	/// Zeroing the type field first marks the target as holding no value, so the copy that follows
	/// finds nothing stale to clear; failures are handled inside CopyVariantChecked.
	/// </summary>
	[SpecialName]
	internal static unsafe CComVariant* AssignVariant(CComVariant* target, CComVariant* source)
	{
		*(short*)target = 0;
		CopyVariantChecked(target, (tagVARIANT*)source);
		return target;
	}

	internal static unsafe int CopyVariantRaw(CComVariant* target, tagVARIANT* source)
	{
		return VariantCopy((tagVARIANT*)target, source);
	}

	/// <summary>
	/// On a negative HRESULT, the type field is set to 10 and hr is written into the value slot at
	/// offset 8 before psl receives hr, so the target itself records the failing code.
	/// </summary>
	internal static unsafe void CopyVariantChecked(CComVariant* target, tagVARIANT* source)
	{
		int hr = CopyVariantRaw(target, source);
		if (hr < 0)
		{
			*(short*)target = 10;
			*(int*)((byte*)target + 8) = hr;
			psl(hr);
		}
	}

	/// <summary>
	/// Moves ownership: the handle leaves source, which becomes null, and lands in target; nothing
	/// is duplicated or closed. Example: source holding H gives target H and source null.
	/// </summary>
	[SpecialName]
	internal static unsafe CHandle* AssignHandle(CHandle* target, CHandle* source)
	{
		*(void**)target = null;
		AttachHandle(target, DetachHandle(source));
		return target;
	}

	internal static unsafe void AttachHandle(CHandle* handle, void* value)
	{
		*(void**)handle = value;
	}

	/// <summary>
	/// Returns the held value and clears the field, so the CHandle no longer refers to it.
	/// </summary>
	internal static unsafe void* DetachHandle(CHandle* handle)
	{
		void* value = *(void**)handle;
		*(void**)handle = null;
		return value;
	}

	internal static unsafe CAtlReleaseManagedClassFactories* ReturnFactoryReleaser(CAtlReleaseManagedClassFactories* releaser)
	{
		return releaser;
	}

	/// <summary>
	/// Copies the 32-bit field at offset 4 from source, then moves the key pointer; DetachRegKey
	/// zeroes source's key and offset-4 field, and AttachRegKey stores the key and sets target's
	/// offset-4 field to 0.
	/// </summary>
	[SpecialName]
	internal static unsafe CRegKey* AssignRegKey(CRegKey* target, CRegKey* source)
	{
		*(HKEY__**)target = null;
		*(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
		AttachRegKey(target, DetachRegKey(source));
		return target;
	}

	internal static unsafe HKEY__* DetachRegKey(CRegKey* regKey)
	{
		HKEY__* key = *(HKEY__**)regKey;
		*(HKEY__**)regKey = null;
		*(int*)((byte*)regKey + 4) = 0;
		return key;
	}

	internal static unsafe void AttachRegKey(CRegKey* regKey, HKEY__* key)
	{
		*(HKEY__**)regKey = key;
		*(int*)((byte*)regKey + 4) = 0;
	}

	/// <summary>
	/// The entry's first field is treated as a BSTR and freed; the entry itself stays allocated.
	/// </summary>
	internal static unsafe void ReleaseDispIdName(CComTypeInfoHolder.stringdispid* entry)
	{
		FreeBString((ComBString*)entry);
	}

	/// <summary>
	/// Negative HRESULTs are failures and go to _com_issue_error; 0 and positive success codes
	/// return silently.
	/// </summary>
	internal static void ThrowIfFailed(int hr)
	{
		if (hr < 0)
		{
			_com_issue_error(hr);
		}
	}

	/// <summary>
	/// VariantInit gives the target a valid empty state before VariantCopy writes into it; a failed
	/// copy throws through ThrowIfFailed instead of setting an error type as CopyVariantChecked
	/// does.
	/// </summary>
	[SpecialName]
	internal static unsafe _variant_t* AssignVariantT(_variant_t* target, _variant_t* source)
	{
		VariantInit((tagVARIANT*)target);
		ThrowIfFailed(VariantCopy((tagVARIANT*)target, (tagVARIANT*)source));
		return target;
	}

	internal static unsafe AtlVbHolder* AttachUnknown(AtlVbHolder* holder, IUnknown* unknown)
	{
		pvb((AtlVuHolder*)holder, unknown);
		return holder;
	}

	[SpecialName]
	internal static unsafe AtlVjHolder* AssignVj(AtlVjHolder* target, AtlVjHolder* source)
	{
		pvc((AtlWpHolder*)target, *(IUnknown**)source);
		return target;
	}

	/// <summary>
	/// The tag object pointer lives in CTagData's first field. Any existing object is destroyed
	/// before a new one is created for tagType and format, so at most one is held, and the new
	/// pointer is stored even if creation returned null.
	/// </summary>
	internal static unsafe void ResetTagObject(CTagData* tagData, int tagType, int format)
	{
		if (*(void**)tagData != null)
		{
			DestroyTagObject(tagData, *(void**)tagData);
		}
		*(void**)tagData = comCreateTagObject(tagType, format);
	}

	/// <summary>
	/// tagData is not read; only a non-null tag reaches comDestroyTagData, and the caller's field
	/// is not cleared here.
	/// </summary>
	internal static unsafe void DestroyTagObject(CTagData* tagData, void* tag)
	{
		if (tag != null)
		{
			comDestroyTagData(tag);
		}
	}

	/// <summary>
	/// tagData is ignored; the version comes from the library itself.
	/// </summary>
	internal static unsafe int GetTagUtilsVersion(CTagData* tagData)
	{
		return comGetTagUtilsVersion();
	}

	/// <summary>
	/// The getters here pass the stored tag pointer as is, with no null check on this side.
	/// </summary>
	internal static unsafe int GetTagType(CTagData* tagData)
	{
		return comGetTagType(*(void**)tagData);
	}

	internal static unsafe int GetTagFormat(CTagData* tagData)
	{
		return comGetTagFormat(*(void**)tagData);
	}

	internal static unsafe int GetBlockCount(CTagData* tagData)
	{
		return comGetBlockCount(*(void**)tagData);
	}

	/// <summary>
	/// The flag is the byte at offset 100 of CTagData, and any non-zero byte reads as true.
	/// </summary>
	internal static unsafe bool GetTagFlag(CTagData* tagData)
	{
		return *((byte*)tagData + 100) != 0;
	}

	internal static unsafe void SetTagFlag(CTagData* tagData, bool flag)
	{
		*(bool*)((byte*)tagData + 100) = flag;
	}

	internal static unsafe tstring* GetTstringFront(TextStringVector* vector)
	{
		return mvz(vector);
	}

	/// <summary>
	/// Builds an iterator from the pointer at offset 12 of the vector, with the vector itself as
	/// owning container; the offset-16 version below does the same from the next field.
	/// </summary>
	internal static unsafe TextStringIterator* BeginIteratorAtOffset12(NativeVector* vector, TextStringIterator* iterator)
	{
		InitRangeIterator(iterator, *(tstring**)((byte*)vector + 12), (_Container_base_aux*)vector);
		return iterator;
	}

	internal static unsafe TextStringIterator* BeginIteratorAtOffset16(NativeVector* vector, TextStringIterator* iterator)
	{
		InitRangeIterator(iterator, *(tstring**)((byte*)vector + 16), (_Container_base_aux*)vector);
		return iterator;
	}

	/// <summary>
	/// strncpy_s is told the destination holds 1024 bytes and copies at most count characters plus
	/// a terminator; its return code is passed back, not thrown.
	/// </summary>
	internal static unsafe int CopyStringLimited(d.CharBuffer* dest, sbyte* source, uint count)
	{
		return strncpy_s((sbyte*)dest, 1024u, source, count);
	}

	internal static unsafe tstring* CopyTstringRange(NativeVector* vector, TextStringIterator first, TextStringIterator last, tstring* ptr)
	{
		return pzq(first, last, ptr, (NativeSlot*)((byte*)vector + 8));
	}

	/// <summary>
	/// UncheckedBaseIterator, UnwrapIterator and GetIteratorPointer all end by reading the raw
	/// tstring pointer at offset 4 of the iterator; the tag values only pick an overload and carry
	/// no data.
	/// </summary>
	internal static unsafe tstring* UncheckedBaseIterator(TextStringIterator* iterator)
	{
		_Different_checked_iterator_base_type_tag tag = default(_Different_checked_iterator_base_type_tag);
		return UnwrapIterator(iterator, tag);
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarIteratorTag(TextStringIterator* iterator, tstring** ptr)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe tstring* UnwrapIterator(TextStringIterator* iterator, _Different_checked_iterator_base_type_tag tag)
	{
		return GetIteratorPointer(iterator);
	}

	internal static unsafe tstring* GetIteratorPointer(TextStringIterator* iterator)
	{
		return *(tstring**)((byte*)iterator + 4);
	}

	/// <summary>
	/// Forwards to the four-argument SendCommand with 0 as the last argument.
	/// </summary>
	internal static unsafe void SendCommand(CUDPCommsProxy* proxy, char* command, char* data)
	{
		SendCommand(proxy, command, data, 0);
	}

	internal static unsafe void OnSenderMessage(CUDPCommsProxy* proxy, uint senderKey, char* senderKeyText, int code, char* data)
	{
	}

	/// <summary>
	/// Begin and end differ only in the field read: offset 12 holds the first element and offset 16
	/// the end of the used elements, the same bounds InitIteratorBase checks.
	/// </summary>
	internal static unsafe VectorIterator* BeginVectorAt12(ElementVector* vector, VectorIterator* iterator)
	{
		InitVectorIterator(iterator, *(VectorElement**)((byte*)vector + 12), (_Container_base_aux*)vector);
		return iterator;
	}

	internal static unsafe VectorIterator* EndVectorAt16(ElementVector* vector, VectorIterator* iterator)
	{
		InitVectorIterator(iterator, *(VectorElement**)((byte*)vector + 16), (_Container_base_aux*)vector);
		return iterator;
	}

	internal static unsafe VectorIterator* ResetVectorIterator(VectorIterator* iterator)
	{
		ResetIteratorBase((VectorIteratorBase*)iterator);
		return iterator;
	}

	internal static unsafe VectorElement* GetVectorElement(VectorIterator* iterator)
	{
		return GetIteratorTarget(iterator);
	}

	internal static unsafe bool IsNotEqualIterator(VectorIteratorBase* left, VectorIteratorBase* right)
	{
		return !IsEqualIterator(left, right);
	}

	/// <summary>
	/// Measures from the first element at offset 12 to the pointer at offset 20, which
	/// ReserveVector sets to the end of reserved storage, in 16-byte elements. Example: first at
	/// 0x1000 and offset 20 at 0x1040 gives 64 &gt;&gt; 4 = 4; a null first pointer gives 0.
	/// </summary>
	internal static unsafe uint GetVectorSize(ElementVector* vector)
	{
		byte* first = *(byte**)((byte*)vector + 12);
		if (first == null)
		{
			return 0u;
		}
		return (uint)((*(byte**)((byte*)vector + 20) - first) >> 4);
	}

	/// <summary>
	/// Counts 16-byte elements between offset 12 and the used-end at offset 16; right after
	/// ReserveVector both hold the same pointer, so the result is 0.
	/// </summary>
	internal static unsafe uint GetVectorCapacity(ElementVector* vector)
	{
		return (uint)((*(byte**)((byte*)vector + 16) - *(byte**)((byte*)vector + 12)) >> 4);
	}

	/// <summary>
	/// All three pointers are nulled first, so the vector starts empty whatever it held. Zero
	/// capacity returns false with nothing allocated; a capacity above GetMaxVectorSize calls qlf
	/// and still returns true. Otherwise first and used-end both point at the new block and storage
	/// end sits capacity × 16 bytes on, so capacity 3 puts it 48 bytes past first.
	/// </summary>
	internal static unsafe bool ReserveVector(ElementVector* vector, uint capacity)
	{
		*(VectorElement**)((byte*)vector + 12) = null;
		*(VectorElement**)((byte*)vector + 16) = null;
		*(VectorElement**)((byte*)vector + 20) = null;
		if (capacity == 0u)
		{
			return false;
		}
		if (GetMaxVectorSize(vector) < capacity)
		{
			qlf();
		}
		else
		{
			VectorElement* first = AllocateVectorStorage((NativeAssignHelperEight*)((byte*)vector + 8), capacity);
			*(VectorElement**)((byte*)vector + 12) = first;
			*(VectorElement**)((byte*)vector + 16) = first;
			*(VectorElement**)((byte*)vector + 20) = (VectorElement*)((byte*)first + capacity * 16u);
		}
		return true;
	}

	/// <summary>
	/// Passes the range to qlq with the allocator field at offset 8 and returns the slot just past
	/// the filled ones: count 2 returns ptr plus 32 bytes.
	/// </summary>
	internal static unsafe VectorElement* UninitFillVector(ElementVector* vector, VectorElement* ptr, uint count, VectorElement* value)
	{
		qlq(ptr, count, value, (NativeAssignHelperEight*)((byte*)vector + 8));
		return (VectorElement*)((byte*)ptr + count * 16u);
	}

	/// <summary>
	/// Returns its argument; AssignAllocator and ReturnAllocatorRef below likewise return target
	/// and copy nothing.
	/// </summary>
	internal static unsafe NativeAssignHelperEight* GetAllocator(NativeAssignHelperEight* allocator)
	{
		return allocator;
	}

	[SpecialName]
	internal static unsafe NativeAssignHelperEight* AssignAllocator(NativeAssignHelperEight* target, NativeAssignHelperEight* source)
	{
		return target;
	}

	internal static unsafe VectorIterator* InitVectorIterator(VectorIterator* iterator, VectorElement* ptr, _Container_base_aux* container)
	{
		InitIteratorBase((VectorIteratorBase*)iterator, ptr, container);
		return iterator;
	}

	internal static unsafe VectorElement* GetIteratorTarget(VectorIterator* iterator)
	{
		return DereferenceIterator((VectorIteratorBase*)iterator);
	}

	internal static unsafe VectorIterator* IncrementVectorIterator(VectorIterator* iterator)
	{
		IncrementIterator((VectorIteratorBase*)iterator);
		return iterator;
	}

	internal static unsafe VectorIteratorBase* ResetIteratorBase(VectorIteratorBase* iterator)
	{
		ResetCheckedIterator((CheckedIteratorBase*)iterator);
		*(VectorElement**)((byte*)iterator + 4) = null;
		return iterator;
	}

	/// <summary>
	/// mga and mfx must both accept the pair before comparing; equality then means both iterators
	/// hold the same element pointer at offset 4.
	/// </summary>
	internal static unsafe bool IsEqualIterator(VectorIteratorBase* left, VectorIteratorBase* right)
	{
		if (!mga((_Iterator_base_aux*)left) || !mfx((_Iterator_base_aux*)left, (_Iterator_base_aux*)right))
		{
			_invalid_parameter_noinfo();
		}
		return *(VectorElement**)((byte*)left + 4) == *(VectorElement**)((byte*)right + 4);
	}

	internal static unsafe CheckedIteratorBase* ResetCheckedIterator(CheckedIteratorBase* iterator)
	{
		ResetIteratorAux((IteratorAux*)iterator);
		return iterator;
	}

	internal static unsafe IteratorAux* ResetIteratorAux(IteratorAux* iterator)
	{
		mfw((_Iterator_base_aux*)iterator);
		return iterator;
	}

	internal static unsafe uint GetMaxVectorSize(ElementVector* vector)
	{
		return GetMaxAllocationCount((NativeAssignHelperEight*)((byte*)vector + 8));
	}

	internal static unsafe VectorElement* AllocateVectorStorage(NativeAssignHelperEight* allocator, uint count)
	{
		return qlv(count, null);
	}

	/// <summary>
	/// Rejects a null container or a pointer outside [first, used-end] read at the container's
	/// offsets 12 and 16, reporting through _invalid_parameter_noinfo. The end position itself is
	/// accepted so end iterators can be built; then mfr attaches the iterator to the container and
	/// the pointer goes to offset 4.
	/// </summary>
	internal static unsafe VectorIteratorBase* InitIteratorBase(VectorIteratorBase* iterator, VectorElement* ptr, _Container_base_aux* container)
	{
		ResetCheckedIterator((CheckedIteratorBase*)iterator);
		if (container == null || *(VectorElement**)((byte*)container + 12) > ptr || !(ptr <= *(VectorElement**)((byte*)container + 16)))
		{
			_invalid_parameter_noinfo();
		}
		mfr((_Iterator_base_aux*)iterator, container);
		*(VectorElement**)((byte*)iterator + 4) = ptr;
		return iterator;
	}

	/// <summary>
	/// Unlike construction, the end position is refused here: a pointer at or past the container's
	/// used-end at offset 16 is reported, since no element sits there.
	/// </summary>
	internal static unsafe VectorElement* DereferenceIterator(VectorIteratorBase* iterator)
	{
		if (!mga((_Iterator_base_aux*)iterator))
		{
			_invalid_parameter_noinfo();
		}
		if (*(VectorElement**)((byte*)iterator + 4) >= *(VectorElement**)((byte*)mfz((_Iterator_base_aux*)iterator) + 16))
		{
			_invalid_parameter_noinfo();
		}
		return *(VectorElement**)((byte*)iterator + 4);
	}

	/// <summary>
	/// Same checks as dereferencing, then moves forward one 16-byte element; stepping from the last
	/// element reaches end, and stepping from end is reported.
	/// </summary>
	internal static unsafe VectorIteratorBase* IncrementIterator(VectorIteratorBase* iterator)
	{
		if (!mga((_Iterator_base_aux*)iterator))
		{
			_invalid_parameter_noinfo();
		}
		if (*(VectorElement**)((byte*)iterator + 4) >= *(VectorElement**)((byte*)mfz((_Iterator_base_aux*)iterator) + 16))
		{
			_invalid_parameter_noinfo();
		}
		*(byte**)((byte*)iterator + 4) = *(byte**)((byte*)iterator + 4) + 16;
		return iterator;
	}

	/// <summary>
	/// The byte distance shifted right by 4 gives elements: left 48 bytes after right gives 3 and
	/// the reverse gives -3, since element pointers differ by multiples of 16.
	/// </summary>
	internal static unsafe int IteratorDifference(VectorIteratorBase* left, VectorIteratorBase* right)
	{
		if (!mga((_Iterator_base_aux*)left) || !mfx((_Iterator_base_aux*)left, (_Iterator_base_aux*)right))
		{
			_invalid_parameter_noinfo();
		}
		return (int)((*(byte**)((byte*)left + 4) - *(byte**)((byte*)right + 4)) >> 4);
	}

	/// <summary>
	/// The ternary always yields 268435455, which is positive. 268435455 × 16 = 4294967280 still
	/// fits in a uint, so capacity × 16 in ReserveVector cannot wrap for any capacity that passes
	/// the GetMaxVectorSize check.
	/// </summary>
	internal static unsafe uint GetMaxAllocationCount(NativeAssignHelperEight* allocator)
	{
		uint count = 268435455u;
		return 0u < count ? count : 1u;
	}

	internal static unsafe VectorIterator* AdvanceVectorIterator(VectorIterator* iterator, int offset)
	{
		AdvanceIterator((VectorIteratorBase*)iterator, offset);
		return iterator;
	}

	/// <summary>
	/// The new position may equal used-end but neither pass it nor go before first. Example: offset
	/// -2 moves back 32 bytes and is accepted only if that stays at or after the pointer at offset
	/// 12.
	/// </summary>
	internal static unsafe VectorIteratorBase* AdvanceIterator(VectorIteratorBase* iterator, int offset)
	{
		if (!mga((_Iterator_base_aux*)iterator))
		{
			_invalid_parameter_noinfo();
		}
		byte* target = *(byte**)((byte*)iterator + 4) + offset * 16;
		byte* container = (byte*)mfz((_Iterator_base_aux*)iterator);
		if (target > *(byte**)(container + 16) || target < *(byte**)(container + 12))
		{
			_invalid_parameter_noinfo();
		}
		*(byte**)((byte*)iterator + 4) = *(byte**)((byte*)iterator + 4) + offset * 16;
		return iterator;
	}

	internal static unsafe VectorElement* CopyVectorRangeToPtr(ElementVector* vector, VectorElement* first, VectorElement* last, VectorElement* ptr)
	{
		return qma(first, last, ptr, (NativeAssignHelperEight*)((byte*)vector + 8));
	}

	internal static unsafe AllocatorRef* ReturnAllocatorRef(AllocatorRef* target, NativeAssignHelperEight* source)
	{
		return target;
	}

	internal static unsafe VectorElement* UncheckedIteratorBase(VectorElement** iterator)
	{
		_Unchanged_checked_iterator_base_type_tag tag = default(_Unchanged_checked_iterator_base_type_tag);
		return UnwrapUncheckedIterator(iterator, tag);
	}

	internal static unsafe random_access_iterator_tag* SelectRandomAccessTag(random_access_iterator_tag* tag, VectorElement** first, VectorElement** last)
	{
		return tag;
	}

	/// <summary>
	/// Assigns value into each 16-byte element of [first, last) through MoveElement; equal first
	/// and last leave memory untouched.
	/// </summary>
	internal static unsafe void FillRange(VectorElement* first, VectorElement* last, VectorElement* value)
	{
		while (first != last)
		{
			MoveElement(first, value);
			first = (VectorElement*)((byte*)first + 16);
		}
	}

	internal static unsafe _Undefined_move_tag GetUndefinedMoveTag(VectorElement** iterator)
	{
		return default(_Undefined_move_tag);
	}

	/// <summary>
	/// An element is a tstring region handed to mhi plus a 32-bit field at offset 12 that is copied
	/// directly, so target receives both parts from source.
	/// </summary>
	internal static unsafe VectorElement* MoveElement(VectorElement* target, VectorElement* source)
	{
		mhi((tstring*)target, (tstring*)source);
		*(int*)((byte*)target + 12) = *(int*)((byte*)source + 12);
		return target;
	}

	internal static unsafe void ConstructElement(NativeAssignHelperEight* allocator, VectorElement* ptr, VectorElement* value)
	{
		qmj(ptr, value);
	}

	internal static unsafe VectorElement* UnwrapUncheckedIterator(VectorElement** iterator, _Unchanged_checked_iterator_base_type_tag tag)
	{
		return *iterator;
	}

	/// <summary>
	/// Copies front to back and returns the end of the written range, dest plus 16 bytes per
	/// element; this order suits an overlapping destination that starts before the source.
	/// </summary>
	internal static unsafe VectorElement* CopyForwardRange(VectorElement* first, VectorElement* last, VectorElement* dest, forward_iterator_tag iteratorCategory, _Nonscalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		while (first != last)
		{
			MoveElement(dest, first);
			dest = (VectorElement*)((byte*)dest + 16);
			first = (VectorElement*)((byte*)first + 16);
		}
		return dest;
	}

	internal static unsafe VectorElement* MoveUninitializedRange(VectorElement* first, VectorElement* last, VectorElement* dest, NativeAssignHelperEight* allocator, _Undefined_move_tag moveCategory, _Range_checked_iterator_tag checkedCategory)
	{
		return qmk(first, last, dest, allocator);
	}

	/// <summary>
	/// Here dest is the end of the destination range. Copying from the back means a destination
	/// overlapping the later part of the source is written only after those elements are read; with
	/// 2 elements the writes land at dest - 16 then dest - 32, and dest - 32 is returned.
	/// </summary>
	internal static unsafe VectorElement* CopyBackwardRange(VectorElement* first, VectorElement* last, VectorElement* dest, forward_iterator_tag iteratorCategory, _Nonscalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		while (first != last)
		{
			last = (VectorElement*)((byte*)last - 16);
			dest = (VectorElement*)((byte*)dest - 16);
			MoveElement(dest, last);
		}
		return dest;
	}
}
