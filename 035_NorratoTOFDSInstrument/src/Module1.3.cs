/*
 * Low-level helpers for native containers that work directly on raw pointers and fixed byte
 * offsets. Pointer ranges are copied in bulk with memmove_s at a 4-byte stride. CSchedule elements
 * (108 bytes) and VectorElement elements (16 bytes) are copied, filled or destroyed one at a time.
 * A wide-character string keeps its visible text pointer at offset 0 and its owned buffer at
 * offset 4, and a reference-counted BSTR data block keeps its count at offset 8. Vectors of
 * 12-byte elements keep begin, end and capacity-end pointers at offsets 12, 16 and 20, and map
 * iterators check their owner and end node before being dereferenced.
 */
using NativeStandardLibrary;

internal unsafe partial class Module1
{
    /// <summary>
    /// Both pointers are ignored; the only information returned is the type of the
    /// default-constructed tag.
    /// </summary>
    internal static _Scalar_ptr_iterator_tag GetThermistorPointerCategory(CSimInstrument.Thermistor*** first, CSimInstrument.Thermistor*** last)
    {
        _Scalar_ptr_iterator_tag category = default;
        return category;
    }

    /// <summary>
    /// The three tag parameters are not read, and the copy is one memmove_s of count pointers, so
    /// overlapping source and destination ranges are allowed.
    /// </summary>
    internal static CSimInstrument.Thermistor** CopyThermistorPointers(CSimInstrument.Thermistor** _First, CSimInstrument.Thermistor** _Last, CSimInstrument.Thermistor** _Dest, random_access_iterator_tag iteratorCategory, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCheck)
    {
        int count;
        CSimInstrument.Thermistor** destEnd;
        // The byte distance is shifted right by 2, which assumes 4-byte pointers; for example,
        // _First at 0x1000 and _Last at 0x100C give 12 bytes, so count is 3.
        count = (int)(((nint)_Last - (nint)_First) >> 2);
        // The returned end is computed before the copy and whether or not anything is copied, so
        // an empty range returns _Dest unchanged; with count 3 it is _Dest plus 12 bytes.
        destEnd = (CSimInstrument.Thermistor**)((nint)_Dest + count * 4);
        if (count > 0)
        {
            // The same byte count is passed as both the destination size and the copy length, so
            // the destination is assumed to have room for exactly count pointers.
            memmove_s((void*)_Dest, (uint)(count * 4), (void*)_First, (uint)(count * 4));
        }

        return destEnd;
    }

    /// <summary>
    /// Passes a default tag to the two-argument overload, which just dereferences _It.
    /// </summary>
    internal static CSimInstrument.SampleTube** UncheckedSampleTubeIterator(CSimInstrument.SampleTube*** _It)
    {
        CSimInstrument.SampleTube** result;
        _Unchanged_checked_iterator_base_type_tag tag = default;
        result = UncheckedSampleTubeIterator(_It, tag);
        return result;
    }

    /// <summary>
    /// Returns the caller's tag pointer untouched and does not write through it; first and last are
    /// ignored.
    /// </summary>
    internal static random_access_iterator_tag* GetSampleTubeIteratorCategory(random_access_iterator_tag* category, CSimInstrument.SampleTube*** first, CSimInstrument.SampleTube*** last)
    {
        return category;
    }

    internal static _Scalar_ptr_iterator_tag GetSampleTubePointerCategory(CSimInstrument.SampleTube*** first, CSimInstrument.SampleTube*** last)
    {
        _Scalar_ptr_iterator_tag category = default;
        return category;
    }

    /// <summary>
    /// Works the same way as CopyThermistorPointers, with a 4-byte stride per SampleTube pointer.
    /// </summary>
    internal static CSimInstrument.SampleTube** CopySampleTubePointers(CSimInstrument.SampleTube** _First, CSimInstrument.SampleTube** _Last, CSimInstrument.SampleTube** _Dest, random_access_iterator_tag iteratorCategory, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCheck)
    {
        int count;
        CSimInstrument.SampleTube** destEnd;
        count = (int)(((nint)_Last - (nint)_First) >> 2);
        destEnd = (CSimInstrument.SampleTube**)((nint)_Dest + count * 4);
        if (count > 0)
        {
            memmove_s((void*)_Dest, (uint)(count * 4), (void*)_First, (uint)(count * 4));
        }

        return destEnd;
    }

    internal static tstring** UncheckedTextStringIterator(tstring*** _It)
    {
        tstring** result;
        _Unchanged_checked_iterator_base_type_tag tag = default;
        result = UncheckedTextStringIterator(_It, tag);
        return result;
    }

    internal static random_access_iterator_tag* GetTextStringIteratorCategory(random_access_iterator_tag* category, tstring*** first, tstring*** last)
    {
        return category;
    }

    internal static _Scalar_ptr_iterator_tag GetTextStringPointerCategory(tstring*** first, tstring*** last)
    {
        _Scalar_ptr_iterator_tag category = default;
        return category;
    }

    /// <summary>
    /// Works the same way as CopyThermistorPointers, applied to tstring pointers.
    /// </summary>
    internal static tstring** CopyTextStringPointers(tstring** _First, tstring** _Last, tstring** _Dest, random_access_iterator_tag iteratorCategory, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCheck)
    {
        int count;
        tstring** destEnd;
        count = (int)(((nint)_Last - (nint)_First) >> 2);
        destEnd = (tstring**)((nint)_Dest + count * 4);
        if (count > 0)
        {
            memmove_s((void*)_Dest, (uint)(count * 4), (void*)_First, (uint)(count * 4));
        }

        return destEnd;
    }

    internal static CSimInstrument.TagBoard** UncheckedTagBoardIterator(CSimInstrument.TagBoard*** _It)
    {
        CSimInstrument.TagBoard** result;
        _Unchanged_checked_iterator_base_type_tag tag = default;
        result = UncheckedTagBoardIterator(_It, tag);
        return result;
    }

    internal static random_access_iterator_tag* GetTagBoardIteratorCategory(random_access_iterator_tag* category, CSimInstrument.TagBoard*** first, CSimInstrument.TagBoard*** last)
    {
        return category;
    }

    internal static _Scalar_ptr_iterator_tag GetTagBoardPointerCategory(CSimInstrument.TagBoard*** first, CSimInstrument.TagBoard*** last)
    {
        _Scalar_ptr_iterator_tag category = default;
        return category;
    }

    /// <summary>
    /// Works the same way as CopyThermistorPointers, applied to TagBoard pointers.
    /// </summary>
    internal static CSimInstrument.TagBoard** CopyTagBoardPointers(CSimInstrument.TagBoard** _First, CSimInstrument.TagBoard** _Last, CSimInstrument.TagBoard** _Dest, random_access_iterator_tag iteratorCategory, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCheck)
    {
        int count;
        CSimInstrument.TagBoard** destEnd;
        count = (int)(((nint)_Last - (nint)_First) >> 2);
        destEnd = (CSimInstrument.TagBoard**)((nint)_Dest + count * 4);
        if (count > 0)
        {
            memmove_s((void*)_Dest, (uint)(count * 4), (void*)_First, (uint)(count * 4));
        }

        return destEnd;
    }

    /// <summary>
    /// Steps 108 bytes per CSchedule and tests only for equality with _Last, so the distance
    /// between the two pointers must be an exact multiple of 108 bytes or the loop never stops at
    /// _Last.
    /// </summary>
    internal static void DestroyScheduleRange(CSchedule* _First, CSchedule* _Last, NativeCursor* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
    {
        for (; _First != _Last; _First = (CSchedule*)((nint)_First + 108))
        {
            AllocatorDestroySchedule(_Al, _First);
        }
    }

    /// <summary>
    /// Assigns the same *_Val into each 108-byte slot of [_First, _Last) through AssignSchedule, so
    /// the slots must already hold constructed objects.
    /// </summary>
    internal static void FillScheduleRange(CSchedule* _First, CSchedule* _Last, CSchedule* _Val)
    {
        for (; _First != _Last; _First = (CSchedule*)((nint)_First + 108))
        {
            AssignSchedule(_First, _Val);
        }
    }

    /// <summary>
    /// The position is ignored; the returned tag type is what selects how CSchedule ranges are
    /// moved.
    /// </summary>
    internal static _Undefined_move_tag GetScheduleMoveCategory(CSchedule** position)
    {
        _Undefined_move_tag category = default;
        return category;
    }

    /// <summary>
    /// Destroying a range of raw pointers runs no destructor, so this does nothing; the pointed-to
    /// objects are not released here. The empty Destroy*Range methods that follow behave the same
    /// way.
    /// </summary>
    internal static void DestroyHeaterRange(CSimInstrument.Heater** _First, CSimInstrument.Heater** _Last, NativePair* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroyValveRange(CSimInstrument.Valve** _First, CSimInstrument.Valve** _Last, NativeRange* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroyMassFlowControllerRange(CSimInstrument.MassFlowController** _First, CSimInstrument.MassFlowController** _Last, NativeNode* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroyPressureGaugeRange(CSimInstrument.PressureGauge** _First, CSimInstrument.PressureGauge** _Last, NativeCell* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroyThermistorRange(CSimInstrument.Thermistor** _First, CSimInstrument.Thermistor** _Last, NativeBlock2* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroySampleTubeRange(CSimInstrument.SampleTube** _First, CSimInstrument.SampleTube** _Last, NativeToken* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroyTextStringPointerRange(tstring** _First, tstring** _Last, NativeFrame* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    internal static void DestroyTagBoardRange(CSimInstrument.TagBoard** _First, CSimInstrument.TagBoard** _Last, NativeAssignHelperOne* _Al, _Scalar_ptr_iterator_tag pointerCategory)
    {
    }

    /// <summary>
    /// Both arguments are ignored; the nonscalar tag marks VectorElement as needing per-element
    /// destruction.
    /// </summary>
    internal static _Nonscalar_ptr_iterator_tag GetVectorElementPointerCategory(VectorElement** first, VectorElement** last)
    {
        _Nonscalar_ptr_iterator_tag category = default;
        return category;
    }

    /// <summary>
    /// Steps 16 bytes per VectorElement and destroys each one in place without freeing the storage;
    /// the distance between _First and _Last must be a multiple of 16.
    /// </summary>
    internal static void DestroyVectorElementRange(VectorElement* _First, VectorElement* _Last, NativeAssignHelperEight* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
    {
        for (; _First != _Last; _First = (VectorElement*)((nint)_First + 16))
        {
            AllocatorDestroyVectorElement(_Al, _First);
        }
    }

    /// <summary>
    /// Destroying a node pointer has no effect on the node it points to.
    /// </summary>
    internal static void DestroyFlagMapNodePointer(FlagMapTree._Node** _Ptr)
    {
    }

    /// <summary>
    /// Flags 0 runs the destructor but leaves the node's memory allocated.
    /// </summary>
    internal static void DestroyFlagMapNode(FlagMapTree._Node* _Ptr)
    {
        DeleteFlagMapNode(_Ptr, 0u);
    }

    /// <summary>
    /// Bit 0 of flags decides whether the memory is also freed after destruction; the node address
    /// is returned either way, but it must not be used after a free.
    /// </summary>
    internal static void* DeleteFlagMapNode(FlagMapTree._Node* node, uint flags)
    {
        DestructFlagMapNode(node);
        if ((flags & 1u) != 0u)
        {
            delete((void*)node);
        }

        return (void*)node;
    }

    internal static void DestructFlagMapNode(FlagMapTree._Node* node)
    {
        // The node's entry starts 12 bytes into the node, so destructing the node means
        // destructing that entry.
        DestructFlagMapEntry((FlagMapEntry*)((nint)node + 12));
    }

    internal static void DestructFlagMapEntry(FlagMapEntry* entry)
    {
        // The entry begins with a tstring, so destructing the entry only releases that string's
        // owned buffer.
        DestroyTextString((tstring*)entry);
    }

    /// <summary>
    /// The allocator argument is not used; construction is forwarded to mfi.
    /// </summary>
    internal static void AllocatorConstructSchedule(NativeCursor* allocator, CSchedule* _Ptr, CSchedule* _Val)
    {
        mfi(_Ptr, _Val);
    }

    /// <summary>
    /// The allocator argument is not used; destruction is forwarded to mfj.
    /// </summary>
    internal static void AllocatorDestroySchedule(NativeCursor* allocator, CSchedule* _Ptr)
    {
        mfj(_Ptr);
    }

    /// <summary>
    /// The allocator argument is not used; the element is destroyed in place and its memory is not
    /// freed.
    /// </summary>
    internal static void AllocatorDestroyVectorElement(NativeAssignHelperEight* allocator, VectorElement* _Ptr)
    {
        DestroyVectorElement(_Ptr);
    }

    /// <summary>
    /// The tag is ignored; the unchecked iterator is just the pointer stored in *_It. The other
    /// Unchecked*Iterator overloads below do the same for their element types.
    /// </summary>
    internal static CSchedule* UncheckedScheduleIterator(CSchedule** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSchedule* result;
        result = *_It;
        return result;
    }

    /// <summary>
    /// Copies forward at a 108-byte stride and returns the position after the last written slot;
    /// for example, two elements return _Dest plus 216 bytes. The destination must not start inside
    /// (_First, _Last), because earlier writes would overwrite source items that have not been read
    /// yet.
    /// </summary>
    internal static CSchedule* CopyScheduleRange(CSchedule* _First, CSchedule* _Last, CSchedule* _Dest, forward_iterator_tag iteratorCategory, _Nonscalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCheck)
    {
        for (; _First != _Last; _Dest = (CSchedule*)((nint)_Dest + 108), _First = (CSchedule*)((nint)_First + 108))
        {
            AssignSchedule(_Dest, _First);
        }

        return _Dest;
    }

    internal static CSimInstrument.Heater** UncheckedHeaterIterator(CSimInstrument.Heater*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.Heater** result;
        result = *_It;
        return result;
    }

    internal static CSimInstrument.Valve** UncheckedValveIterator(CSimInstrument.Valve*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.Valve** result;
        result = *_It;
        return result;
    }

    internal static CSimInstrument.MassFlowController** UncheckedMassFlowControllerIterator(CSimInstrument.MassFlowController*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.MassFlowController** result;
        result = *_It;
        return result;
    }

    internal static CSimInstrument.PressureGauge** UncheckedPressureGaugeIterator(CSimInstrument.PressureGauge*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.PressureGauge** result;
        result = *_It;
        return result;
    }

    internal static CSimInstrument.Thermistor** UncheckedThermistorIterator(CSimInstrument.Thermistor*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.Thermistor** result;
        result = *_It;
        return result;
    }

    internal static CSimInstrument.SampleTube** UncheckedSampleTubeIterator(CSimInstrument.SampleTube*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.SampleTube** result;
        result = *_It;
        return result;
    }

    internal static tstring** UncheckedTextStringIterator(tstring*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        tstring** result;
        result = *_It;
        return result;
    }

    internal static CSimInstrument.TagBoard** UncheckedTagBoardIterator(CSimInstrument.TagBoard*** _It, _Unchanged_checked_iterator_base_type_tag tag)
    {
        CSimInstrument.TagBoard** result;
        result = *_It;
        return result;
    }

    /// <summary>
    /// Both tags are ignored; the whole move is done by mfn with the same four pointers.
    /// </summary>
    internal static CSchedule* MoveScheduleRange(CSchedule* _First, CSchedule* _Last, CSchedule* _Dest, NativeCursor* _Al, _Undefined_move_tag moveCategory, _Range_checked_iterator_tag rangeCheck)
    {
        CSchedule* result;
        result = mfn(_First, _Last, _Dest, _Al);
        return result;
    }

    /// <summary>
    /// Flags 0 destructs the element but keeps its memory.
    /// </summary>
    internal static void DestroyVectorElement(VectorElement* _Ptr)
    {
        DeleteVectorElement(_Ptr, 0u);
    }

    /// <summary>
    /// Bit 0 of flags decides whether the memory is freed as well; the element address is returned
    /// either way.
    /// </summary>
    internal static void* DeleteVectorElement(VectorElement* element, uint flags)
    {
        DestructVectorElement(element);
        if ((flags & 1u) != 0u)
        {
            delete((void*)element);
        }

        return (void*)element;
    }

    internal static void DestructVectorElement(VectorElement* element)
    {
        // A VectorElement begins with a tstring, and releasing that string is all its destruction
        // does.
        DestroyTextString((tstring*)element);
    }

    /// <summary>
    /// _Dest must point one past the end of the destination. Both pointers step back 108 bytes
    /// before each assignment, so items are copied last to first, and the return value is the start
    /// of the written range. Because of this order, the destination may overlap the source when it
    /// lies after it.
    /// </summary>
    internal static CSchedule* CopyScheduleRangeBackward(CSchedule* _First, CSchedule* _Last, CSchedule* _Dest, forward_iterator_tag iteratorCategory, _Nonscalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCheck)
    {
        while (_First != _Last)
        {
            _Last = (CSchedule*)((nint)_Last - 108);
            _Dest = (CSchedule*)((nint)_Dest - 108);
            AssignSchedule(_Dest, _Last);
        }

        return _Dest;
    }

    /// <summary>
    /// An _Aux_cont is a single pointer to its container, stored in its first word.
    /// </summary>
    internal static _Aux_cont* InitAuxContainer(_Aux_cont* auxContainer, _Container_base_aux* _Pcont)
    {
        *(_Container_base_aux**)auxContainer = _Pcont;
        return auxContainer;
    }

    /// <summary>
    /// No fields are set; the container base is returned as is.
    /// </summary>
    internal static _Container_base_aux* InitContainerBase(_Container_base_aux* container)
    {
        return container;
    }

    /// <summary>
    /// Placement delete does nothing because the memory belongs to the caller.
    /// </summary>
    internal static void delete(void* pointer, void* place)
    {
    }

    /// <summary>
    /// Placement new ignores size and returns the caller's storage, so constructing there is the
    /// caller's job.
    /// </summary>
    internal static void* @new(uint size, void* _Where)
    {
        void* result;
        result = _Where;
        return result;
    }

    /// <summary>
    /// Copies the first pointer-sized field of _Pcont into the iterator's first field.
    /// IteratorSameContainer compares that field and IteratorHasContainer tests it.
    /// </summary>
    internal static void AssignIteratorContainer(_Iterator_base_aux* position, _Container_base_aux* _Pcont)
    {
        *(void**)position = *(void**)_Pcont;
    }

    /// <summary>
    /// Returns true only for a negative comparison result, so the ordering is the one
    /// CompareTextStrings defines: length first, then case-insensitive text.
    /// </summary>
    internal static bool TextStringLess(tstring* cThis, tstring* cComp)
    {
        int less;
        if (CompareTextStrings(cThis, cComp) < 0)
        {
            less = 1;
        }
        else
        {
            less = 0;
        }

        return less != 0;
    }

    internal static void DestroyContainerBase(_Container_base_aux* container)
    {
    }

    /// <summary>
    /// A null owner field marks the iterator as not belonging to any container.
    /// </summary>
    internal static _Iterator_base_aux* InitIteratorBase(_Iterator_base_aux* position)
    {
        *(void**)position = null;
        return position;
    }

    /// <summary>
    /// Two iterators count as belonging to the same container when their first fields are equal,
    /// including when both are null.
    /// </summary>
    internal static bool IteratorSameContainer(_Iterator_base_aux* position, _Iterator_base_aux* _Other)
    {
        int same;
        if (*(void**)position == *(void**)_Other)
        {
            same = 1;
        }
        else
        {
            same = 0;
        }

        return same != 0;
    }

    internal static _Container_base_aux* GetAuxContainer(_Aux_cont* auxContainer)
    {
        _Container_base_aux* container;
        // The container pointer is the first word of the auxiliary object, as InitAuxContainer
        // stores it.
        container = *(_Container_base_aux**)auxContainer;
        return container;
    }

    internal static bool IteratorHasContainer(_Iterator_base_aux* position)
    {
        int hasContainer;
        // The first field holds the owner pointer; InitIteratorBase sets it to null.
        if (*(void**)position != null)
        {
            hasContainer = 1;
        }
        else
        {
            hasContainer = 0;
        }

        return hasContainer != 0;
    }

    internal static void DestroyDocumentPointer(ComDocumentPtr* document)
    {
        // The smart pointer's release is done by mgd.
        mgd(document);
    }

    internal static uint AddRefBstrData(_bstr_t.Data_t* data)
    {
        uint refCount;
        // The reference count lives at offset 8 and is raised atomically; the returned value is
        // read back from that field after the increment.
        InterlockedIncrement((int*)((nint)data + 8));
        refCount = (uint)(*(int*)((nint)data + 8));
        return refCount;
    }

    internal static void AddRefBstr(_bstr_t* bstr)
    {
        // An empty _bstr_t has a null data pointer, and in that case nothing is counted.
        if (*(_bstr_t.Data_t**)bstr != null)
        {
            AddRefBstrData(*(_bstr_t.Data_t**)bstr);
        }
    }

    /// <summary>
    /// bstr is treated as uninitialized: its data pointer is overwritten without releasing the old
    /// one, then bstr shares s's data block and raises its count by one.
    /// </summary>
    internal static _bstr_t* CopyBstr(_bstr_t* bstr, _bstr_t* s)
    {
        *(_bstr_t.Data_t**)bstr = *(_bstr_t.Data_t**)s;
        AddRefBstr(bstr);
        return bstr;
    }

    /// <summary>
    /// Stores the interface pointer in the first word; only when fAddRef is true does mgl run on
    /// the new holder.
    /// </summary>
    internal static NativeBuffer* InitNodeListPointer(NativeBuffer* pointer, MSXML2.IXMLDOMNodeList* pInterface, bool fAddRef)
    {
        *(MSXML2.IXMLDOMNodeList**)pointer = pInterface;
        if (fAddRef)
        {
            mgl(pointer);
        }

        return pointer;
    }

    /// <summary>
    /// Same as InitNodeListPointer, for a node interface, using mgo.
    /// </summary>
    internal static NativeHandle* InitNodePointer(NativeHandle* pointer, MSXML2.IXMLDOMNode* pInterface, bool fAddRef)
    {
        *(MSXML2.IXMLDOMNode**)pointer = pInterface;
        if (fAddRef)
        {
            mgo(pointer);
        }

        return pointer;
    }

    internal static void DestroyNodeListPointer(NativeBuffer* pointer)
    {
        mgp(pointer);
    }

    internal static void DestroyNodePointer(NativeHandle* pointer)
    {
        mgr(pointer);
    }

    /// <summary>
    /// Compares in three stages. A null text pointer sorts before any non-null one, and two nulls
    /// are equal. Otherwise the shorter string is smaller whatever its characters are, and only
    /// strings of equal length are compared case-insensitively.
    /// </summary>
    internal static short CompareTextStrings(tstring* cThis, tstring* cComp)
    {
        short result;
        int thisLength, compLength;
        if (*(char**)cThis == null || *(char**)cComp == null)
        {
            if (*(char**)cThis == null && *(char**)cComp == null)
            {
                result = 0;
            }
            else if (*(char**)cThis == null)
            {
                result = -1;
            }
            else
            {
                result = 1;
            }
        }
        else
        {
            thisLength = (int)wcslen(*(char**)cThis);
            compLength = (int)wcslen(*(char**)cComp);
            if (thisLength != compLength)
            {
                // For example, "b" against "AA" gives -1 because length 1 is less than 2, even
                // though "b" would sort after "AA" alphabetically.
                if (thisLength < compLength)
                {
                    result = -1;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                // Equal lengths reach _wcsicmp, so "abc" and "ABC" compare as 0, and "abc" against
                // "ABD" gives a negative result.
                result = (short)_wcsicmp(*(char**)cThis, *(char**)cComp);
            }
        }

        return result;
    }

    internal static tstring* AppendTextString(tstring* cThis, tstring* cCopy)
    {
        int newLength, bufferLength, byteCount;
        char* oldChars;
        char* oldBuffer;
        char* newBuffer;
        // The current text pointer (offset 0) and owned buffer (offset 4) are saved first, because
        // both fields are overwritten with the new buffer before the old text is copied.
        oldChars = *(char**)cThis;
        oldBuffer = *(char**)((nint)cThis + 4);
        if (*(char**)cThis == null)
        {
            // When this string is empty, appending is just assigning a copy of cCopy.
            AssignTextString(cThis, cCopy);
        }
        else if (*(char**)cCopy != null)
        {
            // The new length counts both strings plus one; for example, "ab" plus "cde" gives 2 +
            // 3 + 1 = 6.
            newLength = (int)(wcslen(*(char**)cCopy) + wcslen(*(char**)cThis)) + 1;
            if (newLength > (int)wcslen(*(char**)cThis))
            {
                // One more character is added on top of newLength; in the example, bufferLength is
                // 7 and byteCount is 14 UTF-16 bytes.
                bufferLength = newLength + 1;
                if ((uint)bufferLength <= 2147483647u)
                {
                    byteCount = bufferLength * 2;
                }
                else
                {
                    // A length that does not fit in a non-negative int becomes -1, which is passed
                    // on as the largest uint value rather than a small wrapped size.
                    byteCount = -1;
                }

                newBuffer = (char*)AllocateBlock((uint)byteCount);
                *(char**)((nint)cThis + 4) = newBuffer;
                *(char**)cThis = *(char**)((nint)cThis + 4);
                if (oldBuffer != null)
                {
                    // The old text is copied into the new block only when it came from an owned
                    // buffer, and the old block is freed right after.
                    wcscpy_s(*(char**)((nint)cThis + 4), (uint)(newLength + 1), oldChars);
                    ReleaseBlock((void*)oldBuffer);
                }

                // The append is bounded by newLength + 1 characters, 7 in the example, which
                // leaves "abcde" followed by its terminator.
                wcscat_s(*(char**)cThis, (uint)(newLength + 1), *(char**)cCopy);
            }
        }

        return cThis;
    }

    /// <summary>
    /// Clears the text pointer, the owned buffer and the short at offset 8 before copying, so
    /// CopyTextStringContent never frees stale memory.
    /// </summary>
    internal static tstring* ConstructTextString(tstring* cThis, tstring* pCopy)
    {
        *(void**)((nint)cThis + 4) = null;
        *(char**)cThis = null;
        *(short*)((nint)cThis + 8) = 0;
        CopyTextStringContent(cThis, pCopy);
        return cThis;
    }

    internal static char* GetBstrWideChars(_bstr_t* bstr)
    {
        char* chars;
        if (*(_bstr_t.Data_t**)bstr != null)
        {
            // The Data_t's first field is its wide-character pointer, so this returns the BSTR
            // text, or null for an empty _bstr_t.
            chars = *GetDataWideChars(*(_bstr_t.Data_t**)bstr);
        }
        else
        {
            chars = null;
        }

        return chars;
    }

    internal static char** GetDataWideChars(_bstr_t.Data_t* data)
    {
        char** chars;
        // The wide-character pointer is the first field of Data_t, so the data address is
        // reinterpreted as a pointer to that field.
        chars = (char**)data;
        return chars;
    }

    /// <summary>
    /// Same lookup as GetBstrWideChars.
    /// </summary>
    internal static char* GetBstrConstWideChars(_bstr_t* bstr)
    {
        char* chars;
        if (*(_bstr_t.Data_t**)bstr != null)
        {
            chars = *GetDataWideChars(*(_bstr_t.Data_t**)bstr);
        }
        else
        {
            chars = null;
        }

        return chars;
    }

    internal static void* AllocateObject(uint sz)
    {
        void* result;
        result = @new(sz);
        return result;
    }

    /// <summary>
    /// Starts with no cached narrow copy at offset 4 and a reference count of 1, so one
    /// ReleaseBstrData call frees the block.
    /// </summary>
    internal static _bstr_t.Data_t* InitDataFromWideString(_bstr_t.Data_t* data, char* s)
    {
        *(void**)((nint)data + 4) = null;
        *(int*)((nint)data + 8) = 1;
        *(char**)data = (char*)SysAllocString(s);
        // An error is raised only when allocation failed for a non-null source; a null s leaves a
        // null BSTR without error.
        if (*(char**)data == null && s != null)
        {
            _com_issue_error(-2147024882);
        }

        return data;
    }

    /// <summary>
    /// Frees the BSTR at offset 0 and the block at offset 4, each only when it is non-null.
    /// </summary>
    internal static void FreeBstrData(_bstr_t.Data_t* data)
    {
        if (*(char**)data != null)
        {
            SysFreeString(*(char**)data);
        }

        if (*(void**)((nint)data + 4) != null)
        {
            ReleaseBlock(*(void**)((nint)data + 4));
        }
    }

    internal static void DestructBstrData(_bstr_t.Data_t* data)
    {
        FreeBstrData(data);
    }

    /// <summary>
    /// Bit 0 of flags decides whether the Data_t itself is freed after its contents are released.
    /// </summary>
    internal static void* DeleteBstrData(_bstr_t.Data_t* data, uint flags)
    {
        DestructBstrData(data);
        if ((flags & 1u) != 0u)
        {
            delete((void*)data);
        }

        return (void*)data;
    }

    internal static uint ReleaseBstrData(_bstr_t.Data_t* data)
    {
        uint refCount;
        // The count at offset 8 is lowered atomically; the thread that brings it to zero destructs
        // and frees the block.
        refCount = (uint)InterlockedDecrement((int*)((nint)data + 8));
        if (refCount == 0u)
        {
            if (data != null)
            {
                DeleteBstrData(data, 1u);
            }
        }

        return refCount;
    }

    /// <summary>
    /// The pointer is cleared after the release, so calling this again, or DestroyBstr after it,
    /// does nothing.
    /// </summary>
    internal static void ReleaseBstr(_bstr_t* bstr)
    {
        if (*(_bstr_t.Data_t**)bstr != null)
        {
            ReleaseBstrData(*(_bstr_t.Data_t**)bstr);
            *(_bstr_t.Data_t**)bstr = null;
        }
    }

    internal static void DestroyBstr(_bstr_t* bstr)
    {
        ReleaseBstr(bstr);
    }

    internal static int TextStringLength(tstring* cThis)
    {
        int length;
        // A null text pointer counts as length 0; otherwise the length excludes the terminator.
        if (*(char**)cThis == null)
        {
            length = 0;
        }
        else
        {
            length = (int)wcslen(*(char**)cThis);
        }

        return length;
    }

    /// <summary>
    /// Sets up an empty string: no text, no owned buffer, and a zero short at offset 8 that
    /// GetTextStringChars returns as an empty string.
    /// </summary>
    internal static tstring* ConstructTextString(tstring* cThis)
    {
        *(void**)((nint)cThis + 4) = null;
        *(char**)cThis = null;
        *(short*)((nint)cThis + 8) = 0;
        return cThis;
    }

    internal static void CopyTextStringContent(tstring* cThis, tstring* cCopy)
    {
        int length, byteCount;
        char* buffer;
        // Any previously owned buffer is freed first, so reusing an existing string does not keep
        // its old allocation.
        if (*(void**)((nint)cThis + 4) != null)
        {
            FreeTextString(cThis);
        }

        if (*(char**)cCopy != null)
        {
            // The length includes the terminator; for example, "abc" gives 4 characters and 8
            // bytes.
            length = (int)wcslen(*(char**)cCopy) + 1;
            if ((uint)length <= 2147483647u)
            {
                byteCount = length * 2;
            }
            else
            {
                byteCount = -1;
            }

            buffer = (char*)AllocateBlock((uint)byteCount);
            *(char**)((nint)cThis + 4) = buffer;
            wcscpy_s(*(char**)((nint)cThis + 4), (uint)length, *(char**)cCopy);
            *(char**)cThis = *(char**)((nint)cThis + 4);
        }
    }

    internal static tstring* AssignTextString(tstring* cThis, tstring* cCopy)
    {
        // Copying into itself is skipped, because freeing first would destroy the source before it
        // is read.
        if (cCopy != cThis)
        {
            FreeTextString(cThis);
            CopyTextStringContent(cThis, cCopy);
        }

        return cThis;
    }

    internal static char* GetTextStringChars(tstring* cThis)
    {
        char* chars;
        if (*(char**)cThis != null)
        {
            chars = *(char**)cThis;
        }
        else
        {
            // With no text, this returns the address of the zeroed short at offset 8, so callers
            // always get a terminated, possibly empty, string and never null.
            chars = (char*)((nint)cThis + 8);
        }

        return chars;
    }

    internal static void FreeTextString(tstring* cThis)
    {
        // Only an owned buffer is released; both pointers are then cleared so that a second free
        // does nothing.
        if (*(void**)((nint)cThis + 4) != null)
        {
            ReleaseBlock(*(void**)((nint)cThis + 4));
            *(void**)((nint)cThis + 4) = null;
            *(char**)cThis = null;
        }
    }

    internal static void DestroyTextString(tstring* cThis)
    {
        FreeTextString(cThis);
    }

    internal static tstring* ConstructTextStringFromChars(tstring* cThis, char* szCopy)
    {
        int length, byteCount;
        char* buffer;
        *(void**)((nint)cThis + 4) = null;
        *(char**)cThis = null;
        *(short*)((nint)cThis + 8) = 0;
        // A null or empty source leaves the string empty without allocating.
        if (szCopy != null && *(ushort*)szCopy != 0)
        {
            length = (int)wcslen(szCopy) + 1;
            if ((uint)length <= 2147483647u)
            {
                byteCount = length * 2;
            }
            else
            {
                byteCount = -1;
            }

            buffer = (char*)AllocateBlock((uint)byteCount);
            *(char**)((nint)cThis + 4) = buffer;
            wcscpy_s(*(char**)((nint)cThis + 4), (uint)length, szCopy);
            *(char**)cThis = *(char**)((nint)cThis + 4);
        }

        return cThis;
    }

    internal static bool IsTagDataFlagSet(CTagData* tagData)
    {
        bool isSet;
        // Reads one byte at offset 101 of the tag data; any nonzero value counts as set.
        isSet = *(byte*)((nint)tagData + 101) != 0;
        return isSet;
    }

    internal static void DestroyInstrumentMonitors(CInstrument.CInstrumentMonitors* monitors)
    {
        // Closes the three handles at offsets 0, 4 and 8 and nulls each one, then deletes the
        // critical section that starts at offset 12.
        CloseHandle(*(void**)monitors);
        *(void**)monitors = null;
        CloseHandle(*(void**)((nint)monitors + 4));
        *(void**)((nint)monitors + 4) = null;
        CloseHandle(*(void**)((nint)monitors + 8));
        *(void**)((nint)monitors + 8) = null;
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((nint)monitors + 12));
    }

    /// <summary>
    /// Bit 0 of flags decides whether the monitors object is freed after its handles and lock are
    /// released.
    /// </summary>
    internal static void* DeleteInstrumentMonitors(CInstrument.CInstrumentMonitors* monitors, uint flags)
    {
        DestroyInstrumentMonitors(monitors);
        if ((flags & 1u) != 0u)
        {
            delete((void*)monitors);
        }

        return (void*)monitors;
    }

    internal static FlagMapHolder* AssignFlagMapHolder(FlagMapHolder* target, FlagMapHolder* source)
    {
        // Assignment is forwarded to mvs with both holders treated as maps; the target is returned
        // for chaining.
        mvs((FlagMap*)target, (FlagMap*)source);
        return target;
    }

    internal static void DestroyTextStringHolder(TextStringHolder* holder)
    {
        DestroyTextString((tstring*)holder);
    }

    /// <summary>
    /// Builds an iterator at the pointer stored at offset 12 (the first element), with the vector
    /// recorded as its owning container.
    /// </summary>
    internal static TextStringVector* BeginIteratorAtOffset12(NativeVector* vector, TextStringVector* position)
    {
        ConstructWithRange(position, *(tstring**)((nint)vector + 12), (_Container_base_aux*)vector);
        return position;
    }

    /// <summary>
    /// Builds an iterator at the pointer stored at offset 16 (one past the last element), with the
    /// vector recorded as its owning container.
    /// </summary>
    internal static TextStringVector* BeginIteratorAtOffset16(NativeVector* vector, TextStringVector* position)
    {
        ConstructWithRange(position, *(tstring**)((nint)vector + 16), (_Container_base_aux*)vector);
        return position;
    }

    internal static uint GetVectorSize(NativeVector* vector)
    {
        uint size;
        // The size is the byte distance between the end and begin pointers divided by the 12-byte
        // element size; for example, 36 bytes give 3.
        size = (uint)(((nint)*(tstring**)((nint)vector + 16) - (nint)*(tstring**)((nint)vector + 12)) / 12);
        return size;
    }

    internal static ValueMap.const_iterator* GetValueMapBegin(ValueMap* map, ValueMap.const_iterator* position)
    {
        // The first element is the node reached through the head's left link.
        lun(position, *(ValueMapTree._Node**)GetValueMapHeadLeftLink(map), map);
        return position;
    }

    internal static ValueMap.const_iterator* GetValueMapEnd(ValueMap* map, ValueMap.const_iterator* position)
    {
        // The end position is the head node pointer stored at offset 24 of the map.
        lun(position, *(ValueMapTree._Node**)((nint)map + 24), map);
        return position;
    }

    internal static ValueMap.iterator* InitEmptyValueMapIterator(ValueMap.iterator* position)
    {
        ResetValueMapConstIterator((ValueMap.const_iterator*)position);
        return position;
    }

    internal static ValueMapEntry* DereferenceValueMapIterator(ValueMap.iterator* position)
    {
        ValueMapEntry* entry;
        entry = DereferenceValueMapConstIterator((ValueMap.const_iterator*)position);
        return entry;
    }

    internal static ValueMap.const_iterator* ResetValueMapConstIterator(ValueMap.const_iterator* position)
    {
        // After the base reset by lrw, the node pointer at offset 4 is cleared, leaving an
        // iterator that points at no node.
        lrw((ContainerIteratorBase*)position);
        *(void**)((nint)position + 4) = null;
        return position;
    }

    internal static ValueMapEntry* DereferenceValueMapConstIterator(ValueMap.const_iterator* position)
    {
        ValueMapEntry* entry;
        // Dereferencing is refused through _invalid_parameter_noinfo when the iterator has no
        // owning container, or when its node is the container's head (the end position).
        if (!IteratorHasContainer((_Iterator_base_aux*)position))
        {
            _invalid_parameter_noinfo();
        }

        if (*(void**)((nint)position + 4) == *(void**)((nint)mfz((_Iterator_base_aux*)position) + 24))
        {
            _invalid_parameter_noinfo();
        }

        // The entry sits 12 bytes into the node, as GetValueMapNodeValue computes.
        entry = GetValueMapNodeValue(*(ValueMapTree._Node**)((nint)position + 4));
        return entry;
    }

    internal static FlagMap.iterator* InitEmptyFlagMapIterator(FlagMap.iterator* position)
    {
        ResetConstIterator((FlagMap.const_iterator*)position);
        return position;
    }

    internal static FlagMapEntry* DereferenceFlagMapIterator(FlagMap.iterator* position)
    {
        FlagMapEntry* entry;
        entry = DereferenceConstIterator((FlagMap.const_iterator*)position);
        return entry;
    }

    internal static TimeIndexedMap.iterator* InitEmptyTimeIndexedMapIterator(TimeIndexedMap.iterator* position)
    {
        lhg((TimeIndexedMap.const_iterator*)position);
        return position;
    }

    internal static TimeIndexedMapEntry* DereferenceTimeIndexedMapIterator(TimeIndexedMap.iterator* position)
    {
        TimeIndexedMapEntry* entry;
        entry = lhh((TimeIndexedMap.const_iterator*)position);
        return entry;
    }

    internal static TextStringVector* ResetTextStringVectorIterator(TextStringVector* position)
    {
        ResetVectorIterator((TextStringIterator*)position);
        return position;
    }

    internal static tstring* DereferenceTextStringVectorIterator(TextStringVector* position)
    {
        tstring* value;
        value = DereferenceVectorIterator((TextStringIterator*)position);
        return value;
    }

    internal static TextStringVector* IncrementTextStringVectorIterator(TextStringVector* position)
    {
        IncrementVectorIterator((TextStringIterator*)position);
        return position;
    }

    internal static bool VectorIteratorNotEquals(TextStringIterator* position, TextStringIterator* _Right)
    {
        int notEqual;
        // The result is just the negation of VectorIteratorEquals.
        if (!VectorIteratorEquals(position, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }

        return notEqual != 0;
    }

    internal static void DestroyNativeList(NativeList* list)
    {
        mwn((NativeListBase*)list);
    }

    internal static uint GetVectorCapacity(NativeVector* vector)
    {
        int capacity;
        // A vector that has never allocated has a null begin pointer and reports capacity 0.
        if (*(tstring**)((nint)vector + 12) == null)
        {
            capacity = 0;
        }
        else
        {
            // Capacity is the distance from begin (offset 12) to the end of storage (offset 20),
            // divided by 12; for example, 48 bytes give 4.
            capacity = (int)(((nint)*(tstring**)((nint)vector + 20) - (nint)*(tstring**)((nint)vector + 12)) / 12);
        }

        return (uint)capacity;
    }

    internal static bool AllocateVectorStorage(NativeVector* vector, uint _Capacity)
    {
        bool allocated;
        *(tstring**)((nint)vector + 12) = null;
        *(tstring**)((nint)vector + 16) = null;
        *(tstring**)((nint)vector + 20) = null;
        if (_Capacity == 0u)
        {
            allocated = false;
        }
        else
        {
            // A request larger than GetMaxSize goes to mxt instead of allocating; any nonzero
            // capacity returns true.
            if (GetMaxSize(vector) < _Capacity)
            {
                mxt();
            }
            else
            {
                *(tstring**)((nint)vector + 12) = (tstring*)AllocateBuffer((NativeSlot*)((nint)vector + 8), _Capacity);
                *(tstring**)((nint)vector + 16) = *(tstring**)((nint)vector + 12);
                *(tstring**)((nint)vector + 20) = (tstring*)((nint)*(tstring**)((nint)vector + 12) + (int)_Capacity * 12);
            }

            allocated = true;
        }

        return allocated;
    }

    internal static void DestroyVectorRange(NativeVector* vector, tstring* _First, tstring* _Last)
    {
        // Destroys the elements in [_First, _Last) using the allocator slot at offset 8.
        mzj(_First, _Last, (NativeSlot*)((nint)vector + 8));
    }

    internal static void ReleaseVectorStorage(NativeVector* vector)
    {
        if (*(tstring**)((nint)vector + 12) != null)
        {
            // Only the constructed elements between begin and end are destroyed, but the buffer is
            // freed with its full capacity count.
            DestroyVectorRange(vector, *(tstring**)((nint)vector + 12), *(tstring**)((nint)vector + 16));
            FreeBuffer((NativeSlot*)((nint)vector + 8), *(tstring**)((nint)vector + 12), (uint)(((nint)*(tstring**)((nint)vector + 20) - (nint)*(tstring**)((nint)vector + 12)) / 12));
        }

        *(tstring**)((nint)vector + 12) = null;
        *(tstring**)((nint)vector + 16) = null;
        *(tstring**)((nint)vector + 20) = null;
    }

    internal static tstring* FillVectorRange(NativeVector* vector, tstring* _Ptr, uint _Count, tstring* _Val)
    {
        mzk(_Ptr, _Count, _Val, (NativeSlot*)((nint)vector + 8));
        // Returns the position after the filled elements; for example, a count of 3 returns _Ptr
        // plus 36 bytes.
        return (tstring*)((nint)_Ptr + (int)(_Count * 12u));
    }

    internal static NativeSlot* InitNativeSlot(NativeSlot* slot)
    {
        return slot;
    }

    internal static tstring* GetValueMapNodeKey(ValueMapTree._Node* _Pnode)
    {
        tstring* key;
        // The key is the first member of the node's entry.
        key = GetValueMapEntryKey(GetValueMapNodeValue(_Pnode));
        return key;
    }

    internal static ValueMapEntry* GetValueMapNodeValue(ValueMapTree._Node* _Pnode)
    {
        ValueMapEntry* entry;
        // The stored value begins 12 bytes into the tree node.
        entry = (ValueMapEntry*)((nint)_Pnode + 12);
        return entry;
    }

    internal static ValueMap.iterator* ValueMapLowerBound(ValueMap* map, ValueMap.iterator* position, tstring* _Keyval)
    {
        // Wraps the node returned by LowerBoundNode in an iterator owned by map.
        InitValueMapIterator(position, LowerBoundNode(map, _Keyval), map);
        return position;
    }

    internal static tstring* GetValueMapEntryKey(ValueMapEntry* _Val)
    {
        tstring* key;
        // The entry begins with its tstring key, so the entry address is also the key address.
        key = (tstring*)_Val;
        return key;
    }

    internal static TimeIndexedMap.iterator* TimeIndexedMapLowerBound(TimeIndexedMap* map, TimeIndexedMap.iterator* position, tstring* _Keyval)
    {
        // Same as ValueMapLowerBound, but for the time-indexed map, using LowerBoundNodeOfList.
        InitTimeIndexedMapIterator(position, LowerBoundNodeOfList(map, _Keyval), map);
        return position;
    }

    internal static TimeIndexedMapRange* TimeIndexedMapEqualRange(TimeIndexedMap* map, TimeIndexedMapRange* range, tstring* _Keyval)
    {
        // The equal range is computed by mxz and written into the caller's range.
        mxz(map, range, _Keyval);
        return range;
    }

    internal static ValueMap.iterator* StepValueMapIterator(ValueMap.iterator* position)
    {
        // Moves the iterator one step through luo and returns the same iterator.
        luo((ValueMap.const_iterator*)position);
        return position;
    }

    internal static ValueMap.iterator* AdvanceValueMapIterator(ValueMap.iterator* position)
    {
        // Moves the iterator one step through AdvanceMapConstIterator and returns the same
        // iterator.
        AdvanceMapConstIterator((ValueMap.const_iterator*)position);
        return position;
    }

    internal static tstring* GetFlagMapNodeKey(FlagMapTree._Node* _Pnode)
    {
        tstring* key;
        // The key is read from the node's value pointer and returned as a string.
        key = AsString(GetValuePointer(_Pnode));
        return key;
    }
}
