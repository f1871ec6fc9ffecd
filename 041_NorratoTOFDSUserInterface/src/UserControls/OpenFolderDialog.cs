using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

using System.IO;
namespace Norrato.TOFDS.UserInterface.UserControls
{
    //
    // Summary:
    //     Represents a common dialog box that displays all the available folders and provides
    //     an option to create a new folder. Its purpose is to select only one folder.
    public class OpenFolderDialog
    {
        private class WindowWrapper : IWin32Window
        {
            private readonly IntPtr _handle;

            public IntPtr Handle
            {
                get
                {
                    return _handle;
                }
            }

            public WindowWrapper(IntPtr handle)
            {
                _handle = handle;
            }
        }
        private struct ShowDialogResult
        {
            public bool Result { get; set; }
            public string FileName { get; set; }
        }

        private static class VistaDialog
        {
            /// <summary>
            /// The filter's pattern is a lone newline, so no file name matches it and only folders
            /// are listed.
            /// </summary>
            private const string c_foldersFilter = "Folders|\n";

            private const BindingFlags c_flags =
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            private static readonly Assembly s_windowsFormsAssembly =
                typeof(FileDialog).Assembly;

            /// <summary>
            /// These reflect on internal Windows Forms members and resolve when the class is first
            /// used. If any of them is absent, that first use throws TypeInitializationException.
            /// </summary>
            private static readonly Type s_iFileDialogType =
                s_windowsFormsAssembly.GetType("System.Windows.Forms.FileDialogNative+IFileDialog");

            private static readonly MethodInfo s_createVistaDialogMethodInfo =
                typeof(OpenFileDialog).GetMethod("CreateVistaDialog", c_flags);

            private static readonly MethodInfo s_onBeforeVistaDialogMethodInfo =
                typeof(OpenFileDialog).GetMethod("OnBeforeVistaDialog", c_flags);

            private static readonly MethodInfo s_getOptionsMethodInfo =
                typeof(FileDialog).GetMethod("GetOptions", c_flags);

            private static readonly MethodInfo s_setOptionsMethodInfo =
                s_iFileDialogType.GetMethod("SetOptions", c_flags);

            private static readonly uint s_fosPickFoldersBitFlag =
                (uint)s_windowsFormsAssembly.GetType("System.Windows.Forms.FileDialogNative+FOS")
                                            .GetField("FOS_PICKFOLDERS")
                                            .GetValue(null);

            /// <summary>
            /// The event sink forwards the dialog's OK handling to openFileDialog. That is how
            /// openFileDialog.FileName gets filled in before it is read after Show.
            /// </summary>
            private static readonly ConstructorInfo s_vistaDialogEventsConstructorInfo =
                s_windowsFormsAssembly.GetType("System.Windows.Forms.FileDialog+VistaDialogEvents")
                                      .GetConstructor(c_flags, null, new[] { typeof(FileDialog) }, null);

            private static readonly MethodInfo s_adviseMethodInfo =
                s_iFileDialogType.GetMethod("Advise");

            private static readonly MethodInfo s_unAdviseMethodInfo =
                s_iFileDialogType.GetMethod("Unadvise");

            private static readonly MethodInfo s_showMethodInfo =
                s_iFileDialogType.GetMethod("Show");

            public static ShowDialogResult Show(
                IntPtr ownerHandle,
                string initialDirectory,
                string title)
            {
                var openFileDialog = new OpenFileDialog
                {
                    AddExtension = false,
                    CheckFileExists = false,
                    DereferenceLinks = true,
                    Filter = VistaDialog.c_foldersFilter,
                    Multiselect = false,
                    Title = title
                };

                // Path.Combine with "a" evens out a trailing separator before the case-insensitive
                // comparison. For example, "C:\App" and "C:\App\" both become "C:\App\a". The
                // initial directory is set only when the working directory is the first
                // application base path.
                if (String.Compare(Path.Combine(Environment.CurrentDirectory, "a"), Path.Combine(Preferences.AppBasePath[0], "a"), true) == 0)
                {
                    if (String.IsNullOrEmpty(initialDirectory))
                        openFileDialog.InitialDirectory = Preferences.AppDataPath("");
                    else
                        openFileDialog.InitialDirectory = initialDirectory;
                }

                var iFileDialog = VistaDialog.s_createVistaDialogMethodInfo.Invoke(openFileDialog, new object[] { });
                VistaDialog.s_onBeforeVistaDialogMethodInfo.Invoke(openFileDialog, new[] { iFileDialog });
                // This follows OnBeforeVistaDialog, which applies the dialog's own settings, so
                // FOS_PICKFOLDERS is OR-ed onto the options last.
                VistaDialog.s_setOptionsMethodInfo.Invoke(
                    iFileDialog,
                    new object[]
                    {
                        (uint)VistaDialog.s_getOptionsMethodInfo.Invoke(openFileDialog, new object[] {})
                        | VistaDialog.s_fosPickFoldersBitFlag
                    });

                // Advise writes the connection token into element 1 of this array. Unadvise later
                // reads it back from the same slot.
                var adviseParametersWithOutputConnectionToken = new[]
                {
                    VistaDialog.s_vistaDialogEventsConstructorInfo.Invoke(new object[] { openFileDialog }),
                    0U
                };

                VistaDialog.s_adviseMethodInfo.Invoke(iFileDialog, adviseParametersWithOutputConnectionToken);

                try
                {
                    // Show returns an HRESULT. Only 0 (S_OK) counts as OK, and cancelling returns
                    // a non-zero value.
                    int retVal = (int)VistaDialog.s_showMethodInfo.Invoke(iFileDialog, new object[] { ownerHandle });
                    var res = new ShowDialogResult
                        {
                            Result = retVal == 0,
                            FileName = openFileDialog.FileName
                        };
                    return res;
                }
                finally
                {
                    // Unadvise is in finally so the event sink is released even if Show throws.
                    VistaDialog.s_unAdviseMethodInfo.Invoke(
                        iFileDialog,
                        new[] { adviseParametersWithOutputConnectionToken[1] });
                }
            }
        }

        private string _folderName = "";
        private string _title;
        private string _initialPath = "";
        //
        // Summary:
        //     Gets or sets the descriptive text displayed above the tree view control in
        //     the dialog box.
        //
        // Returns:
        //     The descriptive text displayed above the tree view control in the dialog box.
        //     The default text is "Select a folder".
        public string Title
        {
            get
            {
                return _title ?? "Select a folder";
            }
            set
            {
                _title = value;
            }
        }
        //
        // Summary:
        //     Get the full path where the folder is located.
        //
        // Returns:
        //     The full path where the folder is located.
        public string FolderName
        {
            get
            {
                return _folderName;
            }
        }
        //
        // Summary:
        //     Gets the full path of the folder selected by the user.
        //
        // Returns:
        //     A System.String that contains the folder path of the folder selected by the
        //     user in the dialog box.
        public string SelectedPath
        {
            get
            {
                return _folderName;
            }
        }
        //
        // Summary:
        //     Gets or sets the full path of the root folder from which to start browsing.
        //
        // Returns:
        //     The root folder from which to start browsing. The default is an empty string.
        public string InitialPath
        {
            get
            {
                return _initialPath;
            }
            set
            {
                _initialPath = value;
            }
        }
        //
        // Summary:
        //     Shows the Norrato.TOFDS.UserInterface.UserControls.OpenFolderDialog.
        //
        // Returns:
        //     System.Windows.Forms.DialogResult.OK if the user clicks OK in the dialog box;
        //     otherwise, System.Windows.Forms.DialogResult.Cancel.
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }
        //
        // Summary:
        //     Creates a common dialog box with specified owner that displays all the available
        //     folders and provides an option to create a new folder.
        //
        // Parameters:
        //   owner:
        //     Any object that implements System.Windows.Forms.IWin32Window that represents
        //     the top-level window that will own the modal dialog box.
        //
        // Returns:
        //     System.Windows.Forms.DialogResult.OK if the user clicks OK in the dialog box;
        //     otherwise, System.Windows.Forms.DialogResult.Cancel.
        public DialogResult ShowDialog(Form owner)
        {
            // Major version 6 and above uses the Vista-style dialog. Older systems fall back to
            // FolderBrowserDialog.
            var res = (Environment.OSVersion.Version.Major >= 6)
                          ? VistaDialog.Show(owner == null ? IntPtr.Zero : owner.Handle, _initialPath, Title)
                          : ShowXpDialog(owner == null ? IntPtr.Zero : owner.Handle, "", Title);
            // FolderName is overwritten on every call, including on cancel. On the older path a
            // cancel leaves it null.
            _folderName = res.FileName;
            if (res.Result)
            {
                return DialogResult.OK;
            }
            return DialogResult.Cancel;
        }

        private static ShowDialogResult ShowXpDialog(
            IntPtr ownerHandle,
            string initialDirectory,
            string title)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = title;
            folderBrowserDialog.ShowNewFolderButton = false;
            ShowDialogResult res = default(ShowDialogResult);
            // If the user cancels, res keeps its default: Result false and FileName null.
            if (folderBrowserDialog.ShowDialog(new WindowWrapper(ownerHandle)) == DialogResult.OK)
            {
                res.Result = true;
                res.FileName = folderBrowserDialog.SelectedPath;
            }
            return res;
        }
    }
}
