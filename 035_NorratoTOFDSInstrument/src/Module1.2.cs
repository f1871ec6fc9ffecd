/*
 * Support routines for a simulated instrument and the containers it uses. They deep-copy and
 * release a sample-tube record that holds three wide strings, tear objects down with optional
 * freeing, and start and stop a serial instrument. They also wrap reference-counted COM pointers
 * and provide begin, end, dereference and comparison helpers for several tree maps and
 * pointer-range vectors. The tree maps share one layout: a head node pointer at offset 24 that
 * also serves as the end position, and an element count at offset 28. The vectors keep first and
 * last element pointers at offsets 12 and 16, and the sample buffer also keeps an end-of-storage
 * pointer at 20. Iterators hold their position at offset 4 and are bound to a container by
 * AdoptContainer, so checked dereference and equality can reject positions from another container
 * or past the end.
 */
using NativeStandardLibrary;

internal static partial class Module1
{
    /// <summary>
    /// Makes tube an independent copy of cCopy. Each of the three string pointers at offsets 0, 4
    /// and 8 gets a fresh block with the source text copied in, and the integer at offset 12 is
    /// copied by value. Any pointers already in tube are overwritten without being released, so the
    /// destination should hold no owned strings, or ReleaseSampleTubeStrings should run first.
    /// </summary>
    internal static unsafe void CopySampleTube(CSimInstrument.SampleTube* tube, CSimInstrument.SampleTube* cCopy)
    {
        // The +1 makes room for the terminator: a source of "abc" gives wcslen 3, length 4, and
        // the byte count below becomes 8.
        int length = (int)wcslen(*(int*)cCopy) + 1;
        int thirdLength;
        int secondLength;
        int firstLength = length;
        int firstBytes;
        // Byte size is two bytes per character. A length above the signed range gives -1, which
        // the cast to uint passes to AllocateBlock as the largest unsigned value.
        if ((uint)firstLength <= 2147483647u)
        {
            firstBytes = firstLength * 2;
        }
        else
        {
            firstBytes = -1;
        }
        char* thirdBuffer;
        char* secondBuffer;
        char* firstBuffer = (char*)AllocateBlock((uint)firstBytes);
        *(char**)tube = firstBuffer;
        // The destination size passed is the character count including the terminator, which is
        // exactly what was allocated, so the copy fills the block.
        wcscpy_s(*(int*)tube, (uint)length, *(int*)cCopy);
        // The second string is handled the same way, read and written through the pointer at
        // offset 4.
        length = (int)wcslen(*(int*)((nint)cCopy + 4)) + 1;
        secondLength = length;
        int secondBytes;
        if ((uint)secondLength <= 2147483647u)
        {
            secondBytes = secondLength * 2;
        }
        else
        {
            secondBytes = -1;
        }
        secondBuffer = (char*)AllocateBlock((uint)secondBytes);
        *(char**)((nint)tube + 4) = secondBuffer;
        wcscpy_s(*(int*)((nint)tube + 4), (uint)length, *(int*)((nint)cCopy + 4));
        // The third string, at offset 8, follows the same pattern. After it, the integer field at
        // offset 12 is copied directly because it owns no memory.
        length = (int)wcslen(*(int*)((nint)cCopy + 8)) + 1;
        thirdLength = length;
        int thirdBytes;
        if ((uint)thirdLength <= 2147483647u)
        {
            thirdBytes = thirdLength * 2;
        }
        else
        {
            thirdBytes = -1;
        }
        thirdBuffer = (char*)AllocateBlock((uint)thirdBytes);
        *(char**)((nint)tube + 8) = thirdBuffer;
        wcscpy_s(*(int*)((nint)tube + 8), (uint)length, *(int*)((nint)cCopy + 8));
        *(int*)((nint)tube + 12) = *(int*)((nint)cCopy + 12);
    }

    /// <summary>
    /// Frees the three string blocks that CopySampleTube allocated, in field order. The pointers
    /// are left in place afterwards, so the record must not be released again or read until it is
    /// refilled.
    /// </summary>
    internal static unsafe void ReleaseSampleTubeStrings(CSimInstrument.SampleTube* tube)
    {
        ReleaseBlock(*(char**)tube);
        ReleaseBlock(*(char**)((nint)tube + 4));
        ReleaseBlock(*(char**)((nint)tube + 8));
    }

    /// <summary>
    /// Reports false for every instrument and file; neither argument is read.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LoadSimulationFile(CSimInstrument* instrument, char* sFile)
    {
        bool result = false;
        return result;
    }

    /// <summary>
    /// Reports true for every instrument; the argument is not read.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSimulationReady(CSimInstrument* instrument)
    {
        bool result = true;
        return result;
    }

    /// <summary>
    /// Runs the heater's tear-down, then frees its storage only when bit 0 of flags is set. With
    /// flags 0 the caller keeps the memory, for example for an object embedded in another. The
    /// pointer is returned in both cases, so after a call with bit 0 set it must not be
    /// dereferenced.
    /// </summary>
    internal static unsafe void* DeleteHeater(CSimInstrument.Heater* heater, uint flags)
    {
        DestroyHeater(heater);
        if ((flags & 1u) != 0u)
        {
            delete((void*)heater);
        }
        void* result = (void*)heater;
        return result;
    }

    /// <summary>
    /// Same tear-down-then-optional-free pattern as DeleteHeater, for a valve: bit 0 of flags
    /// decides whether the storage is freed.
    /// </summary>
    internal static unsafe void* DeleteValve(CSimInstrument.Valve* valve, uint flags)
    {
        DestroyValve(valve);
        if ((flags & 1u) != 0u)
        {
            delete((void*)valve);
        }
        void* result = (void*)valve;
        return result;
    }

    /// <summary>
    /// Same pattern for a mass flow controller: it is destroyed, and freed only when bit 0 of flags
    /// is set.
    /// </summary>
    internal static unsafe void* DeleteMfc(CSimInstrument.MassFlowController* controller, uint flags)
    {
        DestroyMfc(controller);
        if ((flags & 1u) != 0u)
        {
            delete((void*)controller);
        }
        void* result = (void*)controller;
        return result;
    }

    /// <summary>
    /// Same pattern for a pressure gauge.
    /// </summary>
    internal static unsafe void* DeletePressureGauge(CSimInstrument.PressureGauge* gauge, uint flags)
    {
        DestroyPressureGauge(gauge);
        if ((flags & 1u) != 0u)
        {
            delete((void*)gauge);
        }
        void* result = (void*)gauge;
        return result;
    }

    /// <summary>
    /// Same pattern for a thermistor.
    /// </summary>
    internal static unsafe void* DeleteThermistor(CSimInstrument.Thermistor* thermistor, uint flags)
    {
        DestroyThermistor(thermistor);
        if ((flags & 1u) != 0u)
        {
            delete((void*)thermistor);
        }
        void* result = (void*)thermistor;
        return result;
    }

    /// <summary>
    /// Same pattern for a sample tube; the string blocks are handled by DestroySampleTube before
    /// any freeing of the record itself.
    /// </summary>
    internal static unsafe void* DeleteSampleTube(CSimInstrument.SampleTube* tube, uint flags)
    {
        DestroySampleTube(tube);
        if ((flags & 1u) != 0u)
        {
            delete((void*)tube);
        }
        void* result = (void*)tube;
        return result;
    }

    /// <summary>
    /// Same pattern for a string object.
    /// </summary>
    internal static unsafe void* DeleteString(tstring* text, uint flags)
    {
        DestroyString(text);
        if ((flags & 1u) != 0u)
        {
            delete((void*)text);
        }
        void* result = (void*)text;
        return result;
    }

    /// <summary>
    /// Same pattern for a tag board.
    /// </summary>
    internal static unsafe void* DeleteTagBoard(CSimInstrument.TagBoard* board, uint flags)
    {
        DestroyTagBoard(board);
        if ((flags & 1u) != 0u)
        {
            delete((void*)board);
        }
        void* result = (void*)board;
        return result;
    }

    /// <summary>
    /// Brings a serial instrument up once. The byte at offset 355 is an initialised flag: while it
    /// is 0, the embedded serial port at offset 364 is reset before the base instrument is
    /// initialised, and the flag is then set to 1, so repeated calls do nothing.
    /// </summary>
    internal static unsafe void InitialiseSerialInstrument(CSerialInstrument* instrument)
    {
        if (*(byte*)((nint)instrument + 355) == 0)
        {
            ResetSerialPort((CSerialPort*)((nint)instrument + 364), true);
            InitialiseInstrument((CInstrument*)instrument);
            *(sbyte*)((nint)instrument + 355) = 1;
        }
    }

    /// <summary>
    /// Shuts down in the reverse order of initialisation: the base instrument first, then the
    /// serial port reset. The initialised flag at offset 355 is left untouched here.
    /// </summary>
    internal static unsafe void ShutdownSerialInstrument(CSerialInstrument* instrument)
    {
        ShutdownInstrument((CInstrument*)instrument);
        ResetSerialPort((CSerialPort*)((nint)instrument + 364), true);
    }

    /// <summary>
    /// Same destroy-then-optionally-free pattern as the device helpers, for a UDP comms proxy, with
    /// bit 0 of flags selecting the free.
    /// </summary>
    internal static unsafe void* DeleteUdpCommsProxy(CUDPCommsProxy* proxy, uint flags)
    {
        DestroyUdpCommsProxy(proxy);
        if ((flags & 1u) != 0u)
        {
            delete((void*)proxy);
        }
        void* result = (void*)proxy;
        return result;
    }

    /// <summary>
    /// Builds an empty handle by zeroing its interface pointer. IsNativeHandleSet reports false for
    /// it, and GetNativeHandleNode raises an error on it.
    /// </summary>
    internal static unsafe NativeHandle* InitComResult(NativeHandle* handle)
    {
        *(int*)handle = 0;
        return handle;
    }

    /// <summary>
    /// Copy construction: both handles end up pointing at the same interface, and the AddRef after
    /// the raw copy gives the new holder its own reference.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeHandle* InitComResult(NativeHandle* handle, NativeHandle* cp)
    {
        *(int*)handle = *(int*)cp;
        AddRefNativeHandle(handle);
        return handle;
    }

    /// <summary>
    /// Assignment is delegated to AssignNativeHandlePointer with the raw pointer from cp; reference
    /// handling for the old and new value happens there.
    /// </summary>
    internal static unsafe NativeHandle* AssignNativeHandle(NativeHandle* handle, NativeHandle* cp)
    {
        NativeHandle* result = AssignNativeHandlePointer(handle, *(int*)cp);
        return result;
    }

    /// <summary>
    /// Returns the stored pointer as a DOM node interface. An empty handle is reported through
    /// _com_issue_error instead of yielding a null node.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMNode* GetNativeHandleNode(NativeHandle* handle)
    {
        if (*(int*)handle == 0)
        {
            _com_issue_error(-2147467261);
        }
        MSXML2.IXMLDOMNode* node = (MSXML2.IXMLDOMNode*)*(int*)handle;
        return node;
    }

    /// <summary>
    /// True exactly when the stored interface pointer is non-zero.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsNativeHandleSet(NativeHandle* handle)
    {
        int flag;
        if (*(int*)handle != 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool isSet = flag != 0;
        return isSet;
    }

    /// <summary>
    /// Buffer wrapper counterpart of InitComResult: it starts empty with a zero pointer.
    /// </summary>
    internal static unsafe NativeBuffer* InitNativeBuffer(NativeBuffer* buffer)
    {
        *(int*)buffer = 0;
        return buffer;
    }

    /// <summary>
    /// Copies the raw pointer from cp, then adds a reference so each wrapper owns one.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeBuffer* InitNativeBuffer(NativeBuffer* buffer, NativeBuffer* cp)
    {
        *(int*)buffer = *(int*)cp;
        AddRefNativeBuffer(buffer);
        return buffer;
    }

    /// <summary>
    /// Assignment is delegated to AssignNativeBufferPointer with cp's raw pointer.
    /// </summary>
    internal static unsafe NativeBuffer* AssignNativeBuffer(NativeBuffer* buffer, NativeBuffer* cp)
    {
        NativeBuffer* result = AssignNativeBufferPointer(buffer, *(int*)cp);
        return result;
    }

    /// <summary>
    /// Returns the stored pointer as a DOM node list, raising a COM error through _com_issue_error
    /// when it is empty.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMNodeList* GetNativeBufferNodeList(NativeBuffer* buffer)
    {
        if (*(int*)buffer == 0)
        {
            _com_issue_error(-2147467261);
        }
        MSXML2.IXMLDOMNodeList* nodeList = (MSXML2.IXMLDOMNodeList*)*(int*)buffer;
        return nodeList;
    }

    /// <summary>
    /// Starts a document wrapper empty with a zero pointer, so GetComDocument raises an error until
    /// a document is stored.
    /// </summary>
    internal static unsafe ComDocumentPtr* InitComDocumentPtr(ComDocumentPtr* document)
    {
        *(int*)document = 0;
        return document;
    }

    /// <summary>
    /// Returns the wrapped DOM document, raising a COM error on an empty wrapper instead of
    /// returning null.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMDocument* GetComDocument(ComDocumentPtr* document)
    {
        if (*(int*)document == 0)
        {
            _com_issue_error(-2147467261);
        }
        MSXML2.IXMLDOMDocument* result = (MSXML2.IXMLDOMDocument*)*(int*)document;
        return result;
    }

    /// <summary>
    /// The first element is the head node's left link, which holds the leftmost node. For an empty
    /// map that link points back at the head, so begin equals end.
    /// </summary>
    internal static unsafe TimeIndexedMap.const_iterator* GetTimeIndexedMapBegin(TimeIndexedMap* map, TimeIndexedMap.const_iterator* position)
    {
        InitTimeIndexedConstIterator(position, *GetTimeIndexedHeadLeftLink(map), map);
        TimeIndexedMap.const_iterator* result = position;
        return result;
    }

    /// <summary>
    /// The end position is the head node itself at offset 24, not a null pointer. Dereference
    /// checks compare against this node.
    /// </summary>
    internal static unsafe TimeIndexedMap.const_iterator* GetTimeIndexedMapEnd(TimeIndexedMap* map, TimeIndexedMap.const_iterator* position)
    {
        InitTimeIndexedConstIterator(position, *(TimeIndexedTree._Node**)((nint)map + 24), map);
        TimeIndexedMap.const_iterator* result = position;
        return result;
    }

    /// <summary>
    /// Empties the map and returns it to the empty-tree shape: the root link, leftmost link and
    /// rightmost link all point at the head node, and the count at offset 28 is 0.
    /// </summary>
    internal static unsafe void ClearTimeIndexedMap(TimeIndexedMap* map)
    {
        // Nodes are erased starting from the root, the head's parent link, before the links are
        // reset. Resetting first would lose the only path to the nodes and leak them.
        EraseTimeIndexedTreeNodes(map, *GetTimeIndexedHeadParentLink(map));
        *(int*)GetTimeIndexedHeadParentLink(map) = *(int*)((nint)map + 24);
        *(int*)((nint)map + 28) = 0;
        *(int*)GetTimeIndexedHeadLeftLink(map) = *(int*)((nint)map + 24);
        *(int*)GetTimeIndexedHeadRightLink(map) = *(int*)((nint)map + 24);
    }

    /// <summary>
    /// Begin uses the first element pointer at offset 12; InitElementIterator checks that it lies
    /// within the buffer's range.
    /// </summary>
    internal static unsafe ElementIteratorBase* GetSampleBufferBegin(SampleBufferStorage* buffer, ElementIteratorBase* position)
    {
        InitElementIterator(position, *(CSchedule**)((nint)buffer + 12), (_Container_base_aux*)buffer);
        ElementIteratorBase* result = position;
        return result;
    }

    /// <summary>
    /// End uses the last pointer at offset 16, one past the final element, which
    /// InitElementIterator accepts as a valid position.
    /// </summary>
    internal static unsafe ElementIteratorBase* GetSampleBufferEnd(SampleBufferStorage* buffer, ElementIteratorBase* position)
    {
        InitElementIterator(position, *(CSchedule**)((nint)buffer + 16), (_Container_base_aux*)buffer);
        ElementIteratorBase* result = position;
        return result;
    }

    /// <summary>
    /// Default construction: base iterator state is set up and the node pointer at offset 4 is
    /// zeroed, so the iterator refers to no node.
    /// </summary>
    internal static unsafe TimeIndexedMap.const_iterator* InitTimeIndexedConstIterator(TimeIndexedMap.const_iterator* iterator)
    {
        InitTimeIndexedIteratorBase((TimeIndexedIteratorBase*)iterator);
        *(int*)((nint)iterator + 4) = 0;
        return iterator;
    }

    /// <summary>
    /// Checked dereference. The iterator must be bound to a container and must not sit on that
    /// container's head node, which is the end position; either case goes to
    /// _invalid_parameter_noinfo.
    /// </summary>
    internal static unsafe TimeIndexedEntry* GetTimeIndexedConstIteratorValue(TimeIndexedMap.const_iterator* iterator)
    {
        if (!HasContainer((_Iterator_base_aux*)iterator))
        {
            _invalid_parameter_noinfo();
        }
        // Offset 24 of the container is the head node, so this compares the iterator's node with
        // end.
        if (*(int*)((nint)iterator + 4) == *(int*)((nint)GetContainer((_Iterator_base_aux*)iterator) + 24))
        {
            _invalid_parameter_noinfo();
        }
        TimeIndexedEntry* value = GetTimeIndexedNodeValue(*(TimeIndexedTree._Node**)((nint)iterator + 4));
        return value;
    }

    /// <summary>
    /// Negation of TimeIndexedConstIteratorEquals, so it carries the same container checks.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool TimeIndexedConstIteratorNotEquals(TimeIndexedMap.const_iterator* iterator, TimeIndexedMap.const_iterator* _Right)
    {
        int flag;
        if (!TimeIndexedConstIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    /// <summary>
    /// Default construction for a vector element iterator, with no container and a zero element
    /// pointer at offset 4.
    /// </summary>
    internal static unsafe ElementIteratorBase* InitElementIterator(ElementIteratorBase* iterator)
    {
        InitElementIteratorCore((ElementIteratorCore*)iterator);
        *(int*)((nint)iterator + 4) = 0;
        return iterator;
    }

    /// <summary>
    /// Checked dereference. The iterator needs a container, and its pointer must be strictly below
    /// the container's last pointer at offset 16, so the end position is rejected. The comparison
    /// is unsigned.
    /// </summary>
    internal static unsafe CSchedule* GetElementIteratorValue(ElementIteratorBase* iterator)
    {
        if (!HasContainer((_Iterator_base_aux*)iterator))
        {
            _invalid_parameter_noinfo();
        }
        if ((uint)(*(int*)((nint)iterator + 4)) >= (uint)(*(int*)((nint)GetContainer((_Iterator_base_aux*)iterator) + 16)))
        {
            _invalid_parameter_noinfo();
        }
        // The stored element pointer itself is returned, not a copy of the element.
        CSchedule* value = *(CSchedule**)((nint)iterator + 4);
        return value;
    }

    /// <summary>
    /// Negation of ElementIteratorEquals.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ElementIteratorNotEquals(ElementIteratorBase* iterator, ElementIteratorBase* _Right)
    {
        int flag;
        if (!ElementIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    /// <summary>
    /// Begin is the head's leftmost link, as in GetTimeIndexedMapBegin; an empty map gives begin
    /// equal to end.
    /// </summary>
    internal static unsafe SequenceMap.const_iterator* GetSequenceMapBegin(SequenceMap* map, SequenceMap.const_iterator* position)
    {
        InitSequenceConstIterator(position, *(int*)GetSequenceHeadLeftLink(map), map);
        SequenceMap.const_iterator* result = position;
        return result;
    }

    /// <summary>
    /// End is the head node stored at offset 24.
    /// </summary>
    internal static unsafe SequenceMap.const_iterator* GetSequenceMapEnd(SequenceMap* map, SequenceMap.const_iterator* position)
    {
        InitSequenceConstIterator(position, *(int*)((nint)map + 24), map);
        SequenceMap.const_iterator* result = position;
        return result;
    }

    /// <summary>
    /// Same clearing sequence as ClearTimeIndexedMap: nodes reachable from the root are erased
    /// first, then the head links and the count are reset to the empty state.
    /// </summary>
    internal static unsafe void ClearSequenceMap(SequenceMap* map)
    {
        EraseSequenceTreeNodes(map, *(int*)GetSequenceHeadParentLink(map));
        *(int*)GetSequenceHeadParentLink(map) = *(int*)((nint)map + 24);
        *(int*)((nint)map + 28) = 0;
        *(int*)GetSequenceHeadLeftLink(map) = *(int*)((nint)map + 24);
        *(int*)GetSequenceHeadRightLink(map) = *(int*)((nint)map + 24);
    }

    /// <summary>
    /// Default construction with the node pointer at offset 4 zeroed.
    /// </summary>
    internal static unsafe SequenceMap.const_iterator* InitSequenceConstIterator(SequenceMap.const_iterator* iterator)
    {
        InitIteratorCore((IteratorCore*)iterator);
        *(int*)((nint)iterator + 4) = 0;
        return iterator;
    }

    /// <summary>
    /// Checked dereference that rejects an unbound iterator and the head (end) node before reading
    /// the stored entry.
    /// </summary>
    internal static unsafe MapEntry* GetSequenceConstIteratorValue(SequenceMap.const_iterator* iterator)
    {
        if (!HasContainer((_Iterator_base_aux*)iterator))
        {
            _invalid_parameter_noinfo();
        }
        if (*(int*)((nint)iterator + 4) == *(int*)((nint)GetContainer((_Iterator_base_aux*)iterator) + 24))
        {
            _invalid_parameter_noinfo();
        }
        MapEntry* value = GetSequenceNodeValueStorage(*(int*)((nint)iterator + 4));
        return value;
    }

    /// <summary>
    /// Negation of SequenceConstIteratorEquals.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SequenceConstIteratorNotEquals(SequenceMap.const_iterator* iterator, SequenceMap.const_iterator* _Right)
    {
        int flag;
        if (!SequenceConstIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    /// <summary>
    /// Mutable begin iterator at the head's leftmost link.
    /// </summary>
    internal static unsafe ValueMap.iterator* GetValueMapBegin(ValueMap* map, ValueMap.iterator* position)
    {
        InitValueMapIterator(position, *(int*)GetValueMapHeadLeftLink(map), map);
        ValueMap.iterator* result = position;
        return result;
    }

    /// <summary>
    /// Mutable end iterator at the head node.
    /// </summary>
    internal static unsafe ValueMap.iterator* GetValueMapEnd(ValueMap* map, ValueMap.iterator* position)
    {
        InitValueMapIterator(position, *(int*)((nint)map + 24), map);
        ValueMap.iterator* result = position;
        return result;
    }

    /// <summary>
    /// Same erase-then-reset clearing as the other tree maps, applied to the value map.
    /// </summary>
    internal static unsafe void ClearValueMap(ValueMap* map)
    {
        EraseValueTreeNodes(map, *(int*)GetValueMapHeadParentLink(map));
        *(int*)GetValueMapHeadParentLink(map) = *(int*)((nint)map + 24);
        *(int*)((nint)map + 28) = 0;
        *(int*)GetValueMapHeadLeftLink(map) = *(int*)((nint)map + 24);
        *(int*)GetValueMapHeadRightLink(map) = *(int*)((nint)map + 24);
    }

    /// <summary>
    /// Negation of ValueMapConstIteratorEquals.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ValueMapConstIteratorNotEquals(ValueMap.const_iterator* iterator, ValueMap.const_iterator* _Right)
    {
        int flag;
        if (!ValueMapConstIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    /// <summary>
    /// End position of the flag map, which is its head node at offset 24.
    /// </summary>
    internal static unsafe FlagMap.iterator* GetFlagMapEnd(FlagMap* map, FlagMap.iterator* position)
    {
        InitFlagMapIterator(position, *(int*)((nint)map + 24), map);
        FlagMap.iterator* result = position;
        return result;
    }

    /// <summary>
    /// Negation of FlagMapConstIteratorEquals.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool FlagMapConstIteratorNotEquals(FlagMap.const_iterator* iterator, FlagMap.const_iterator* _Right)
    {
        int flag;
        if (!FlagMapConstIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    /// <summary>
    /// The list keeps its first element pointer at offset 12 and its last pointer at offset 16.
    /// Begin and end are built from these two, and every Get…ListBegin and Get…ListEnd pair below
    /// follows the same layout.
    /// </summary>
    internal static unsafe HeaterVector* GetHeaterListBegin(HeaterList* list, HeaterVector* position)
    {
        ConstructHeaterVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        HeaterVector* result = position;
        return result;
    }

    internal static unsafe HeaterVector* GetHeaterListEnd(HeaterList* list, HeaterVector* position)
    {
        ConstructHeaterVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        HeaterVector* result = position;
        return result;
    }

    /// <summary>
    /// Valve list begin from the first pointer at offset 12.
    /// </summary>
    internal static unsafe ValveVector* GetValveListBegin(RawHandleVector* list, ValveVector* position)
    {
        ConstructValveVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        ValveVector* result = position;
        return result;
    }

    internal static unsafe ValveVector* GetValveListEnd(RawHandleVector* list, ValveVector* position)
    {
        ConstructValveVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        ValveVector* result = position;
        return result;
    }

    /// <summary>
    /// Mass flow controller list begin from offset 12; the matching end uses offset 16.
    /// </summary>
    internal static unsafe MfcVector* GetMfcListBegin(MfcList* list, MfcVector* position)
    {
        ConstructMfcVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        MfcVector* result = position;
        return result;
    }

    internal static unsafe MfcVector* GetMfcListEnd(MfcList* list, MfcVector* position)
    {
        ConstructMfcVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        MfcVector* result = position;
        return result;
    }

    /// <summary>
    /// Pressure gauge list begin from offset 12; the matching end uses offset 16.
    /// </summary>
    internal static unsafe PressureGaugeVector* GetPressureGaugeListBegin(PressureGaugeList* list, PressureGaugeVector* position)
    {
        ConstructPressureGaugeVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        PressureGaugeVector* result = position;
        return result;
    }

    internal static unsafe PressureGaugeVector* GetPressureGaugeListEnd(PressureGaugeList* list, PressureGaugeVector* position)
    {
        ConstructPressureGaugeVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        PressureGaugeVector* result = position;
        return result;
    }

    /// <summary>
    /// Thermistor list begin from offset 12; the matching end uses offset 16.
    /// </summary>
    internal static unsafe ThermistorVector* GetThermistorListBegin(RawCellVector* list, ThermistorVector* position)
    {
        ConstructThermistorVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        ThermistorVector* result = position;
        return result;
    }

    internal static unsafe ThermistorVector* GetThermistorListEnd(RawCellVector* list, ThermistorVector* position)
    {
        ConstructThermistorVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        ThermistorVector* result = position;
        return result;
    }

    /// <summary>
    /// Sample tube list begin from offset 12; the matching end uses offset 16.
    /// </summary>
    internal static unsafe SampleTubeVector* GetSampleTubeListBegin(RawBlockVector* list, SampleTubeVector* position)
    {
        ConstructSampleTubeVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        SampleTubeVector* result = position;
        return result;
    }

    internal static unsafe SampleTubeVector* GetSampleTubeListEnd(RawBlockVector* list, SampleTubeVector* position)
    {
        ConstructSampleTubeVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        SampleTubeVector* result = position;
        return result;
    }

    /// <summary>
    /// String list begin from offset 12; the matching end uses offset 16.
    /// </summary>
    internal static unsafe StringVector* GetStringListBegin(RawChunkVector* list, StringVector* position)
    {
        ConstructStringVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        StringVector* result = position;
        return result;
    }

    internal static unsafe StringVector* GetStringListEnd(RawChunkVector* list, StringVector* position)
    {
        ConstructStringVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        StringVector* result = position;
        return result;
    }

    /// <summary>
    /// Tag board list begin from offset 12; the matching end uses offset 16.
    /// </summary>
    internal static unsafe TagBoardVector* GetTagBoardListBegin(RawRecordVector* list, TagBoardVector* position)
    {
        ConstructTagBoardVector(position, *(int*)((nint)list + 12), (_Container_base_aux*)list);
        TagBoardVector* result = position;
        return result;
    }

    internal static unsafe TagBoardVector* GetTagBoardListEnd(RawRecordVector* list, TagBoardVector* position)
    {
        ConstructTagBoardVector(position, *(int*)((nint)list + 16), (_Container_base_aux*)list);
        TagBoardVector* result = position;
        return result;
    }

    /// <summary>
    /// Default construction, delegated to the list iterator reset. The same pattern repeats for
    /// each device list below.
    /// </summary>
    internal static unsafe HeaterVector* ConstructHeaterVector(HeaterVector* iterator)
    {
        ResetHeaterVectorIterator((HeaterListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the slot holding the heater pointer, so callers dereference twice to
    /// reach the heater.
    /// </summary>
    internal static unsafe CSimInstrument.Heater** GetHeaterVectorValue(HeaterVector* iterator)
    {
        CSimInstrument.Heater** value = GetHeaterVectorIteratorValue((HeaterListIterator*)iterator);
        return value;
    }

    /// <summary>
    /// Negation of HeaterVectorIteratorEquals; the other NotEquals helpers for the device lists
    /// work the same way.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HeaterVectorIteratorNotEquals(HeaterListIterator* iterator, HeaterListIterator* _Right)
    {
        int flag;
        if (!HeaterVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe ValveVector* ConstructValveVector(ValveVector* iterator)
    {
        ResetValveVectorIterator((ValveListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the valve pointer slot.
    /// </summary>
    internal static unsafe CSimInstrument.Valve** GetValveVectorValue(ValveVector* iterator)
    {
        CSimInstrument.Valve** value = GetValveVectorIteratorValue((ValveListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ValveVectorIteratorNotEquals(ValveListIterator* iterator, ValveListIterator* _Right)
    {
        int flag;
        if (!ValveVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe MfcVector* ConstructMfcVector(MfcVector* iterator)
    {
        ResetMfcVectorIterator((MfcListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the controller pointer slot.
    /// </summary>
    internal static unsafe CSimInstrument.MassFlowController** GetMfcVectorValue(MfcVector* iterator)
    {
        CSimInstrument.MassFlowController** value = GetMfcVectorIteratorValue((MfcListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MfcVectorIteratorNotEquals(MfcListIterator* iterator, MfcListIterator* _Right)
    {
        int flag;
        if (!MfcVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe PressureGaugeVector* ConstructPressureGaugeVector(PressureGaugeVector* iterator)
    {
        ResetPressureGaugeVectorIterator((PressureGaugeListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the gauge pointer slot.
    /// </summary>
    internal static unsafe CSimInstrument.PressureGauge** GetPressureGaugeVectorValue(PressureGaugeVector* iterator)
    {
        CSimInstrument.PressureGauge** value = GetPressureGaugeVectorIteratorValue((PressureGaugeListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PressureGaugeVectorIteratorNotEquals(PressureGaugeListIterator* iterator, PressureGaugeListIterator* _Right)
    {
        int flag;
        if (!PressureGaugeVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe ThermistorVector* ConstructThermistorVector(ThermistorVector* iterator)
    {
        ResetThermistorVectorIterator((ThermistorListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the thermistor pointer slot.
    /// </summary>
    internal static unsafe CSimInstrument.Thermistor** GetThermistorVectorValue(ThermistorVector* iterator)
    {
        CSimInstrument.Thermistor** value = GetThermistorVectorIteratorValue((ThermistorListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ThermistorVectorIteratorNotEquals(ThermistorListIterator* iterator, ThermistorListIterator* _Right)
    {
        int flag;
        if (!ThermistorVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe SampleTubeVector* ConstructSampleTubeVector(SampleTubeVector* iterator)
    {
        ResetSampleTubeVectorIterator((SampleTubeListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the sample tube pointer slot.
    /// </summary>
    internal static unsafe CSimInstrument.SampleTube** GetSampleTubeVectorValue(SampleTubeVector* iterator)
    {
        CSimInstrument.SampleTube** value = GetSampleTubeVectorIteratorValue((SampleTubeListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SampleTubeVectorIteratorNotEquals(SampleTubeListIterator* iterator, SampleTubeListIterator* _Right)
    {
        int flag;
        if (!SampleTubeVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe StringVector* ConstructStringVector(StringVector* iterator)
    {
        ResetStringVectorIterator((StringListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the string pointer slot.
    /// </summary>
    internal static unsafe tstring** GetStringVectorValue(StringVector* iterator)
    {
        tstring** value = GetStringVectorIteratorValue((StringListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool StringVectorIteratorNotEquals(StringListIterator* iterator, StringListIterator* _Right)
    {
        int flag;
        if (!StringVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    internal static unsafe TagBoardVector* ConstructTagBoardVector(TagBoardVector* iterator)
    {
        ResetTagBoardVectorIterator((TagBoardListIterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// Returns the address of the tag board pointer slot.
    /// </summary>
    internal static unsafe CSimInstrument.TagBoard** GetTagBoardVectorValue(TagBoardVector* iterator)
    {
        CSimInstrument.TagBoard** value = GetTagBoardVectorIteratorValue((TagBoardListIterator*)iterator);
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool TagBoardVectorIteratorNotEquals(TagBoardListIterator* iterator, TagBoardListIterator* _Right)
    {
        int flag;
        if (!TagBoardVectorIteratorEquals(iterator, _Right))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool notEqual = flag != 0;
        return notEqual;
    }

    /// <summary>
    /// Holder destruction passes the same object down one layer at a time. This chain runs through
    /// the tree holder and tree to the node allocator, and each holder below does the same for its
    /// own base.
    /// </summary>
    internal static unsafe void DestroyTimeIndexedMapHolder(TimeIndexedMapHolder* holder)
    {
        DestroyTimeIndexedTreeHolder((TimeIndexedTreeHolder*)holder);
    }

    /// <summary>
    /// Destruction is delegated to the schedule vector base.
    /// </summary>
    internal static unsafe void DestroyScheduleVectorHolder(ScheduleVectorHolder* holder)
    {
        DestroyScheduleVectorBase((ScheduleVectorBase*)holder);
    }

    /// <summary>
    /// Each Init…Core and Init…Root helper forwards to the next layer until InitIteratorBase runs,
    /// so construction of any iterator ends in the shared base setup.
    /// </summary>
    internal static unsafe TimeIndexedIteratorBase* InitTimeIndexedIteratorBase(TimeIndexedIteratorBase* iterator)
    {
        InitTimeIndexedIteratorCore((TimeIndexedIteratorCore*)iterator);
        return iterator;
    }

    internal static unsafe ElementIteratorCore* InitElementIteratorCore(ElementIteratorCore* iterator)
    {
        InitElementIteratorRoot((ElementIteratorRoot*)iterator);
        return iterator;
    }

    internal static unsafe void DestroySequenceMapHolder(SequenceMapHolder* holder)
    {
        DestroySequenceTreeHolder((SequenceTreeHolder*)holder);
    }

    internal static unsafe IteratorCore* InitIteratorCore(IteratorCore* iterator)
    {
        InitIteratorRoot((IteratorRoot*)iterator);
        return iterator;
    }

    internal static unsafe void DestroyValueMapHolder(ValueMapHolder* holder)
    {
        DestroyValueTreeHolder((ValueTreeHolder*)holder);
    }

    /// <summary>
    /// Each list holder destroys itself through its base type; no extra work happens at this layer.
    /// </summary>
    internal static unsafe void DestroyHeaterListHolder(HeaterListHolder* holder)
    {
        DestroyHeaterListBase((HeaterListBase*)holder);
    }

    internal static unsafe void DestroyValveListHolder(ValveListHolder* holder)
    {
        DestroyValveListBase((ValveListBase*)holder);
    }

    internal static unsafe void DestroyMfcListHolder(MfcListHolder* holder)
    {
        DestroyMfcListBase((MfcListBase*)holder);
    }

    internal static unsafe void DestroyPressureGaugeListHolder(PressureGaugeListHolder* holder)
    {
        DestroyPressureGaugeListBase((PressureGaugeListBase*)holder);
    }

    internal static unsafe void DestroyThermistorListHolder(ThermistorListHolder* holder)
    {
        DestroyThermistorListBase((ThermistorListBase*)holder);
    }

    internal static unsafe void DestroySampleTubeListHolder(SampleTubeListHolder* holder)
    {
        DestroySampleTubeListBase((SampleTubeListBase*)holder);
    }

    internal static unsafe void DestroyStringListHolder(StringListHolder* holder)
    {
        DestroyStringListBase((StringListBase*)holder);
    }

    internal static unsafe void DestroyTagBoardListHolder(TagBoardListHolder* holder)
    {
        DestroyTagBoardListBase((TagBoardListBase*)holder);
    }

    internal static unsafe void DestroyFlagMapHolder(FlagMapHolder* holder)
    {
        DestroyFlagMapBase((FlagMapBase*)holder);
    }

    /// <summary>
    /// One step in the time-indexed destruction chain, from the tree holder to the tree.
    /// </summary>
    internal static unsafe void DestroyTimeIndexedTreeHolder(TimeIndexedTreeHolder* holder)
    {
        DestroyTimeIndexedTree((TimeIndexedTree*)holder);
    }

    internal static unsafe TimeIndexedIteratorCore* InitTimeIndexedIteratorCore(TimeIndexedIteratorCore* iterator)
    {
        InitIteratorBase((_Iterator_base_aux*)iterator);
        return iterator;
    }

    internal static unsafe ElementIteratorRoot* InitElementIteratorRoot(ElementIteratorRoot* iterator)
    {
        InitIteratorBase((_Iterator_base_aux*)iterator);
        return iterator;
    }

    internal static unsafe void DestroySequenceTreeHolder(SequenceTreeHolder* holder)
    {
        DestroySequenceTree((SequenceTree*)holder);
    }

    internal static unsafe IteratorRoot* InitIteratorRoot(IteratorRoot* iterator)
    {
        InitIteratorBase((_Iterator_base_aux*)iterator);
        return iterator;
    }

    internal static unsafe void DestroyValueTreeHolder(ValueTreeHolder* holder)
    {
        DestroyValueTree((ValueTree*)holder);
    }

    /// <summary>
    /// The tree's destruction goes on to its node storage layer.
    /// </summary>
    internal static unsafe void DestroyTimeIndexedTree(TimeIndexedTree* tree)
    {
        DestroyTimeIndexedTreeNodes((TimeIndexedTreeNodes*)tree);
    }

    internal static unsafe void DestroySequenceTree(SequenceTree* tree)
    {
        DestroySequenceTreeNodes((SequenceTreeNodes*)tree);
    }

    internal static unsafe void DestroyValueTree(ValueTree* tree)
    {
        DestroyValueTreeNodes((ValueTreeNodes*)tree);
    }

    /// <summary>
    /// Last step in the chain: the node storage layer is torn down through its allocator.
    /// </summary>
    internal static unsafe void DestroyTimeIndexedTreeNodes(TimeIndexedTreeNodes* nodes)
    {
        DestroyTimeIndexedTreeAllocator((TimeIndexedTreeAllocator*)nodes);
    }

    internal static unsafe void DestroySequenceTreeNodes(SequenceTreeNodes* nodes)
    {
        DestroySequenceTreeAllocator((SequenceTreeAllocator*)nodes);
    }

    internal static unsafe void DestroyValueTreeNodes(ValueTreeNodes* nodes)
    {
        DestroyValueTreeAllocator((ValueTreeAllocator*)nodes);
    }

    /// <summary>
    /// Returns the GUID that LookupInterfaceGuid supplies.
    /// </summary>
    internal static unsafe _GUID* GetInterfaceGuid()
    {
        _GUID* guid = LookupInterfaceGuid();
        return guid;
    }

    /// <summary>
    /// The node's nil marker is the byte at offset 37. A non-zero value marks the head or a leaf
    /// sentinel, which is where EraseTimeIndexedTreeNodes stops.
    /// </summary>
    internal static unsafe sbyte* GetTimeIndexedNodeIsNil(TimeIndexedTree._Node* _Pnode)
    {
        sbyte* isNil = (sbyte*)((nint)_Pnode + 37);
        return isNil;
    }

    /// <summary>
    /// The key is the first member of the stored entry, reached through the node's value area.
    /// </summary>
    internal static unsafe tstring* GetTimeIndexedNodeKey(TimeIndexedTree._Node* _Pnode)
    {
        tstring* key = GetTimeIndexedEntryKey(GetTimeIndexedNodeValue(_Pnode));
        return key;
    }

    /// <summary>
    /// The left child link is the node's first field, at offset 0.
    /// </summary>
    internal static unsafe TimeIndexedTree._Node** GetTimeIndexedNodeLeft(TimeIndexedTree._Node* _Pnode)
    {
        TimeIndexedTree._Node** link = (TimeIndexedTree._Node**)_Pnode;
        return link;
    }

    /// <summary>
    /// The right child link is at offset 8.
    /// </summary>
    internal static unsafe TimeIndexedTree._Node** GetTimeIndexedNodeRight(TimeIndexedTree._Node* _Pnode)
    {
        TimeIndexedTree._Node** link = (TimeIndexedTree._Node**)((nint)_Pnode + 8);
        return link;
    }

    /// <summary>
    /// The stored entry begins at offset 12, after the link fields.
    /// </summary>
    internal static unsafe TimeIndexedEntry* GetTimeIndexedNodeValue(TimeIndexedTree._Node* _Pnode)
    {
        TimeIndexedEntry* value = (TimeIndexedEntry*)((nint)_Pnode + 12);
        return value;
    }

    /// <summary>
    /// Mutable begin at the head's leftmost link, matching the const overload above.
    /// </summary>
    internal static unsafe TimeIndexedMap.iterator* GetTimeIndexedMapBegin(TimeIndexedMap* map, TimeIndexedMap.iterator* position)
    {
        InitTimeIndexedMapIterator(position, *(int*)GetTimeIndexedHeadLeftLink(map), map);
        TimeIndexedMap.iterator* result = position;
        return result;
    }

    /// <summary>
    /// Frees every real node of a subtree. Each right subtree is handled by recursion, while the
    /// left spine is walked in the loop, so the recursion depth follows right branches rather than
    /// the whole tree.
    /// </summary>
    internal static unsafe void EraseTimeIndexedTreeNodes(TimeIndexedMap* map, TimeIndexedTree._Node* _Rootnode)
    {
        TimeIndexedTree._Node* node = _Rootnode;
        // The loop ends at a nil node, so sentinel nodes are never freed here.
        while (*GetTimeIndexedNodeIsNil(node) == 0)
        {
            // The left child is saved before the current node is freed, because its links cannot
            // be read after deallocation.
            EraseTimeIndexedTreeNodes(map, *GetTimeIndexedNodeRight(node));
            node = *GetTimeIndexedNodeLeft(node);
            // The node allocator lives at offset 12 of the map. The entry is destroyed first, then
            // exactly one node's storage is released.
            DestroyTimeIndexedNode((TimeIndexedNodeAllocator*)((nint)map + 12), _Rootnode);
            DeallocateTimeIndexedNode((TimeIndexedNodeAllocator*)((nint)map + 12), _Rootnode, 1u);
            _Rootnode = node;
        }
    }

    /// <summary>
    /// The head's left link holds the leftmost node, used as begin.
    /// </summary>
    internal static unsafe TimeIndexedTree._Node** GetTimeIndexedHeadLeftLink(TimeIndexedMap* map)
    {
        TimeIndexedTree._Node** link = GetTimeIndexedNodeLeft(*(TimeIndexedTree._Node**)((nint)map + 24));
        return link;
    }

    /// <summary>
    /// The head's right link holds the rightmost node.
    /// </summary>
    internal static unsafe TimeIndexedTree._Node** GetTimeIndexedHeadRightLink(TimeIndexedMap* map)
    {
        TimeIndexedTree._Node** link = GetTimeIndexedNodeRight(*(TimeIndexedTree._Node**)((nint)map + 24));
        return link;
    }

    /// <summary>
    /// The head's parent link holds the root; it points back at the head when the map is empty.
    /// </summary>
    internal static unsafe TimeIndexedTree._Node** GetTimeIndexedHeadParentLink(TimeIndexedMap* map)
    {
        TimeIndexedTree._Node** link = GetTimeIndexedNodeParent(*(int*)((nint)map + 24));
        return link;
    }

    /// <summary>
    /// The key is at the very start of the entry, so the entry pointer is reused as the key
    /// pointer.
    /// </summary>
    internal static unsafe tstring* GetTimeIndexedEntryKey(TimeIndexedEntry* _Val)
    {
        tstring* key = (tstring*)_Val;
        return key;
    }

    /// <summary>
    /// Construction does nothing; the helper holds no state that needs setting up.
    /// </summary>
    internal static unsafe NativeAssignHelperThree* InitNativeAssignHelper(NativeAssignHelperThree* helper)
    {
        return helper;
    }

    /// <summary>
    /// Key order is plain string less-than on the two keys; the comparer object is not read.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CompareKeys(KeyComparer* comparer, tstring* _Left, tstring* _Right)
    {
        bool isLess = StringLessThan(_Left, _Right);
        return isLess;
    }

    /// <summary>
    /// Assignment leaves slot unchanged and returns it; nothing is read from source.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeSlot* AssignNativeSlot(NativeSlot* slot, NativeSlot* source)
    {
        return slot;
    }

    /// <summary>
    /// Capacity comes from the storage span, end of storage at 20 minus first at 12, divided by the
    /// 108-byte element size. For example 1000 and 1324 give 3. A buffer with no storage reports 0.
    /// </summary>
    internal static unsafe uint GetSampleBufferCapacity(SampleBufferStorage* buffer)
    {
        int capacity;
        if (*(int*)((nint)buffer + 12) == 0)
        {
            capacity = 0;
        }
        else
        {
            capacity = (*(int*)((nint)buffer + 20) - *(int*)((nint)buffer + 12)) / 108;
        }
        uint result = (uint)capacity;
        return result;
    }

    /// <summary>
    /// Schedule iterator at the first element pointer, offset 12.
    /// </summary>
    internal static unsafe ScheduleIterator* GetSampleBufferBegin(SampleBufferStorage* buffer, ScheduleIterator* position)
    {
        InitScheduleIterator(position, *(int*)((nint)buffer + 12), (_Container_base_aux*)buffer);
        ScheduleIterator* result = position;
        return result;
    }

    /// <summary>
    /// Schedule iterator at the last pointer, offset 16, one past the final element.
    /// </summary>
    internal static unsafe ScheduleIterator* GetSampleBufferEnd(SampleBufferStorage* buffer, ScheduleIterator* position)
    {
        InitScheduleIterator(position, *(int*)((nint)buffer + 16), (_Container_base_aux*)buffer);
        ScheduleIterator* result = position;
        return result;
    }

    /// <summary>
    /// Element count is last minus first divided by 108; for example first 1000 and last 1216 give
    /// 2. An empty buffer with both pointers zero gives 0.
    /// </summary>
    internal static unsafe uint GetSampleBufferCount(SampleBufferStorage* buffer)
    {
        uint count = (uint)((*(int*)((nint)buffer + 16) - *(int*)((nint)buffer + 12)) / 108);
        return count;
    }

    /// <summary>
    /// Sets up fresh storage for _Capacity elements. All three pointers are cleared first, so they
    /// stay zero when nothing is allocated.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocateSampleBuffer(SampleBufferStorage* buffer, uint _Capacity)
    {
        *(int*)((nint)buffer + 12) = 0;
        *(int*)((nint)buffer + 16) = 0;
        *(int*)((nint)buffer + 20) = 0;
        bool allocated;
        // A zero request allocates nothing and returns false, leaving an empty buffer.
        if (_Capacity == 0u)
        {
            allocated = false;
        }
        else
        {
            // A request above GetSampleBufferMaxSize goes to ThrowLengthError. Otherwise the
            // allocator at offset 8 provides the block, last starts equal to first, and end of
            // storage is first plus _Capacity times 108; for example 3 elements give first + 324.
            if (GetSampleBufferMaxSize(buffer) < _Capacity)
            {
                ThrowLengthError();
            }
            else
            {
                *(int*)((nint)buffer + 12) = AllocateSchedules((NativeCursor*)((nint)buffer + 8), _Capacity);
                *(int*)((nint)buffer + 16) = *(int*)((nint)buffer + 12);
                *(int*)((nint)buffer + 20) = *(int*)((nint)buffer + 12) + (int)_Capacity * 108;
            }
            allocated = true;
        }
        return allocated;
    }

    /// <summary>
    /// Destroys the constructed elements in [first, last), then frees the block using the capacity
    /// computed from end of storage. All three pointers are zeroed afterwards, so a second call
    /// sees first as 0 and does nothing.
    /// </summary>
    internal static unsafe void ReleaseSampleBuffer(SampleBufferStorage* buffer)
    {
        if (*(int*)((nint)buffer + 12) != 0)
        {
            DestroySchedules(buffer, *(int*)((nint)buffer + 12), *(int*)((nint)buffer + 16));
            DeallocateSchedules((NativeCursor*)((nint)buffer + 8), *(int*)((nint)buffer + 12), (uint)((*(int*)((nint)buffer + 20) - *(int*)((nint)buffer + 12)) / 108));
        }
        *(int*)((nint)buffer + 12) = 0;
        *(int*)((nint)buffer + 16) = 0;
        *(int*)((nint)buffer + 20) = 0;
    }

    /// <summary>
    /// Writes _Count copies of _Val starting at _Ptr through the buffer's allocator. It returns the
    /// position just past them, which a caller can store as the new last pointer.
    /// </summary>
    internal static unsafe CSchedule* FillSampleBuffer(SampleBufferStorage* buffer, CSchedule* _Ptr, uint _Count, CSchedule* _Val)
    {
        FillSchedules(_Ptr, _Count, _Val, (NativeCursor*)((nint)buffer + 8));
        // Each element takes 108 bytes, so a count of 2 returns _Ptr + 216.
        CSchedule* end = (CSchedule*)((nint)_Ptr + (int)(_Count * 108u));
        return end;
    }

    /// <summary>
    /// Construction does nothing; the cursor holds no state to set up.
    /// </summary>
    internal static unsafe NativeCursor* InitNativeCursor(NativeCursor* cursor)
    {
        return cursor;
    }

    /// <summary>
    /// Copy construction likewise leaves cursor unchanged and ignores source.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeCursor* InitNativeCursor(NativeCursor* cursor, NativeCursor* source)
    {
        return cursor;
    }

    /// <summary>
    /// Binds a const iterator to _Pnode inside _Plist. The node pointer is stored first, then a
    /// null map is rejected before the iterator is registered with its container.
    /// </summary>
    internal static unsafe TimeIndexedMap.const_iterator* InitTimeIndexedConstIterator(TimeIndexedMap.const_iterator* iterator, TimeIndexedTree._Node* _Pnode, TimeIndexedMap* _Plist)
    {
        InitTimeIndexedIteratorBase((TimeIndexedIteratorBase*)iterator);
        *(TimeIndexedTree._Node**)((nint)iterator + 4) = _Pnode;
        if (_Plist == null)
        {
            _invalid_parameter_noinfo();
        }
        AdoptContainer((_Iterator_base_aux*)iterator, (_Container_base_aux*)_Plist);
        return iterator;
    }

    /// <summary>
    /// Advancing is delegated to MoveToNextTimeIndexedNode, and the same iterator is returned so
    /// calls can be chained.
    /// </summary>
    internal static unsafe TimeIndexedMap.const_iterator* IncrementTimeIndexedConstIterator(TimeIndexedMap.const_iterator* iterator)
    {
        MoveToNextTimeIndexedNode(iterator);
        TimeIndexedMap.const_iterator* result = iterator;
        return result;
    }

    /// <summary>
    /// Equality is defined only for iterators of the same map. An unbound iterator, or one bound to
    /// a different container, goes to _invalid_parameter_noinfo before the node pointers are
    /// compared.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool TimeIndexedConstIteratorEquals(TimeIndexedMap.const_iterator* iterator, TimeIndexedMap.const_iterator* _Right)
    {
        if (!HasContainer((_Iterator_base_aux*)iterator) || !IsSameContainer((_Iterator_base_aux*)iterator, (_Iterator_base_aux*)_Right))
        {
            _invalid_parameter_noinfo();
        }
        int flag;
        if (*(int*)((nint)iterator + 4) == *(int*)((nint)_Right + 4))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool equal = flag != 0;
        return equal;
    }

    /// <summary>
    /// Returns the raw node pointer at offset 4 without checking the container or end.
    /// </summary>
    internal static unsafe TimeIndexedTree._Node* GetTimeIndexedConstIteratorNode(TimeIndexedMap.const_iterator* iterator)
    {
        TimeIndexedTree._Node* node = *(TimeIndexedTree._Node**)((nint)iterator + 4);
        return node;
    }

    /// <summary>
    /// Binds an element iterator to _Ptr within _Pvector. The pointer must satisfy first &lt;= _Ptr
    /// &lt;= last, using the container's pointers at offsets 12 and 16, so the end position is
    /// allowed but anything outside the range is rejected.
    /// </summary>
    internal static unsafe ElementIteratorBase* InitElementIterator(ElementIteratorBase* iterator, CSchedule* _Ptr, _Container_base_aux* _Pvector)
    {
        InitElementIteratorCore((ElementIteratorCore*)iterator);
        // Both bounds are compared as unsigned addresses; for first 1000 and last 1216, a pointer
        // of 1216 is accepted and 1324 is rejected.
        if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 12)) > (nuint)(nint)_Ptr || !((nuint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 16))))
        {
            _invalid_parameter_noinfo();
        }
        // The container is adopted before the pointer is stored, so the iterator is registered
        // with its vector once it holds a position.
        AdoptContainer((_Iterator_base_aux*)iterator, _Pvector);
        *(CSchedule**)((nint)iterator + 4) = _Ptr;
        return iterator;
    }
}
