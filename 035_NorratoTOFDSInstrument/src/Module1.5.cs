/*
 * Low-level helpers that read and write native objects through raw pointers at fixed byte offsets,
 * covering COM string, variant and interface handles, CRT time calls, sample and map access,
 * serial-port locking, vector bookkeeping, and the simulated instrument's heater, flow controller
 * and thermistor models. Most methods wrap one native call or one field access and return the
 * passed pointer for chaining. The vector helpers all read begin, end and capacity-end pointers at
 * offsets 12, 16 and 20 and divide byte distances by 4, the size of each stored pointer. The
 * simulation methods work on integer raw values and convert them to physical units with per-object
 * float scale and offset fields. Lock and unlock pairs enter and leave a critical section embedded
 * in the object and must be called in balanced pairs.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// Returns the character count of the wide string whose pointer sits at offset 0 of the data
	/// block, or 0 when that pointer is null, so an empty data block never reaches SysStringLen.
	/// </summary>
	internal static unsafe uint GetDataLength(_bstr_t.Data_t* data)
		{
			uint length;
			if (*(int*)data == 0)
			{
				length = 0;
			}
			else
			{
				length = SysStringLen((char*)*(int*)data);
			}
			return length;
		}
	/// <summary>
	/// The wrapper holds only a pointer to its data block at offset 0; a null block yields length
	/// 0, otherwise the count comes from GetDataLength.
	/// </summary>
	internal static unsafe uint GetBstrLength(_bstr_t* bstr)
		{
			uint length;
			if (*(int*)bstr == 0)
			{
				length = 0;
			}
			else
			{
				length = GetDataLength((_bstr_t.Data_t*)*(int*)bstr);
			}
			return length;
		}
	/// <summary>
	/// Detects unsigned overflow by checking whether the wrapped sum is smaller than an operand:
	/// 0xFFFFFFFF + 2 wraps to 1, which is less than 2, so the call returns -1 and leaves *puResult
	/// untouched. On success it writes the sum and returns 0.
	/// </summary>
	internal static unsafe int TryAddUInt(uint uAugend, uint uAddend, uint* puResult)
		{
			int result;
			if (uAugend + uAddend < uAddend)
			{
				result = -1;
			}
			else
			{
				*(int*)puResult = (int)(uAugend + uAddend);
				result = 0;
			}
			return result;
		}
	internal static unsafe int TryMultiplyUInt(uint uMultiplicand, uint uMultiplier, uint* puResult)
		{
			int result;
			// Widening both factors to 64 bits makes the product exact, so comparing it with the
			// 32-bit maximum tells whether it fits; 0x10000 * 0x10000 is 2^32 and fails with -1
			// without writing the result.
			ulong product = (ulong)uMultiplicand * (ulong)uMultiplier;
			if (product <= 4294967295ul)
			{
				*puResult = (uint)product;
				result = 0;
			}
			else
			{
				result = -1;
			}
			return result;
		}
	/// <summary>
	/// Stores the raw interface pointer in the handle's first word and takes an extra reference
	/// only when fAddRef is set, so a caller passing false hands over a reference it already owns;
	/// ReleaseParseError is the matching release.
	/// </summary>
	internal static unsafe ParseErrorHandle* AttachParseError(ParseErrorHandle* handle, MSXML2.IXMLDOMParseError* pInterface, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fAddRef)
		{
			*(int*)handle = (int)pInterface;
			if (fAddRef)
			{
				AddRefParseErrorInterface(handle);
			}
			return handle;
		}
	internal static unsafe void ReleaseParseError(ParseErrorHandle* handle)
		{
			ReleaseParseErrorInterface(handle);
		}
	internal static unsafe void ClearVariant(_variant_t* variant)
		{
			VariantClear((tagVARIANT*)variant);
		}
	/// <summary>
	/// Builds a string variant: the type tag 8 goes into the first 16 bits and the string pointer
	/// into offset 8. A null source stores a null pointer.
	/// </summary>
	internal static unsafe _variant_t* InitVariantFromBstr(_variant_t* variant, _bstr_t* bstrSrc)
		{
			*(short*)variant = (short)8;
			char* source = GetWideString(bstrSrc);
			if (source == null)
			{
				*(int*)((nint)variant + 8) = 0;
			}
			else
			{
				*(int*)((nint)variant + 8) = (int)SysAllocStringByteLen((sbyte*)source, SysStringByteLen(source));
				// A null result from the allocation raises a COM error through _com_issue_error
				// instead of leaving a variant with a null string.
				if (*(int*)((nint)variant + 8) == 0)
				{
					_com_issue_error(-2147024882);
				}
			}
			return variant;
		}
	/// <summary>
	/// The time wrappers below each forward to one CRT call: _mktime64 normalizes the tm fields and
	/// returns the calendar time, _localtime64_s fills *_Tm and returns an error code, and _time64
	/// returns the current time and also stores it through _Time when that pointer is non-null.
	/// </summary>
	internal static unsafe long MakeTime64(tm* _Tm)
		{
			long time = _mktime64(_Tm);
			return time;
		}
	internal static unsafe int ConvertToLocalTime(tm* _Tm, long* _Time)
		{
			int error = _localtime64_s(_Tm, _Time);
			return error;
		}
	/// <summary>
	/// Converts the wide string at offset 0 to a narrow string on first use and caches the result
	/// at offset 4, so later calls return the same cached pointer without converting again.
	/// </summary>
	internal static unsafe sbyte* GetAnsiString(_bstr_t.Data_t* data)
		{
			if (*(int*)((nint)data + 4) == 0)
			{
				*(int*)((nint)data + 4) = (int)ConvertToNarrow((char*)*(int*)data);
			}
			sbyte* text = (sbyte*)*(int*)((nint)data + 4);
			return text;
		}
	/// <summary>
	/// Resets the narrow-string cache at offset 4 and sets the word at offset 8 to 1 before storing
	/// the wide string at offset 0.
	/// </summary>
	internal static unsafe _bstr_t.Data_t* InitDataFromBstr(_bstr_t.Data_t* data, char* bstr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fCopy)
		{
			*(int*)((nint)data + 4) = 0;
			*(int*)((nint)data + 8) = 1;
			// With fCopy set and a non-null source, the string is duplicated and an allocation
			// failure raises a COM error; otherwise the caller's pointer, including null, is
			// stored as is, so the block refers to the caller's string.
			if (fCopy && bstr != null)
			{
				*(int*)data = (int)SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
				if (*(int*)data == 0)
				{
					_com_issue_error(-2147024882);
				}
			}
			else
			{
				*(int*)data = (int)bstr;
			}
			return data;
		}
	/// <summary>
	/// Same pattern as AttachParseError: stores the interface pointer and adds a reference only
	/// when fAddRef is set; ReleaseNamedNodeMap is the matching release.
	/// </summary>
	internal static unsafe NamedNodeMapHandle* AttachNamedNodeMap(NamedNodeMapHandle* handle, MSXML2.IXMLDOMNamedNodeMap* pInterface, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fAddRef)
		{
			*(int*)handle = (int)pInterface;
			if (fAddRef)
			{
				AddRefNamedNodeMapInterface(handle);
			}
			return handle;
		}
	internal static unsafe void ReleaseNamedNodeMap(NamedNodeMapHandle* handle)
		{
			ReleaseNamedNodeMapInterface(handle);
		}
	/// <summary>
	/// Returns the index of the first occurrence of cSearch strictly after lStartAfter, or -1. Pass
	/// -1 to search from the start. A null string, or a start position at or beyond the last
	/// character, gives -1 without scanning.
	/// </summary>
	internal static unsafe int FindCharInString(tstring* text, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char cSearch, int lStartAfter, int bNoCase)
		{
			char* current;
			int result;
			if (*(int*)text == 0)
			{
				result = -1;
			}
			else if (lStartAfter + 1 >= (int)wcslen((char*)*(int*)text))
			{
				result = -1;
			}
			else
			{
				// With bNoCase set, only ASCII letters get an alternate case by adding or
				// subtracting 32; any other character matches only itself.
				char alternate = cSearch;
				if (bNoCase != 0)
				{
					if (cSearch >= 'a' && cSearch <= 'z')
					{
						alternate = (char)(cSearch - 32);
					}
					else if (cSearch >= 'A' && cSearch <= 'Z')
					{
						alternate = (char)(cSearch + 32);
					}
				}
				int index = lStartAfter + 1;
				// Characters are two bytes wide, so the scan begins (lStartAfter + 1) * 2 bytes
				// into the buffer. Searching "abc" for 'B' with lStartAfter -1 and no-case starts
				// at index 0 and stops at index 1 on 'b'.
				current = (char*)(*(int*)text + lStartAfter * 2 + 2);
				while (*current != 0 && *current != cSearch && *current != alternate)
				{
					index = index + 1;
					current = current + 1;
				}
				// The loop stops either on a match or on the terminating zero, so this recheck
				// tells the two apart.
				if (*current == cSearch || *current == alternate)
				{
					result = index;
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}
	internal static unsafe long ReadTime64(long* _Time)
		{
			long time = _time64(_Time);
			return time;
		}
	/// <summary>
	/// Returns the heap pointer at offset 0 when one is set; otherwise the characters live in the
	/// buffer at offset 8 of the object itself.
	/// </summary>
	internal static unsafe char* GetCString(tstring* text)
		{
			char* buffer;
			if (*(int*)text != 0)
			{
				buffer = (char*)*(int*)text;
			}
			else
			{
				buffer = (char*)((nint)text + 8);
			}
			return buffer;
		}
	/// <summary>
	/// The sample keeps its time as a 64-bit value at offset 144; SetSampleTime writes the same
	/// slot.
	/// </summary>
	internal static unsafe long GetSampleTime(CSample* sample)
		{
			long time = *(long*)((nint)sample + 144);
			return time;
		}
	internal static unsafe void SetSampleTime(CSample* sample, long dwTime)
		{
			*(long*)((nint)sample + 144) = dwTime;
		}
	/// <summary>
	/// Returns the address of the buffer embedded at offset 92 of the sample, not a copy, so writes
	/// through it change the sample.
	/// </summary>
	internal static unsafe NativeStandardLibrary.SampleBufferStorage* GetSampleBuffer(CSample* sample)
		{
			NativeStandardLibrary.SampleBufferStorage* buffer = (NativeStandardLibrary.SampleBufferStorage*)((nint)sample + 92);
			return buffer;
		}
	internal static unsafe int GetSampleStatus(CSample* sample)
		{
			int status = *(int*)((nint)sample + 152);
			return status;
		}
	internal static unsafe void ClearSampleQueue(CSampleQueue* queue)
		{
			// The queue's map is embedded at offset 4; clearing it empties the queue.
			ClearSequenceMap((NativeStandardLibrary.SequenceMap*)((nint)queue + 4));
		}
	internal static unsafe uint GetQueueSize(NativeStandardLibrary.SequenceMap* map)
		{
			// The element count is read from offset 28 of the map.
			uint size = (uint)(*(int*)((nint)map + 28));
			return size;
		}
	/// <summary>
	/// Forwards to IncrementSequenceConstIterator on the same iterator and returns it for chaining.
	/// </summary>
	internal static unsafe NativeStandardLibrary.SequenceMap.iterator* AdvanceIterator(NativeStandardLibrary.SequenceMap.iterator* iterator)
		{
			IncrementSequenceConstIterator((NativeStandardLibrary.SequenceMap.const_iterator*)iterator);
			return iterator;
		}
	internal static unsafe NativeStandardLibrary.MapEntry* GetIteratorEntry(NativeStandardLibrary.SequenceMap.iterator* iterator)
		{
			// Reads the entry the iterator points at through the const-iterator accessor.
			NativeStandardLibrary.MapEntry* entry = GetConstIteratorEntry((NativeStandardLibrary.SequenceMap.const_iterator*)iterator);
			return entry;
		}
	/// <summary>
	/// Positions the iterator on the first node whose key is not less than _Keyval, as found by
	/// LowerBoundNode.
	/// </summary>
	internal static unsafe NativeStandardLibrary.SequenceMap.iterator* MakeIteratorForKey(NativeStandardLibrary.SequenceMap* map, NativeStandardLibrary.SequenceMap.iterator* result, tstring* _Keyval)
		{
			InitSequenceIterator(result, LowerBoundNode(map, _Keyval), map);
			return result;
		}
	internal static unsafe NativeStandardLibrary.MapRange* EqualRangeByKey(NativeStandardLibrary.SequenceMap* map, NativeStandardLibrary.MapRange* range, tstring* _Keyval)
		{
			EqualRangeCore(map, range, _Keyval);
			return range;
		}
	/// <summary>
	/// Forwards to ResetSequenceConstIterator on the same iterator and returns it.
	/// </summary>
	internal static unsafe NativeStandardLibrary.SequenceMap.iterator* DecrementIterator(NativeStandardLibrary.SequenceMap.iterator* iterator)
		{
			ResetSequenceConstIterator((NativeStandardLibrary.SequenceMap.const_iterator*)iterator);
			return iterator;
		}
	/// <summary>
	/// Binary-tree lower-bound search. It starts at the root reached through the head's parent link
	/// and at each node asks CompareKeys whether the node's key is less than _Keyval. If it is, the
	/// search moves right. If not, the node becomes the new bound and the search moves left. The
	/// search stops at the nil node.
	/// </summary>
	internal static unsafe NativeStandardLibrary.SequenceTree._Node* LowerBoundNode(NativeStandardLibrary.SequenceMap* map, tstring* _Keyval)
		{
			NativeStandardLibrary.SequenceTree._Node* node = (NativeStandardLibrary.SequenceTree._Node*)*(int*)GetSequenceHeadParentLink(map);
			// The pointer at offset 24 is the starting bound, so it is returned unchanged when
			// every key compares less than _Keyval.
			NativeStandardLibrary.SequenceTree._Node* bound = (NativeStandardLibrary.SequenceTree._Node*)*(int*)((nint)map + 24);
			while (*GetSequenceNodeIsNilFlag(node) == 0)
			{
				if (CompareKeys((NativeStandardLibrary.KeyComparer*)((nint)map + 8), GetSequenceNodeValue(node), _Keyval))
				{
					node = (NativeStandardLibrary.SequenceTree._Node*)*(int*)GetSequenceNodeRightLink(node);
				}
				else
				{
					bound = node;
					node = (NativeStandardLibrary.SequenceTree._Node*)*(int*)GetSequenceNodeLeftLink(node);
				}
			}
			return bound;
		}
	/// <summary>
	/// Returns the tag untouched; the iterator argument is not read.
	/// </summary>
	internal static unsafe NativeStandardLibrary.bidirectional_iterator_tag* IteratorCategoryTag(NativeStandardLibrary.bidirectional_iterator_tag* tag, NativeStandardLibrary.SequenceMap.iterator* iterator)
		{
			return tag;
		}
	internal static unsafe long ReadCurrentTime64(long* _Time)
		{
			long time = _time64(_Time);
			return time;
		}
	internal static unsafe int ConvertToLocalTimeSafe(tm* _Tm, long* _Time)
		{
			int error = _localtime64_s(_Tm, _Time);
			return error;
		}
	internal static unsafe long MakeTimeValue64(tm* _Tm)
		{
			long time = _mktime64(_Tm);
			return time;
		}
	internal static unsafe int ConvertToLocalTimeChecked(tm* _Tm, long* _Time)
		{
			int error = _localtime64_s(_Tm, _Time);
			return error;
		}
	internal static unsafe long ReadSystemTime64(long* _Time)
		{
			long time = _time64(_Time);
			return time;
		}
	/// <summary>
	/// The serial port's critical section is embedded at offset 8; each LockSerialPort must be
	/// paired with UnlockSerialPort on the same thread.
	/// </summary>
	internal static unsafe void LockSerialPort(CSerialPort* port)
		{
			EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)port + 8));
		}
	internal static unsafe void UnlockSerialPort(CSerialPort* port)
		{
			LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)port + 8));
		}
	/// <summary>
	/// Copies the serial-specific fields at offsets 404 to 417 first, then hands the rest of the
	/// state to CopyInstrumentStateFrom on the base instrument.
	/// </summary>
	internal static unsafe void CopySerialStateFrom(CSerialInstrument* instrument, CSerialInstrument* cCopy)
		{
			*(int*)((nint)instrument + 404) = *(int*)((nint)cCopy + 404);
			*(int*)((nint)instrument + 408) = *(int*)((nint)cCopy + 408);
			*(short*)((nint)instrument + 412) = *(short*)((nint)cCopy + 412);
			*(short*)((nint)instrument + 414) = *(short*)((nint)cCopy + 414);
			*(ushort*)((nint)instrument + 416) = *(ushort*)((nint)cCopy + 416);
			CopyInstrumentStateFrom((CInstrument*)instrument, (CInstrument*)cCopy);
		}
	/// <summary>
	/// Reads exactly numchar characters with no terminator check. Each step multiplies the running
	/// value by 16 and adds the digit, so "1F" gives 1, then 16 + 15 = 31.
	/// </summary>
	internal static unsafe uint ParseHexValue(CSerialInstrument* instrument, sbyte* hex, uint numchar)
		{
			uint value = 0u;
			sbyte* end = (sbyte*)((nint)hex + (int)numchar);
			sbyte* current = hex;
			while (current < end)
			{
				value = value * 16u;
				if (*current >= 48 && *current <= 57)
				{
					value = value + (uint)(*current - 48);
				}
				else
				{
					// Any character that is not '0' to '9' is upper-cased and measured from 'A',
					// so 'a' and 'A' both add 10.
					value = value + (uint)(toupper(*current) - 65 + 10);
				}
				current = current + 1;
			}
			return value;
		}
	/// <summary>
	/// Walks back from the last byte and returns the index of the last nonzero byte. The loop stops
	/// at index 0, so for bytes {5, 0, 0} and for {0, 0, 0} the result is 0 either way.
	/// </summary>
	internal static unsafe uint FindLastNonZeroIndex(CSerialInstrument* instrument, byte* buffer, uint bufsize)
		{
			uint index = bufsize - 1u;
			while (*(byte*)((nint)buffer + (int)index) == 0 && index > 0u)
			{
				index = index - 1u;
			}
			return index;
		}
	/// <summary>
	/// Hands the progress value to the callback object held in the static pCallbackObj.
	/// </summary>
	internal static unsafe void ReportProgress(int iProgress)
		{
			InvokeProgressCallback(pCallbackObj, iProgress);
		}
	/// <summary>
	/// The instrument's serial port object sits at offset 364, so this locks the critical section
	/// at offset 372 of the instrument.
	/// </summary>
	internal static unsafe void LockInstrumentPort(CSerialInstrument* instrument)
		{
			LockSerialPort((CSerialPort*)((nint)instrument + 364));
		}
	internal static unsafe void UnlockInstrumentPort(CSerialInstrument* instrument)
		{
			UnlockSerialPort((CSerialPort*)((nint)instrument + 364));
		}
	/// <summary>
	/// Returns 1 once the tick count passes offset72 * 100 + offset68 * 6000. For example, a stored
	/// stamp of 50 and a field of 2 give a threshold of 5000 + 12000 = 17000 ticks.
	/// </summary>
	internal static unsafe uint IsHeaterTimeElapsed(CSimInstrument.Heater* heater)
		{
			int elapsed;
			if (GetTickCount() > (uint)(*(int*)((nint)heater + 72) * 100 + *(int*)((nint)heater + 68) * 6000))
			{
				elapsed = 1;
			}
			else
			{
				elapsed = 0;
			}
			return (uint)elapsed;
		}
	internal static unsafe void UpdateHeaterTimestamp(CSimInstrument.Heater* heater)
		{
			// Only after the interval has elapsed is the stamp renewed, so calling this repeatedly
			// does not keep pushing the deadline forward.
			if (IsHeaterTimeElapsed(heater) != 0u)
			{
				*(int*)((nint)heater + 72) = (int)GetTickCount();
				uint rounded;
				// The stamp is rounded down to a multiple of 100 and then divided by 100, storing
				// it in the same hundred-tick units that IsHeaterTimeElapsed multiplies back. A
				// tick count of 123456 is stored as 1234.
				if ((uint)(*(int*)((nint)heater + 72)) % 100u == 0u)
				{
					rounded = (uint)(*(int*)((nint)heater + 72));
				}
				else
				{
					rounded = (uint)(*(int*)((nint)heater + 72)) - (uint)(*(int*)((nint)heater + 72)) % 100u;
				}
				*(int*)((nint)heater + 72) = (int)rounded;
				*(int*)((nint)heater + 72) = (int)((uint)(*(int*)((nint)heater + 72)) / 100u);
			}
		}
	/// <summary>
	/// Advances the simulated heater one step and returns 1 if the temperature changed. It converts
	/// the raw value at offset 8 to a temperature with the float offset at 76 and scale at 80. It
	/// then drifts 20 toward the resting value, applies one of three heating or cooling rules, and
	/// writes the result back as a raw value.
	/// </summary>
	internal static unsafe int ComputeHeaterSetpoint(CSimInstrument.Heater* heater)
		{
			int ambient;
			// The flag at offset 20 selects the resting value: -450 when set, 170 when clear.
			if (*(int*)((nint)heater + 20) != 0)
			{
				ambient = -450;
			}
			else
			{
				ambient = 170;
			}
			int temperature;
			int step;
			int heated;
			int target;
			temperature = (int)(((double)(float)(*(int*)((nint)heater + 8)) + (double)(*(float*)((nint)heater + 76))) / *(float*)((nint)heater + 80));
			int original = temperature;
			// When above the resting value, the temperature drops by 20 but not past it. When at
			// or below it, the temperature rises by 20.
			if (temperature > ambient)
			{
				temperature = temperature - 20;
				if (temperature < ambient)
				{
					temperature = ambient;
				}
			}
			else
			{
				temperature = temperature + 20;
			}
			// Heating rule. It applies when the word at 16 is nonzero, the flag at 24 is set and
			// the target at 12 is above the drifted temperature. The step grows with the gap, and
			// a gap under 10 snaps straight to the target.
			if (0 != *(int*)((nint)heater + 16) && *(int*)((nint)heater + 24) != 0 && *(int*)((nint)heater + 12) > temperature)
			{
				heated = temperature;
				if (abs(temperature - *(int*)((nint)heater + 12)) < 10)
				{
					temperature = *(int*)((nint)heater + 12);
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 50)
				{
					temperature = temperature + 25;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 100)
				{
					temperature = temperature + 40;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 200)
				{
					temperature = temperature + 60;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 500)
				{
					temperature = temperature + 120;
				}
				else
				{
					temperature = temperature + 200;
				}
				// Second candidate from the word at 16 scaled to 0 to 250. With 16 at 65535, 100 *
				// 65535 / 65535 * 250 = 25000, so a drifted 280 becomes (28000 + 25000) / 100 =
				// 530.
				heated = (heated * 100 + *(int*)((nint)heater + 16) * 100 / 65535 * 250) / 100;
				// Bumping by one when the candidate equals the starting temperature keeps it from
				// being reported as no change.
				if (heated == original)
				{
					heated = heated + 1;
				}
				// The candidate closer to the target wins. With target 500, the stepped 400 is off
				// by 100 and 530 by 30, so 530 is kept.
				if (abs(heated - *(int*)((nint)heater + 12)) < abs(temperature - *(int*)((nint)heater + 12)))
				{
					temperature = heated;
				}
			}
			else if (*(int*)((nint)heater + 20) != 0 && *(int*)((nint)heater + 12) < temperature && *(int*)((nint)heater + 24) != 0)
			{
				if (abs(temperature - *(int*)((nint)heater + 12)) < 10)
				{
					temperature = *(int*)((nint)heater + 12);
					step = 0;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 50)
				{
					step = 10;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 100)
				{
					step = 20;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 200)
				{
					step = 40;
				}
				else if (abs(temperature - *(int*)((nint)heater + 12)) < 500)
				{
					step = 100;
				}
				else
				{
					step = 200;
				}
				temperature = temperature - step;
			}
			else if (*(int*)((nint)heater + 24) == 0 || *(int*)((nint)heater + 12) != temperature)
			{
				if (*(int*)((nint)heater + 24) != 0)
				{
					target = *(int*)((nint)heater + 12);
				}
				else
				{
					target = ambient;
				}
				if (target != temperature)
				{
					if (abs(target - temperature) < 10)
					{
						temperature = target;
						step = 0;
					}
					else if (abs(target - temperature) < 100)
					{
						step = 21;
					}
					else if (abs(target - temperature) < 200)
					{
						step = 22;
					}
					else
					{
						int rampRate;
						// A zero ramp rate at offset 32 falls back to 100 so a large gap still
						// closes.
						if (*(int*)((nint)heater + 32) == 0)
						{
							rampRate = 100;
						}
						else
						{
							rampRate = *(int*)((nint)heater + 32);
						}
						step = rampRate;
					}
					if (target > temperature)
					{
						temperature = temperature + step;
					}
					else
					{
						temperature = temperature - step;
					}
				}
			}
			*(int*)((nint)heater + 8) = (int)((double)(float)temperature * (double)(*(float*)((nint)heater + 80)) - *(float*)((nint)heater + 76));
			int changed;
			if (original != temperature)
			{
				changed = 1;
			}
			else
			{
				changed = 0;
			}
			return changed;
		}
	/// <summary>
	/// Turns the percent at offset 4 into a flow: percent times the factor at 20, times the full
	/// scale at 8 divided by 100, times the factor at 24, minus the offset at 16, clamped to the
	/// range 0 to full scale. With 50 percent, full scale 200, factors 1 and offset 0, the flow is
	/// 100.
	/// </summary>
	internal static unsafe float GetMfcFlowSetpoint(CSimInstrument.MassFlowController* controller)
		{
			float flow;
			flow = (float)((double)(float)(*(int*)((nint)controller + 4)) * (double)(*(float*)((nint)controller + 20)));
			flow = (float)((double)flow * (double)(float)(*(int*)((nint)controller + 8)) / 100d);
			flow = (float)((double)flow * (double)(*(float*)((nint)controller + 24)));
			flow = (float)((double)flow - (double)(*(float*)((nint)controller + 16)));
			if (flow < 0d)
			{
				flow = 0f;
			}
			if ((double)flow > (double)(float)(*(int*)((nint)controller + 8)))
			{
				flow = *(int*)((nint)controller + 8);
			}
			return flow;
		}
	/// <summary>
	/// Same conversion as GetMfcFlowSetpoint but starting from the percent at offset 12.
	/// </summary>
	internal static unsafe float GetMfcFlowReading(CSimInstrument.MassFlowController* controller)
		{
			float flow;
			flow = (float)((double)(float)(*(int*)((nint)controller + 12)) * (double)(*(float*)((nint)controller + 20)));
			flow = (float)((double)flow * (double)(float)(*(int*)((nint)controller + 8)) / 100d);
			flow = (float)((double)flow * (double)(*(float*)((nint)controller + 24)));
			flow = (float)((double)flow - (double)(*(float*)((nint)controller + 16)));
			if (flow < 0d)
			{
				flow = 0f;
			}
			if ((double)flow > (double)(float)(*(int*)((nint)controller + 8)))
			{
				flow = *(int*)((nint)controller + 8);
			}
			return flow;
		}
	/// <summary>
	/// Reverses the flow conversion: adds the offset at 16, then divides by the factor at 24, by
	/// the full scale at 8 over 100, and by the factor at 20. Each division is skipped when its
	/// divisor is zero. A flow of 100 with full scale 200 and unit factors gives 50.
	/// </summary>
	internal static unsafe void UpdateMfcPercent(CSimInstrument.MassFlowController* controller, float fFlowML)
		{
			float percent;
			percent = (float)((double)fFlowML + (double)(*(float*)((nint)controller + 16)));
			if (*(float*)((nint)controller + 24) != 0d)
			{
				percent = (float)((double)percent / (double)(*(float*)((nint)controller + 24)));
			}
			if (*(int*)((nint)controller + 8) != 0)
			{
				percent = (float)(percent * 100d / (float)(*(int*)((nint)controller + 8)));
			}
			if (*(float*)((nint)controller + 20) != 0d)
			{
				percent = (float)((double)percent / (double)(*(float*)((nint)controller + 20)));
			}
			// Clamped to 0 to 100, then truncated to an integer and stored in both percent slots,
			// so the setpoint and the reading agree afterward.
			if (percent < 0d)
			{
				percent = 0f;
			}
			if (percent > 100d)
			{
				percent = 100f;
			}
			*(int*)((nint)controller + 12) = (int)(double)percent;
			*(int*)((nint)controller + 4) = *(int*)((nint)controller + 12);
		}
	internal static unsafe int GetTagBoardFirstField(CSimInstrument.TagBoard* board)
		{
			int value = *(int*)((nint)board + 8);
			return value;
		}
	internal static unsafe int GetTagBoardSecondField(CSimInstrument.TagBoard* board)
		{
			int value = *(int*)((nint)board + 12);
			return value;
		}
	/// <summary>
	/// Moves the reading at offset 4 upward: by 50 below 200 and by 25 below 250. From 250 on, it
	/// adds a pseudo-random 0 to 11 below 300 and subtracts it at 300 or above, so the value hovers
	/// around 300. For example, 180 becomes 230, then 255.
	/// </summary>
	internal static unsafe void DriftThermistorReading(CSimInstrument.Thermistor* thermistor)
		{
			int drift;
			if (*(int*)((nint)thermistor + 4) < 200)
			{
				*(int*)((nint)thermistor + 4) = *(int*)((nint)thermistor + 4) + 50;
			}
			else
			{
				if (*(int*)((nint)thermistor + 4) < 250)
				{
					*(int*)((nint)thermistor + 4) = *(int*)((nint)thermistor + 4) + 25;
				}
				else
				{
					// The generator is reseeded from the current time on every call, so calls
					// within the same second draw the same drift.
					srand((uint)GetTime64(null));
					drift = rand() % 12;
					if (*(int*)((nint)thermistor + 4) < 300)
					{
						*(int*)((nint)thermistor + 4) = *(int*)((nint)thermistor + 4) + drift;
					}
					else
					{
						*(int*)((nint)thermistor + 4) = *(int*)((nint)thermistor + 4) - drift;
					}
				}
			}
		}
	/// <summary>
	/// The simulator's critical section is embedded at offset 604 and must be left once for every
	/// time it is entered.
	/// </summary>
	internal static unsafe void LockSimInstrument(CSimInstrument* instrument)
		{
			EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)instrument + 604));
		}
	internal static unsafe void UnlockSimInstrument(CSimInstrument* instrument)
		{
			LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)instrument + 604));
		}
	/// <summary>
	/// The begin and end helpers below build an iterator from the vector's first-element pointer at
	/// offset 12 or its end pointer at offset 16, bound to the vector as its container.
	/// </summary>
	internal static unsafe NativeStandardLibrary.HeaterListIterator* GetHeaterListBegin(NativeStandardLibrary.HeaterList* list, NativeStandardLibrary.HeaterListIterator* result)
		{
			ResetHeaterVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.HeaterListIterator* GetHeaterListEnd(NativeStandardLibrary.HeaterList* list, NativeStandardLibrary.HeaterListIterator* result)
		{
			ResetHeaterVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.ValveListIterator* GetValveListBegin(NativeStandardLibrary.RawHandleVector* list, NativeStandardLibrary.ValveListIterator* result)
		{
			ResetValveVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.ValveListIterator* GetValveListEnd(NativeStandardLibrary.RawHandleVector* list, NativeStandardLibrary.ValveListIterator* result)
		{
			ResetValveVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.MfcListIterator* GetMfcListBegin(NativeStandardLibrary.MfcList* list, NativeStandardLibrary.MfcListIterator* result)
		{
			ResetMfcVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.MfcListIterator* GetMfcListEnd(NativeStandardLibrary.MfcList* list, NativeStandardLibrary.MfcListIterator* result)
		{
			ResetMfcVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.PressureGaugeListIterator* GetPressureGaugeListBegin(NativeStandardLibrary.PressureGaugeList* list, NativeStandardLibrary.PressureGaugeListIterator* result)
		{
			ResetPressureGaugeVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.PressureGaugeListIterator* GetPressureGaugeListEnd(NativeStandardLibrary.PressureGaugeList* list, NativeStandardLibrary.PressureGaugeListIterator* result)
		{
			ResetPressureGaugeVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe uint GetPressureGaugeSize(NativeStandardLibrary.PressureGaugeList* list)
		{
			// Element count is the byte distance from begin to end shifted right by 2, because
			// each slot holds a 4-byte pointer; begin 0x1000 and end 0x100C give 3.
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	internal static unsafe NativeStandardLibrary.ThermistorListIterator* GetThermistorListBegin(NativeStandardLibrary.RawCellVector* list, NativeStandardLibrary.ThermistorListIterator* result)
		{
			ResetThermistorVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.ThermistorListIterator* GetThermistorListEnd(NativeStandardLibrary.RawCellVector* list, NativeStandardLibrary.ThermistorListIterator* result)
		{
			ResetThermistorVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.SampleTubeListIterator* GetSampleTubeListBegin(NativeStandardLibrary.RawBlockVector* list, NativeStandardLibrary.SampleTubeListIterator* result)
		{
			ResetSampleTubeVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.SampleTubeListIterator* GetSampleTubeListEnd(NativeStandardLibrary.RawBlockVector* list, NativeStandardLibrary.SampleTubeListIterator* result)
		{
			ResetSampleTubeVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.StringListIterator* GetStringListBegin(NativeStandardLibrary.RawChunkVector* list, NativeStandardLibrary.StringListIterator* result)
		{
			ResetStringVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.StringListIterator* GetStringListEnd(NativeStandardLibrary.RawChunkVector* list, NativeStandardLibrary.StringListIterator* result)
		{
			ResetStringVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.TagBoardListIterator* GetTagBoardListBegin(NativeStandardLibrary.RawRecordVector* list, NativeStandardLibrary.TagBoardListIterator* result)
		{
			ResetTagBoardVectorIterator(result, *(int*)((nint)list + 12), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe NativeStandardLibrary.TagBoardListIterator* GetTagBoardListEnd(NativeStandardLibrary.RawRecordVector* list, NativeStandardLibrary.TagBoardListIterator* result)
		{
			ResetTagBoardVectorIterator(result, *(int*)((nint)list + 16), (NativeStandardLibrary._Container_base_aux*)list);
			return result;
		}
	internal static unsafe uint GetTagBoardSize(NativeStandardLibrary.RawRecordVector* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Positions at or past the size go to _invalid_parameter_noinfo before the slot address, begin
	/// + _Pos * 4, is computed.
	/// </summary>
	internal static unsafe CSimInstrument.TagBoard** GetTagBoardAt(NativeStandardLibrary.RawRecordVector* list, uint _Pos)
		{
			if (_Pos >= GetTagBoardSize(list))
			{
				_invalid_parameter_noinfo();
			}
			CSimInstrument.TagBoard** element = (CSimInstrument.TagBoard**)(*(int*)((nint)list + 12) + (int)(_Pos * 4u));
			return element;
		}
	/// <summary>
	/// Capacity is the distance from begin to the capacity-end pointer at offset 20, in 4-byte
	/// slots, and is 0 when no storage has been allocated, since a null begin pointer is checked
	/// first.
	/// </summary>
	internal static unsafe uint GetHeaterCapacity(NativeStandardLibrary.HeaterList* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	internal static unsafe uint GetHeaterSize(NativeStandardLibrary.HeaterList* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Fills _Count slots from _Ptr with *_Val using the allocator embedded at offset 8, and
	/// returns the slot just past the last one written.
	/// </summary>
	internal static unsafe CSimInstrument.Heater** InsertHeaters(NativeStandardLibrary.HeaterList* list, CSimInstrument.Heater** _Ptr, uint _Count, CSimInstrument.Heater** _Val)
		{
			FillHeaters(_Ptr, _Count, _Val, (NativeStandardLibrary.NativePair*)((nint)list + 8));
			CSimInstrument.Heater** next = (CSimInstrument.Heater**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule as GetHeaterCapacity: 0 without storage, else slots up to offset 20.
	/// </summary>
	internal static unsafe uint GetValveCapacity(NativeStandardLibrary.RawHandleVector* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	internal static unsafe uint GetValveSize(NativeStandardLibrary.RawHandleVector* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Fills _Count slots with *_Val through the allocator at offset 8 and returns _Ptr advanced by
	/// _Count slots.
	/// </summary>
	internal static unsafe CSimInstrument.Valve** InsertValves(NativeStandardLibrary.RawHandleVector* list, CSimInstrument.Valve** _Ptr, uint _Count, CSimInstrument.Valve** _Val)
		{
			FillValves(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeRange*)((nint)list + 8));
			CSimInstrument.Valve** next = (CSimInstrument.Valve**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule as the other vectors: 0 when begin is null.
	/// </summary>
	internal static unsafe uint GetMfcCapacity(NativeStandardLibrary.MfcList* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	internal static unsafe uint GetMfcSize(NativeStandardLibrary.MfcList* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Fills _Count slots with *_Val and returns the position past them.
	/// </summary>
	internal static unsafe CSimInstrument.MassFlowController** InsertMfcs(NativeStandardLibrary.MfcList* list, CSimInstrument.MassFlowController** _Ptr, uint _Count, CSimInstrument.MassFlowController** _Val)
		{
			FillMfcs(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeNode*)((nint)list + 8));
			CSimInstrument.MassFlowController** next = (CSimInstrument.MassFlowController**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule: 0 when begin is null, else slots up to offset 20.
	/// </summary>
	internal static unsafe uint GetPressureGaugeCapacity(NativeStandardLibrary.PressureGaugeList* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	/// <summary>
	/// Fills _Count slots with *_Val and returns the position past them.
	/// </summary>
	internal static unsafe CSimInstrument.PressureGauge** InsertPressureGauges(NativeStandardLibrary.PressureGaugeList* list, CSimInstrument.PressureGauge** _Ptr, uint _Count, CSimInstrument.PressureGauge** _Val)
		{
			FillPressureGauges(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeCell*)((nint)list + 8));
			CSimInstrument.PressureGauge** next = (CSimInstrument.PressureGauge**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule: 0 when begin is null.
	/// </summary>
	internal static unsafe uint GetThermistorCapacity(NativeStandardLibrary.RawCellVector* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	internal static unsafe uint GetThermistorSize(NativeStandardLibrary.RawCellVector* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Fills _Count slots with *_Val and returns the position past them.
	/// </summary>
	internal static unsafe CSimInstrument.Thermistor** InsertThermistors(NativeStandardLibrary.RawCellVector* list, CSimInstrument.Thermistor** _Ptr, uint _Count, CSimInstrument.Thermistor** _Val)
		{
			FillThermistors(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeBlock2*)((nint)list + 8));
			CSimInstrument.Thermistor** next = (CSimInstrument.Thermistor**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule: 0 when begin is null.
	/// </summary>
	internal static unsafe uint GetSampleTubeCapacity(NativeStandardLibrary.RawBlockVector* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	internal static unsafe uint GetSampleTubeSize(NativeStandardLibrary.RawBlockVector* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Fills _Count slots with *_Val and returns the position past them.
	/// </summary>
	internal static unsafe CSimInstrument.SampleTube** InsertSampleTubes(NativeStandardLibrary.RawBlockVector* list, CSimInstrument.SampleTube** _Ptr, uint _Count, CSimInstrument.SampleTube** _Val)
		{
			FillSampleTubes(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeToken*)((nint)list + 8));
			CSimInstrument.SampleTube** next = (CSimInstrument.SampleTube**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule: 0 when begin is null.
	/// </summary>
	internal static unsafe uint GetStringCapacity(NativeStandardLibrary.RawChunkVector* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	internal static unsafe uint GetStringSize(NativeStandardLibrary.RawChunkVector* list)
		{
			uint size = (uint)(*(int*)((nint)list + 16) - *(int*)((nint)list + 12) >> 2);
			return size;
		}
	/// <summary>
	/// Fills _Count slots with *_Val and returns the position past them.
	/// </summary>
	internal static unsafe tstring** InsertStrings(NativeStandardLibrary.RawChunkVector* list, tstring** _Ptr, uint _Count, tstring** _Val)
		{
			FillStrings(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeFrame*)((nint)list + 8));
			tstring** next = (tstring**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Same capacity rule: 0 when begin is null.
	/// </summary>
	internal static unsafe uint GetTagBoardCapacity(NativeStandardLibrary.RawRecordVector* list)
		{
			int capacity;
			if (*(int*)((nint)list + 12) == 0)
			{
				capacity = 0;
			}
			else
			{
				capacity = *(int*)((nint)list + 20) - *(int*)((nint)list + 12) >> 2;
			}
			return (uint)capacity;
		}
	/// <summary>
	/// Fills _Count slots with *_Val and returns the position past them.
	/// </summary>
	internal static unsafe CSimInstrument.TagBoard** InsertTagBoards(NativeStandardLibrary.RawRecordVector* list, CSimInstrument.TagBoard** _Ptr, uint _Count, CSimInstrument.TagBoard** _Val)
		{
			FillTagBoards(_Ptr, _Count, _Val, (NativeStandardLibrary.NativeAssignHelperOne*)((nint)list + 8));
			CSimInstrument.TagBoard** next = (CSimInstrument.TagBoard**)((nint)_Ptr + (int)(_Count * 4u));
			return next;
		}
	/// <summary>
	/// Both iterators must be bound to the same container, or _invalid_parameter_noinfo is called.
	/// The result is the signed slot difference between their pointers at offset 4, negative when
	/// iterator lies before _Right.
	/// </summary>
	internal static unsafe int HeaterIteratorDistance(NativeStandardLibrary.HeaterListIterator* iterator, NativeStandardLibrary.HeaterListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int ValveIteratorDistance(NativeStandardLibrary.ValveListIterator* iterator, NativeStandardLibrary.ValveListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int MfcIteratorDistance(NativeStandardLibrary.MfcListIterator* iterator, NativeStandardLibrary.MfcListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int PressureGaugeIteratorDistance(NativeStandardLibrary.PressureGaugeListIterator* iterator, NativeStandardLibrary.PressureGaugeListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int ThermistorIteratorDistance(NativeStandardLibrary.ThermistorListIterator* iterator, NativeStandardLibrary.ThermistorListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int SampleTubeIteratorDistance(NativeStandardLibrary.SampleTubeListIterator* iterator, NativeStandardLibrary.SampleTubeListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int StringIteratorDistance(NativeStandardLibrary.StringListIterator* iterator, NativeStandardLibrary.StringListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
	/// <summary>
	/// Same container check and slot difference as HeaterIteratorDistance.
	/// </summary>
	internal static unsafe int TagBoardIteratorDistance(NativeStandardLibrary.TagBoardListIterator* iterator, NativeStandardLibrary.TagBoardListIterator* _Right)
		{
			if (!HasContainer((NativeStandardLibrary._Iterator_base_aux*)iterator) || !IsSameContainer((NativeStandardLibrary._Iterator_base_aux*)iterator, (NativeStandardLibrary._Iterator_base_aux*)_Right))
			{
				_invalid_parameter_noinfo();
			}
			int distance = *(int*)((nint)iterator + 4) - *(int*)((nint)_Right + 4) >> 2;
			return distance;
		}
}
