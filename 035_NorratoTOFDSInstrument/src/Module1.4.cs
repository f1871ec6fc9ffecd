/*
 * Groups low-level helpers for wide-character text and for fields of samples, instruments and the
 * method engine. The text helpers all reach the character buffer through TextOf and scan it with C
 * runtime string functions. When that buffer pointer is null, the checks return false, parsing
 * returns 0, searches return -1 and comparisons rank the string lowest. The other helpers read or
 * write structure fields at fixed byte offsets or pass the structure on to other module routines;
 * nothing here keeps state of its own.
 */
using NativeStandardLibrary;

internal static unsafe partial class Module1
{
    #region Text helpers

    /// <summary>
    /// Reads the first pointer-sized field of the tstring as its character buffer, which callers
    /// test for null before scanning.
    /// </summary>
    private static char* TextOf(tstring* text)
    {
        return *(char**)text;
    }

    private static bool IsDigit(char c)
    {
        return c >= '0' && c <= '9';
    }

    /// <summary>
    /// True when every character is a digit, a minus sign or a decimal point.
    /// </summary>
    internal static bool IsNumericString(tstring* text)
    {
        char* cursor = TextOf(text);
        if (cursor == null)
            return false;

        // Only the character set is checked, not the order, so "--1.2" passes, and an empty buffer
        // returns true because the loop never runs.
        for (; *cursor != '\0'; cursor++)
        {
            if (!IsDigit(*cursor) && *cursor != '-' && *cursor != '.')
                return false;
        }
        return true;
    }

    internal static bool StringsEqual(tstring* text, tstring* other)
    {
        return mgu(text, other) != 0;
    }

    internal static bool StringsNotEqual(tstring* text, tstring* other)
    {
        return mgu(text, other) == 0;
    }

    /// <summary>
    /// Returns the position of the search text after the given start, or -1.
    /// </summary>
    internal static int FindSubstring(tstring* text, char* search, int startAfter, int ignoreCase)
    {
        char* buffer = TextOf(text);
        if (buffer == null)
            return -1;

        int searchLength = (int)wcslen(search);
        // limit is one past the last start where the whole search text still fits; a buffer of 10
        // and a search of 3 give limit 8, so starts up to 7 are tried.
        int limit = (int)wcslen(buffer) - (searchLength - 1);
        // Searching begins one past startAfter, so -1 scans from the start and a previous match
        // position finds the next match.
        for (int index = startAfter + 1; index < limit; index++)
        {
            int result = ignoreCase != 0
                ? _wcsnicmp(buffer + index, search, (uint)searchLength)
                : wcsncmp(buffer + index, search, (uint)searchLength);
            if (result == 0)
                return index;
        }
        return -1;
    }

    /// <summary>
    /// Reads the leading decimal digits as an integer.
    /// </summary>
    internal static int ParseDecimalInt(tstring* text)
    {
        char* cursor = TextOf(text);
        if (cursor == null)
            return 0;

        int value = 0;
        // Stops at the first non-digit, so "42abc" gives 42 and "-5" gives 0; "307" builds 3, 30,
        // 307.
        for (; *cursor != '\0' && IsDigit(*cursor); cursor++)
            value = value * 10 + (*cursor - '0');
        return value;
    }

    /// <summary>
    /// Orders empty before set, shorter before longer, then by character.
    /// </summary>
    internal static short CompareStrings(tstring* text, tstring* other)
    {
        char* left = TextOf(text);
        char* right = TextOf(other);
        // A null buffer ranks below a set one, and two nulls are equal.
        if (left == null || right == null)
        {
            if (left == null && right == null)
                return 0;
            return left == null ? (short)-1 : (short)1;
        }

        int leftLength = (int)wcslen(left);
        int rightLength = (int)wcslen(right);
        // Length decides first, so "9" sorts before "10" although a plain character comparison
        // would put it after.
        if (leftLength != rightLength)
            return leftLength < rightLength ? (short)-1 : (short)1;
        return (short)wcscmp(left, right);
    }

    /// <summary>
    /// True for an optionally negative number with an optional fraction.
    /// </summary>
    internal static bool IsNumber(char* sTest)
    {
        char* cursor = sTest;
        bool result = false;

        // One leading minus is skipped; the null test also guards the first digit test below.
        if (cursor != null && *cursor == '-')
            cursor++;

        if (cursor != null && IsDigit(*cursor))
        {
            while (IsDigit(*cursor))
                cursor++;

            // Accepts "12" and "-3.5" but rejects "5." because a point needs a digit after it, and
            // ".5" because a digit must come first.
            if (*cursor == '\0')
            {
                result = true;
            }
            else if (*cursor == '.')
            {
                cursor++;
                if (IsDigit(*cursor))
                {
                    while (IsDigit(*cursor))
                        cursor++;
                    if (*cursor == '\0')
                        result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Parses a number surrounded by optional blanks and tabs.
    /// </summary>
    internal static bool TryParseNum(char* sNum, float* pfNum)
    {
        float value = 0f;
        int divisor = 1;
        int sign = 1;
        char* cursor = sNum;

        // Leading blanks and tabs are skipped, and a string of only blanks fails.
        while (*cursor == ' ' || *cursor == '\t')
            cursor++;
        if (*cursor == '\0')
            return false;

        if (*cursor == '-')
        {
            sign = -1;
            cursor++;
        }
        if (!IsDigit(*cursor))
            return false;

        while (IsDigit(*cursor))
        {
            value = (float)(value * 10d + (*cursor - '0'));
            cursor++;
        }
        // Each fractional digit is divided by the next power of ten: "2.75" adds 7/10 then 5/100.
        if (*cursor == '.')
        {
            cursor++;
            divisor = 10;
            while (IsDigit(*cursor))
            {
                value = (float)(value + (double)(*cursor - '0') / divisor);
                divisor = divisor * 10;
                cursor++;
            }
        }

        while (*cursor == ' ' || *cursor == '\t')
            cursor++;
        // Trailing blanks are allowed, but any other leftover character fails with *pfNum
        // unwritten; on success the sign is applied to the finished magnitude.
        if (*cursor != '\0')
            return false;

        *pfNum = (float)((double)value * sign);
        return true;
    }

    internal static uint GetConstantValue()
    {
        return 3u;
    }

    #endregion

    #region Sample

    internal static CSample* AssignSample(CSample* sample, CSample* source)
    {
        // Self-assignment is skipped, since disposing the target's members first would also
        // dispose the source's; the target is returned either way.
        if (source != sample)
        {
            DisposeSampleMembers(sample);
            lad(sample, source);
        }
        return sample;
    }

    /// <summary>
    /// The 32-bit id is read at byte offset 8 of the sample.
    /// </summary>
    internal static uint GetSampleId(CSample* sample)
    {
        return *(uint*)((byte*)sample + 8);
    }

    /// <summary>
    /// Each of these accessors returns the C string of the tstring stored at the byte offset in its
    /// name.
    /// </summary>
    internal static char* GetSampleField36(CSample* sample)
    {
        return GetCString((tstring*)((byte*)sample + 36));
    }

    internal static char* GetSampleField24(CSample* sample)
    {
        return GetCString((tstring*)((byte*)sample + 24));
    }

    internal static char* GetSampleField128(CSample* sample)
    {
        return GetCString((tstring*)((byte*)sample + 128));
    }

    internal static char* GetSampleField12(CSample* sample)
    {
        return GetCString((tstring*)((byte*)sample + 12));
    }

    internal static char* GetSampleField48(CSample* sample)
    {
        return GetCString((tstring*)((byte*)sample + 48));
    }

    #endregion

    #region Instrument

    internal static CInstrument.CInstrumentMonitors* InitMonitors(CInstrument.CInstrumentMonitors* monitors)
    {
        byte* fields = (byte*)monitors;
        // The critical section sits at offset 12, after three manual-reset event handles; those at
        // offsets 0 and 8 start non-signaled, the one at offset 4 starts signaled.
        InitializeCriticalSection((_RTL_CRITICAL_SECTION*)(fields + 12));
        *(void**)fields = CreateEventW(null, 1, 0, null);
        *(void**)(fields + 8) = CreateEventW(null, 1, 0, null);
        *(void**)(fields + 4) = CreateEventW(null, 1, 1, null);
        return monitors;
    }

    internal static bool IsEnabled(CInstrument* instrument)
    {
        // Returns true regardless of the value SetEnabled stores at offset 353.
        return true;
    }

    internal static void SetEnabled(CInstrument* instrument, bool value)
    {
        *(bool*)((byte*)instrument + 353) = value;
    }

    #endregion

    #region Method engine

    internal static bool HasActiveSteps(CMethodEngine* engine)
    {
        // Zero or a negative count at offset 468 both read as no active steps.
        return *(int*)((byte*)engine + 468) > 0;
    }

    internal static void SetState(CMethodEngine* engine, char* szState)
    {
        // The pointer passed in lies 4 bytes into the engine, so the base is recovered by stepping
        // back before the lookup.
        CMethodEngine* owner = (CMethodEngine*)((byte*)engine - 4);
        uint stateIndex = nkl(owner, szState);
        // uint.MaxValue from the lookup leaves the engine unchanged.
        if (stateIndex != uint.MaxValue)
        {
            // When the field at offset 788 is non-zero, nkz runs before nlx receives the new
            // index.
            if (*(int*)((byte*)owner + 788) != 0)
                nkz(owner, 0, 1);
            nlx(owner, stateIndex);
        }
    }

    internal static void ReportMessage(CMethodEngine* engine, char* szMessage)
    {
        // Unlike ReportMessageDefault, this steps back 4 bytes to the engine base before
        // forwarding.
        nkq((CMethodEngine*)((byte*)engine - 4), szMessage, 0);
    }

    internal static void ReportMessageDefault(CMethodEngine* engine, char* szMessage)
    {
        nkt(engine, szMessage, 0);
    }

    internal static void ReleaseEngineLock(CMethodEngine* engine)
    {
        // Passes the map stored at offset 500 of the engine to lgz.
        lgz((TimeIndexedMap*)((byte*)engine + 500));
    }

    #endregion
}
