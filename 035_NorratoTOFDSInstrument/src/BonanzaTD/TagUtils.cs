/*
 * Wraps one native tag object from MiTagUtils2.dll behind a managed handle. It also offers static
 * helpers that parse tag date and time strings and fill a combo box from a text file. A
 * constructor either creates an empty native tag for a given type and format, or builds one from
 * an encoded data string. The instance methods then set and read named fields, list field names
 * and read encoded blocks through that handle. Every instance method checks the handle first, so
 * an instance made without a tag, or one already disposed, returns a default value and does not
 * call the DLL.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class TagUtils : IDisposable
    {

        /// <summary>
        /// Name strings for tag fields and related keys; their text is what reaches the native
        /// side, so changing a value changes the key that any caller using it sends through SetData
        /// or GetData.
        /// </summary>
        public static String FIELD_DATA_START_ID = "DataStartID";
        public static String FIELD_DATA_FORMAT_ID = "DataFormatID";
        public static String FIELD_TAG_CONFIG = "TagConfig";
        public static String FIELD_TAG_ID = "TagID";
        public static String FIELD_TAG_ID_FORMATTED = "TagIDFormatted";
        public static String FIELD_ANALYTICAL_CYCLES = "AnalyticalCycles";
        public static String FIELD_TUBE_LETTER = "TubeLetter";
        public static String FIELD_TUBE_NUMBER = "TubeNumber";
        public static String FIELD_TUBE_STATUS = "TubeStatus";
        public static String FIELD_TUBE_TYPE = "TubeType";
        public static String FIELD_LEAK_FAILURES = "LeakFailures";
        public static String FIELD_RECOLLECT_TUBE_LETTER = "RecollectionTubeLetter";
        public static String FIELD_RECOLLECT_TUBE_NUMBER = "RecollectionTubeNumber";
        public static String FIELD_PACKING_DATE = "PackingDate";
        public static String FIELD_PRESSURE_RATIO = "PressureRatio";
        public static String FIELD_SORBENT_TYPE = "SorbentType";
        public static String FIELD_THERMAL_CYCLES = "ThermalCycles";
        public static String FIELD_BENZENE_BACKGROUND = "BenzeneBackground";
        public static String FIELD_SAMPLE_START_DATE = "SampleStartDate";
        public static String FIELD_SAMPLE_START_TIME = "SampleStartTime";
        public static String FIELD_SAMPLE_END_DATE = "SampleEndDate";
        public static String FIELD_SAMPLE_END_TIME = "SampleEndTime";
        public static String FIELD_FLOW_RATE = "FlowRate";
        public static String FIELD_START_FLOW_RATE = "StartFlowRate";
        public static String FIELD_END_FLOW_RATE = "EndFlowRate";
        public static String FIELD_SAMPLE_DURATION = "SampleDuration";
        public static String FIELD_PUMP_REF = "PumpRef";
        public static String FIELD_SAMPLE_REF = "SampleRef";
        public static String FIELD_SAMPLE_MODE = "SampleMode";
        public static String FIELD_SAMPLE_LOCATION = "SampleLocation";
        public static String FIELD_TD_METHOD = "TDMethod";
        public static String FIELD_TARGET_CODE = "TargetCode";
        public static String FIELD_TEXT = "Text";
        public static String TAG_ENCODED_DATA = "EncodedData";
        public static String TAG_ERROR = "TagError";

        public static String FUNC_CLEAR_ALL = "FuncClearAll";
        public static String FUNC_CLEAR_TUBE = "FuncClearTube";
        public static String FUNC_CLEAR_SAMPLE = "FuncClearSample";
        public static String FUNC_CLEAR_SAMPLE_START = "FuncClearSampleStart";
        public static String FUNC_CLEAR_SAMPLE_END = "FuncClearSampleEnd";


        /// <summary>
        /// Native entry points in MiTagUtils2.dll; each string parameter is marshalled as an ANSI,
        /// null-terminated LPStr, and each char* return is later read as a BSTR by the managed
        /// wrappers below.
        /// </summary>
        [DllImport("MiTagUtils2.dll", EntryPoint = "comCreateTagObject")]
        private static extern unsafe void* dll_CreateTagObject(int tagType, int format);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comCreateTagFromData")]
        private static extern unsafe void* dll_CreateTagFromData(int tagType, [MarshalAs(UnmanagedType.LPStr)]string data);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetTagUtilsVersion")]
        private static extern int dll_GetTagUtilsVersion();

        [DllImport("MiTagUtils2.dll", EntryPoint = "comDestroyTagData")]
        private static extern unsafe void dll_DestroyTagData(void* obj);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetTagType")]
        private static extern unsafe int dll_GetTagType(void* obj);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetTagBlock")]
        private static extern unsafe char* dll_GetTagBlock(void* obj, int blockno);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetBlockCount")]
        private static extern unsafe int dll_GetBlockCount(void* obj);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetTagFormat")]
        private static extern unsafe int dll_GetTagFormat(void* obj);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comSetTagData")]
        private static extern unsafe void dll_SetTagData(void* obj, [MarshalAs(UnmanagedType.LPStr)] string field, [MarshalAs(UnmanagedType.LPStr)]  string data);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetTagData")]
        private static extern unsafe char* dll_GetTagData(void* obj, [MarshalAs(UnmanagedType.LPStr)] string field);

        [DllImport("MiTagUtils2.dll", EntryPoint = "comGetTagFields")]
        private static extern unsafe char* dll_GetTagFields(void* obj);

        /// <summary>
        /// Handle to the native tag owned by this instance; null means no tag. Only the
        /// constructors and ReleaseTag assign it.
        /// </summary>
        unsafe void* tagObject;

        /// <summary>
        /// Builds the native tag from an encoded data string; the enum value is passed as its
        /// integer code.
        /// </summary>
        public unsafe TagUtils(TagType type, string data)
        {
            tagObject = dll_CreateTagFromData((int)type, data);
        }

        /// <summary>
        /// Creates an empty native tag of the given type and format, both passed as their integer
        /// codes.
        /// </summary>
        public unsafe TagUtils(TagType type, TagFormat format)
        {
            tagObject = dll_CreateTagObject((int)type, (int)format);
        }

        /// <summary>
        /// Leaves the handle null for this instance's whole lifetime, so the methods return -1, 0,
        /// an empty string or null instead of calling the DLL.
        /// </summary>
        public unsafe TagUtils()
        {
            tagObject = null;
        }

        /// <summary>
        /// Destroys the native tag and clears the handle, so a repeated call, such as from a second
        /// Dispose, does nothing.
        /// </summary>
        private unsafe void ReleaseTag()
        {
            if (tagObject != null) dll_DestroyTagData(tagObject);
            tagObject = null;
        }

        /// <summary>
        /// Splits the comma-separated list from GetFields into names. With no tag it returns null.
        /// An empty list from the DLL yields a one-element array holding an empty string. Example:
        /// "A,B" gives {"A", "B"}.
        /// </summary>
        public unsafe string[] GetAllFields()
        {
            char[] chr;
            string[] values;
            string st = null;
            values = null;
            if ((tagObject != null))
            {
                st = GetFields();
                chr = new char[1];
                chr[0] = ',';
                values = st.Split(chr);
            }
            return values;
        }

        /// <summary>
        /// Native format code, or -1 when there is no tag.
        /// </summary>
        public unsafe int GetFormat()
        {
            int value = -1;

            if ((tagObject != null))
            {
                value = dll_GetTagFormat(tagObject);
            }

            return value;
        }

        /// <summary>
        /// Native tag type code, or -1 when there is no tag.
        /// </summary>
        public unsafe int GetTagType()
        {
            int value = -1;

            if ((tagObject != null))
            {
                value = dll_GetTagType(tagObject);
            }

            return value;
        }

        /// <summary>
        /// Sends the integer as its ToString text, because the native setter only takes strings.
        /// </summary>
        public unsafe void SetData(string field, int data)
        {
            if ((tagObject != null))
            {
                int value = data;
                dll_SetTagData(tagObject, field, value.ToString());
            }
        }

        public unsafe void SetData(string field, string data)
        {
            if ((tagObject != null))
                dll_SetTagData(tagObject, field, data);
        }

        /// <summary>
        /// Reads the field as a BSTR pointer and copies it into a managed string before the pointer
        /// is passed to Module1.SysFreeString; the pointer is not touched afterwards. Returns an
        /// empty string when there is no tag.
        /// </summary>
        public unsafe string GetData(string field)
        {
            string value = null;
            value = "";
            char* p;

            if ((tagObject != null))
            {
                p = dll_GetTagData(tagObject, field);
                value = Marshal.PtrToStringBSTR(((IntPtr)(p)));
                Module1.SysFreeString(p);
            }
            return value;
        }

        /// <summary>
        /// Same read, copy and hand-off sequence as GetData, applied to the comma-separated field
        /// list that GetAllFields splits.
        /// </summary>
        public unsafe string GetFields()
        {
            string value = null;
            value = "";
            char* p;

            if ((tagObject != null))
            {
                p = dll_GetTagFields(tagObject);
                value = Marshal.PtrToStringBSTR(((IntPtr)(p)));
                Module1.SysFreeString(p);
            }
            return value;
        }

        /// <summary>
        /// Block count from the DLL, or 0 with no tag, so a loop bounded by this count does nothing
        /// on an instance without a tag.
        /// </summary>
        public unsafe int GetNumBlocks()
        {
            int value = 0;

            if ((tagObject != null))
            {
                value = dll_GetBlockCount(tagObject);
            }
            return value;
        }

        /// <summary>
        /// Returns one encoded block using the same BSTR copy and hand-off steps; blockNo is passed
        /// through without a range check.
        /// </summary>
        public unsafe string GetBlock(int blockNo)
        {
            string value = null;
            value = "";
            char* p;
            if ((tagObject != null))
            {
                p = dll_GetTagBlock(tagObject, blockNo);
                value = Marshal.PtrToStringBSTR(((IntPtr)(p)));
                Module1.SysFreeString(p);
            }
            return value;
        }

        /// <summary>
        /// Parses yyyy-MM-dd text with the invariant culture, and an empty string gives the fixed
        /// year-2000 default. Null does not count as empty: it reaches ParseExact and throws, as
        /// does text in any other layout.
        /// </summary>
        public static DateTime GetDate(string date)
        {
            DateTime time = new DateTime(2000, 1, 1, 0, 0, 0);
            if (date != "")
            {
                time = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return time;
        }

        /// <summary>
        /// Parses 24-hour HH:mm:ss text. Because the format has no date part, the result carries
        /// the current date. An empty string gives DateTime.MinValue instead.
        /// </summary>
        public static DateTime GetTime(string time)
        {
            DateTime t = DateTime.MinValue;
            if (time != "")
            {
                t = DateTime.ParseExact(time, "HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return t;
        }

        /// <summary>
        /// Joins the two strings with a space and parses them as one yyyy-MM-dd HH:mm:ss value. If
        /// either string is empty, the year-2000 default is returned, so a date without a time is
        /// discarded.
        /// </summary>
        public static DateTime GetDateTime(string date, string time)
        {
            DateTime timeDate;
            String timeDateStr = null;
            timeDate = new DateTime(2000, 1, 1, 0, 0, 0);
            if ((date != "") && (time != ""))
            {
                timeDateStr = date + " " + time;
                timeDate = DateTime.ParseExact(timeDateStr, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return timeDate;
        }

        /// <summary>
        /// Refills the combo box from a comma-separated text file. Only a line with exactly three
        /// fields and a non-empty middle field adds that middle field. Example: "A,B,C" adds "B",
        /// while "A,,C", "A,B" and "A,B,C,D" add nothing.
        /// </summary>
        public static void LoadComboText(ComboBox box, string filename, int selected)
        {
            string buffer;
            StreamReader sr = null;
            buffer = null;
            string[] words;
            words = null;


            char[] chr;

            try
            {
                // Clearing happens before the file is opened, so if opening fails the box is left
                // empty and the exception is only traced.
                box.Items.Clear();
                sr = new StreamReader(filename);

                while (true)
                {
                    buffer = sr.ReadLine();
                    if (!(buffer != null))
                    {
                        break;
                    }

                    chr = new char[1];
                    chr[0] = ',';
                    words = buffer.Split(chr);
                    if ((words.Length == 3) && (!string.IsNullOrEmpty(words[1])))
                        box.Items.Add(words[1]);
                }
                sr.Close();

                // The selection is set after all items are loaded. An index below -1 or past the
                // last item throws; the catch only traces it, and the loaded items stay.
                box.SelectedIndex = selected;
            }
            catch (Exception exc)
            {
                Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Dispose pattern: the native tag is released only on the disposing path; the false path
        /// does nothing in this class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseTag();
            }
        }

        /// <summary>
        /// Releases the native tag and tells the runtime that no finalization is needed for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
