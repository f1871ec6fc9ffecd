/*
 * Wraps the shell's COM file-open dialog and embeds this UserControl in it as an extra panel. The
 * panel sits on the right, at the bottom, or across the whole client area, and a managed combo
 * replaces the hidden native file-name combo. ShowDialog shows a hidden DummyForm whose first
 * watched WM_ACTIVATE yields the dialog's window handle, which OpenDialogNative then hooks. On the
 * first sizing message that hook grows the dialog by the panel's size, reparents the panel and
 * combo into it, and posts itself a message that aligns them with the native controls. Later
 * sizing messages realign them, and W7FileSelection keeps the shell view at its own width.
 * FileDialogEventHandler filters choices through Preferences.CanOpenFile, fills the selection list
 * and combo text, and the last folder is read from and saved to the registry around each show.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.UserInterface.UserControls.OS;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Common Dialog to Open a File.
    /// </summary>
    public class OpenFileDialogEx : UserControl
    {
        //  Attributes
        private const SetWindowPosFlags UFLAGSHIDE = (SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOOWNERZORDER | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_HIDEWINDOW);
        /// <summary>
        /// Where the panel sits in the dialog. Right and Bottom add the panel's width or height to
        /// the dialog size; None adds nothing and stretches the panel over the client area on
        /// sizing.
        /// </summary>
        private AddonWindowLocation mStartLocation = AddonWindowLocation.Right;
        /// <summary>
        /// When not Default, its numeric value is sent as the WM_COMMAND wParam to the native
        /// control with id IDCDefaultFolderViewMode as soon as enumeration records that control.
        /// </summary>
        private FolderViewMode mDefaultViewMode = FolderViewMode.Default;
        /// <summary>
        /// Designer container; disposed in Dispose when present.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region internals

        /// <summary>
        /// Class to align custom controls 
        /// </summary>
        internal class ControlAlignment
        {
            /// <summary>
            /// Refence to the control to align
            /// </summary>
            public Control ctrl;
            /// <summary>
            /// Dialog control id of the native control to align against, looked up in
            /// OpenDialogNative's ctrlWindows; rules whose id was not recorded are skipped.
            /// </summary>
            public uint uidAlignWith;
            public bool bAlignTop;
            public bool bAlignLeft;
            public bool bAlignBottom;
            public bool bAlignRight;
            /// <summary>
            /// Exactly one of the four flags ends up true: bV picks the vertical axis and bTL the
            /// top or left edge. So (true,true) gives top, (false,true) left, (true,false) bottom
            /// and (false,false) right.
            /// </summary>
            public ControlAlignment(Control _ctrl, uint uidAlign, bool bV, bool bTL)
            {
                ctrl = _ctrl;
                uidAlignWith = uidAlign;
                bAlignTop = bV && bTL;
                bAlignLeft = !bV && bTL;
                bAlignBottom = bV && !bTL;
                bAlignRight = !bV && !bTL;
            }
        }
        /// <summary>
        /// Rules applied by AlignControls on each arrange, in list order; a later rule for the same
        /// control and axis overwrites the position set by an earlier one.
        /// </summary>
        internal List<ControlAlignment> listAlign = new List<ControlAlignment>();
        #endregion

        /// <summary>
        /// The managed file-name combo is built here, not in InitializeComponent. It is not added
        /// to Controls but is reparented into the native dialog by OpenDialogNative.InitControls,
        /// which copies the native combo's font, position and size.
        /// </summary>
        public OpenFileDialogEx()
        {
            InitializeComponent();

            FileNameComboBox = new ComboBox();
            FileNameComboBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            // File-system autocompletion gives suggestions while typing; the drop-down items are
            // filled separately from the registry lists by OnSelectedTypeChanged.
            FileNameComboBox.AutoCompleteSource = AutoCompleteSource.FileSystem;
            FileNameComboBox.FormattingEnabled = true;
            FileNameComboBox.MaxDropDownItems = 14;
            FileNameComboBox.Name = "comboBoxFileName";
            FileNameComboBox.TabIndex = 4;
            // Every edit is forwarded to the live dialog through SetFileName; OnFileNameChanged
            // detaches this handler while it writes the text itself.
            FileNameComboBox.TextChanged += new System.EventHandler(this.OnFileNameTextChanged);
        }

        //    Class to manage Custom Controls alignment inside the os file dialog
        //    To have a cleaner look
        private class OpenDialogNative : NativeWindow, IDisposable
        {
            // This is the original file dialog window size
            private System.Drawing.Size mOriginalSize;
            /// <summary>
            /// Top-level dialog window learned from WM_ACTIVATE in DummyForm; all rect queries,
            /// reparenting and resizing below act on it.
            /// </summary>
            private IntPtr mOpenDialogHandle;

            // The Base Dialog native window
            private NativeWindow mBaseDialogNative;
            // This is the control that we are using as extra controls, it should have already an assigned handle
            private OpenFileDialogEx mSourceControl;
            /// <summary>
            /// Set once the closing branch of WndProc runs, so no later WM_WINDOWPOSCHANGING can
            /// re-run the one-time setup.
            /// </summary>
            private bool mIsClosing;
            /// <summary>
            /// Set at the start of InitControls; together with mIsClosing it limits the
            /// grow-and-embed logic to the first sizing WM_WINDOWPOSCHANGING.
            /// </summary>
            private bool mInitializated;

            // Dictionary containing the control windows (hWnd)
            // KeyValue contains handles for standard controls
            private System.Collections.Generic.Dictionary<uint, System.Collections.Generic.KeyValuePair<IntPtr, WINDOWINFO>> ctrlWindows = new System.Collections.Generic.Dictionary<uint, KeyValuePair<IntPtr, WINDOWINFO>>();

            // Store the initial client rect
            private Win32.RECT mOpenDialogWindowRect;
            /// <summary>
            /// Client rect captured in InitControls and then enlarged by the addon deltas, so
            /// positions computed from it already include the panel's area.
            /// </summary>
            private Win32.RECT mOpenDialogClientRect;
            /// <summary>
            /// Only the first #32770 window reached, found directly or as a child's parent, is
            /// hooked as mBaseDialogNative; this flag blocks any further one.
            /// </summary>
            private bool mDialogNativeAssigned;

            /// <summary>
            /// True once enumeration meets a DUIViewWndClassName window; InitControls then hooks
            /// that view with W7FileSelection.
            /// </summary>
            private bool W7UI;
            /// <summary>
            /// Stays Zero until the view window is found and is read only when W7UI is true.
            /// </summary>
            private IntPtr mDUIViewWnd = IntPtr.Zero;
            private W7FileSelection mW7FileSelection;

            //
            //      Attributes 
            //
            
            private const SetWindowPosFlags UFLAGSSIZE = (SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOOWNERZORDER | SetWindowPosFlags.SWP_NOMOVE);
            /// <summary>
            /// Size-only flags plus ASYNCWINDOWPOS and DEFERERASE, used while the user drags the
            /// border so the panel's resize is queued rather than done inside WM_SIZING.
            /// </summary>
            private const SetWindowPosFlags UFLAGSSIZEEX = (SetWindowPosFlags.SWP_ASYNCWINDOWPOS | SetWindowPosFlags.SWP_DEFERERASE | SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOOWNERZORDER | SetWindowPosFlags.SWP_NOMOVE);
            private const SetWindowPosFlags UFLAGSMOVE = (SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOOWNERZORDER | SetWindowPosFlags.SWP_NOSIZE);
            private const SetWindowPosFlags UFLAGSHIDE = (SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOOWNERZORDER | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_HIDEWINDOW);
            /// <summary>
            /// Changes only the z-order; the insert-after handle passed with it chooses top, bottom
            /// or topmost.
            /// </summary>
            private const SetWindowPosFlags UFLAGSZORDER = (SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE);

            /// <summary>
            /// Raised at the end of every AlignControls; ShowDialog passes OnArrange, so derived
            /// classes can place their own controls after the native ones have moved.
            /// </summary>
            private EventHandler m_Arrange;

            /// <summary>
            /// AssignHandle hooks the dialog's window procedure at once, so WndProc below sees the
            /// first sizing message; Dispose releases the hook.
            /// </summary>
            public OpenDialogNative(IntPtr handle, OpenFileDialogEx sourceControl, EventHandler arrange)
            {
                mOpenDialogHandle = handle;
                mSourceControl = sourceControl;
                m_Arrange = arrange;

                // Assign handle to hook window proc
                this.AssignHandle(mOpenDialogHandle);
            }

            #region IDisposable Members

            /// <summary>
            /// Releases up to three hooks: the dialog, the base #32770 window if one was assigned,
            /// and the shell-view hook if it was created. Called from DummyForm.OnClosing.
            /// </summary>
            public void Dispose()
            {
                this.ReleaseHandle();
                if (mBaseDialogNative != null)
                    mBaseDialogNative.ReleaseHandle();

                if (mW7FileSelection != null)
                    mW7FileSelection.Dispose();
            }

            #endregion

            /// <summary>
            /// Fills ctrlWindows, the base dialog hook and the shell-view handle by visiting every
            /// descendant window; EnumChildWindows also reaches nested children.
            /// </summary>
            private void PopulateWindowsHandlers()
            {
                Win32.EnumChildWindows(mOpenDialogHandle, OpenFileDialogEnumWindowCallBack, 0);
            }


            /// <summary>
            /// Main function to get the handle windows of the open file controls. It allocates the window control to use it in later operations.
            /// </summary>
            /// <param name="hwnd">Window Handler</param>
            /// <returns></returns>
            private bool OpenFileDialogEnumWindowCallBack(IntPtr hwnd, int lParam)
            {
                StringBuilder sbTemp = new StringBuilder(256);
                Win32.GetClassName(hwnd, sbTemp, sbTemp.Capacity);
                uint ctrlId = (uint)Win32.GetDlgCtrlID(hwnd);
                WINDOWINFO wi;
                Win32.GetWindowInfo(hwnd, out wi);

                // Vista/W7 style view
                if (string.Compare(sbTemp.ToString(), "DUIViewWndClassName", true) == 0)
                {
                    W7UI = true;
                    mDUIViewWnd = hwnd;
                }

                // Base Dialog Native Object
                if (!mDialogNativeAssigned)
                {
                    // The first #32770 window met becomes the base dialog and is not recorded as a
                    // control; returning true keeps the enumeration going.
                    if (sbTemp.ToString().StartsWith("#32770"))
                    {
                        mBaseDialogNative = new NativeWindow();
                        mBaseDialogNative.AssignHandle(hwnd);
                        mDialogNativeAssigned = true;
                        return true;
                    }
                    else
                    {
                        // Check the parent
                        IntPtr hParent = Win32.GetParent(hwnd);
                        // A child that is not a #32770 window but whose parent is one makes that
                        // parent the base dialog, and the child itself is then not recorded.
                        if (hParent != IntPtr.Zero)
                        {
                            StringBuilder sbTemp2 = new StringBuilder(256);
                            Win32.GetClassName(hParent, sbTemp2, sbTemp2.Capacity);
                            if (sbTemp2.ToString().StartsWith("#32770"))
                            {
                                mBaseDialogNative = new NativeWindow();
                                mBaseDialogNative.AssignHandle(hParent);
                                mDialogNativeAssigned = true;
                                return true;
                            }
                        }
                    }
                }

                // Only the first window per control id is recorded; a later window with an id
                // already present is ignored.
                if (!ctrlWindows.ContainsKey(ctrlId))
                {
                    // Id cmb13 is accepted only from a ComboBoxEx32 window, compared
                    // case-insensitively; windows with any other id are stored whatever their
                    // class.
                    if (ctrlId != ((uint)(FileOpenParameters.cmb13)) || string.Compare(sbTemp.ToString(), "comboboxex32", true) == 0)
                        ctrlWindows.Add(ctrlId, new KeyValuePair<IntPtr, WINDOWINFO>((IntPtr)hwnd, (WINDOWINFO)wi));

                    // Applies DefaultViewMode once, at the moment the view-mode control is first
                    // recorded.
                    if (ctrlId == (uint)FileOpenParameters.IDCDefaultFolderViewMode && mSourceControl.DefaultViewMode != FolderViewMode.Default)
                        Win32.SendMessage(hwnd, (uint)(WindowsMessages.WM_COMMAND), new System.IntPtr((int)mSourceControl.DefaultViewMode), System.IntPtr.Zero);
                }

                return true;
            }


            /// <summary>
            /// Here it initializates all the control adjustment insider the Open file dialog that we need, for example any win7 specific adjustment
            /// </summary>
            /// <param name="iDeltaWidth">Real size we allocate as addon control</param>
            /// <param name="iDeltaHeight">Real height we allocate as addon control</param>
            private void InitControls(int iDeltaWidth, int iDeltaHeight)
            {
                // Marking initialisation first means a WM_WINDOWPOSCHANGING raised by the calls
                // below cannot start a second setup.
                mInitializated = true;

                // Store the initial rectangles 
                Win32.GetClientRect(mOpenDialogHandle, ref mOpenDialogClientRect);
                Win32.GetWindowRect(mOpenDialogHandle, ref mOpenDialogWindowRect);

                // Compute the new client rectangle to move the combo and buttons
                mOpenDialogClientRect.right += iDeltaWidth;
                // Example with StartLocation Right and a 255-pixel panel: a client rect 584 wide
                // becomes 839 wide, so the Right case below puts the panel at x = 584.
                mOpenDialogClientRect.bottom += iDeltaHeight;

                // The window rect grows by the same deltas; the closing branch re-reads the live
                // rect before using it.
                mOpenDialogWindowRect.right += iDeltaWidth;
                mOpenDialogWindowRect.bottom += iDeltaHeight;
                
                // Enumeration must run before the cmb13 lookup below, whose dictionary indexer
                // requires a ComboBoxEx32 with that id to have been recorded.
                PopulateWindowsHandlers();

                // This placement is provisional; the WM_WINDOWPOSCHANGING branch sets the panel's
                // location again right after InitControls returns.
                switch (mSourceControl.StartLocation)
                {
                    case AddonWindowLocation.Right:
                        mSourceControl.Location = new Point(mOpenDialogClientRect.Width - mSourceControl.Width, 0);
                        break;
                    case AddonWindowLocation.Bottom:
                        mSourceControl.Location = new Point(0, mOpenDialogClientRect.Height - mSourceControl.Height);
                        break;
                    case AddonWindowLocation.None:
                        mSourceControl.Location = new Point(0, 0);
                        break;
                } 

                // File Name ComboBox

                Win32.RECT rect = new Win32.RECT();

                // Handle of the native file-name ComboBoxEx32, whose rect and font the managed
                // combo copies. AlignControls later recomputes the position in the dialog's client
                // coordinates.
                IntPtr iptrFileNameCombo = ctrlWindows[((uint)(FileOpenParameters.cmb13))].Key;

                Win32.GetWindowRect(iptrFileNameCombo, ref rect);

                // Get initial Font
                Font comboFont = Font.FromHfont(Win32.SendMessage(iptrFileNameCombo, ((uint)(WindowsMessages.WM_GETFONT)), IntPtr.Zero, IntPtr.Zero));

                // Reparenting TO PLAY
                ComboBox fileNameCombo = mSourceControl.FileNameComboBox;

                // The managed combo takes the font returned by WM_GETFONT for the native combo, so
                // the replacement's text matches the dialog's.
                fileNameCombo.Font = comboFont;
                fileNameCombo.Location = new Point(rect.left, rect.top);
                fileNameCombo.Size = new Size(rect.Width, rect.Height);

                // Reading Handle creates the combo's window if needed; from here on the combo is a
                // child of the native dialog.
                Win32.SetParent(fileNameCombo.Handle, mOpenDialogHandle);

                // HWND_TOP
                Win32.SetWindowPos(fileNameCombo.Handle, IntPtr.Zero, 0, 0, 0, 0, UFLAGSZORDER);

                // The native combo is hidden but kept, because AlignControls still reads its rect
                // to know where the file-name field belongs after each resize.
                Win32.SetWindowPos(ctrlWindows[((uint)(FileOpenParameters.cmb13))].Key, IntPtr.Zero, 0, 0, 0, 0, SetWindowPosFlags.SWP_HIDEWINDOW);

                //                  Reparenting to be inside the os file dialog
                Win32.SetParent(mSourceControl.Handle, mOpenDialogHandle);

                //Bring my window to the bottom of the Z-order (HWND_BOTTOM).
                Win32.SetWindowPos(mSourceControl.Handle, new IntPtr(1), 0, 0, 0, 0, UFLAGSZORDER);
                // End TO PLAY FileNameCombo
                if (W7UI)
                {
                    Win32.RECT dui = new Win32.RECT();
                    Win32.GetWindowRect(mDUIViewWnd, ref dui);
                    // Only the view handle and the deltas are handed over; the shell-view hook is
                    // created once and kept on later calls.
                    if (mW7FileSelection == null)
                    {
                        mW7FileSelection = new W7FileSelection(mDUIViewWnd, iDeltaWidth, iDeltaHeight);
                    }
                }
            }

            /// <summary>
            /// Function that aligns all the standard controls with the new extra controls inside the os file dialog
            /// </summary>
            private void AlignControls()
            {
                // Get Client rect
                Win32.RECT rectClient = new Win32.RECT();
                Win32.GetClientRect(mOpenDialogHandle, ref rectClient);
                // Get window rect
                Win32.RECT rectWindow = new Win32.RECT();
                Win32.GetWindowRect(mOpenDialogHandle, ref rectWindow);

                // Compute borders
                int deltaW = ((rectWindow.Width - rectClient.Width) / 2) + rectWindow.left;
                // deltaW is one side border plus the window's screen x, and deltaH is the caption
                // and top border plus its screen y. Example: an 800x600 window at (100,50) with a
                // 784x561 client gives a border of 8, deltaW 108 and deltaH 39 - 8 + 50 = 81. A
                // screen point (300,200) then maps to (192,119).
                int deltaH = (rectWindow.Height - rectClient.Height) - ((rectWindow.Width - rectClient.Width) / 2) + rectWindow.top;

                for (int i = 0; i < mSourceControl.listAlign.Count; ++i)
                {
                    ControlAlignment ctrlAlign = mSourceControl.listAlign[i];
                    // Rules whose target id was not recorded during enumeration are skipped
                    // without error.
                    if (ctrlWindows.ContainsKey(ctrlAlign.uidAlignWith) == false)
                        continue;

                    IntPtr hWnd = ctrlWindows[ctrlAlign.uidAlignWith].Key;

                    Win32.RECT rect = new Win32.RECT();

                    Win32.GetWindowRect(hWnd, ref rect);

                    // Top and left copy the target's edge; bottom and right subtract the custom
                    // control's own height or width so its far edge meets the target's.
                    if (ctrlAlign.bAlignTop)
                        ctrlAlign.ctrl.Top = rect.top - deltaH;
                    if (ctrlAlign.bAlignLeft)
                        ctrlAlign.ctrl.Left = rect.left - deltaW;

                    if (ctrlAlign.bAlignBottom)
                        ctrlAlign.ctrl.Top = rect.bottom - ctrlAlign.ctrl.Height - deltaH;
                    if (ctrlAlign.bAlignRight)
                        ctrlAlign.ctrl.Left = rect.right - ctrlAlign.ctrl.Width - deltaW;
                }

                // Also get the updated location of the File Name Combo
                Win32.RECT rect2 = new Win32.RECT();
                Win32.GetWindowRect(ctrlWindows[((uint)(FileOpenParameters.cmb13))].Key, ref rect2);

                // The hidden native combo's screen corner is converted to panel-relative
                // coordinates and offset by the panel's location. This gives a point in the
                // dialog's client area, where the managed combo now lives.
                Point topLeft = mSourceControl.PointToClient(new Point(rect2.left, rect2.top));

                ComboBox fileNameCombo = mSourceControl.FileNameComboBox;

                fileNameCombo.Location = new Point(topLeft.X + mSourceControl.Left, topLeft.Y + mSourceControl.Top);
                fileNameCombo.Size = new Size(rect2.Width, rect2.Height);

                // HWND_TOPMOST
                Win32.SetWindowPos(fileNameCombo.Handle, new IntPtr(-1), 0, 0, 0, 0, UFLAGSZORDER);

                // Runs after the combo is placed, so the callback sees the final positions of the
                // native controls.
                if (m_Arrange != null)
                    m_Arrange(this, new EventArgs());
            }

            /// <summary>
            /// Wndprocs here!! to intercept OS File Dialog Messages.
            /// </summary>
            /// <param name="m"></param>
            protected override void WndProc(ref Message m)
            {
                int msg = (int)m.Msg;

                switch (msg)
                {
                    // Arrange addon controls after a resize and the normal arrange controls 
                    case (int)WindowsMessages.WM_COMMAND:
                        // ARRANGE_CONTROLS is the message this hook posts to itself. It is
                        // consumed here and never reaches the dialog, and the arrange runs only
                        // when lParam is zero.
                        if (m.WParam.ToInt32() == ((uint)FileOpenParameters.ARRANGE_CONTROLS))
                        {
                            if (m.LParam == System.IntPtr.Zero)
                                AlignControls();
                            return;
                        }
                        break;

                    // Setting the windows size pre win7    
                    case (int)WindowsMessages.WM_WINDOWPOSCHANGING:
                        // Only the first sizing request before setup is handled; after
                        // InitControls or once closing has started, sizes pass through unchanged.
                        if (!mIsClosing && !mInitializated)
                        {
                            // Get the new size
                            WINDOWPOS wpPos = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));

                            // Requests with SWP_NOSIZE, or with no flags at all, do not resize and
                            // are left alone.
                            if (wpPos.flags > 0 && ((wpPos.flags & ((uint)SetWindowPosFlags.SWP_NOSIZE)) != (uint)SetWindowPosFlags.SWP_NOSIZE))
                            {
                                Win32.RECT rectClient = new Win32.RECT();
                                Win32.RECT rectWindow = new Win32.RECT();

                                Win32.GetWindowRect(mOpenDialogHandle, ref rectWindow);
                                Win32.GetClientRect(mOpenDialogHandle, ref rectClient);

                                mOriginalSize = new Size(wpPos.cx, wpPos.cy);

                                // The panel takes the full client extent on the axis it does not
                                // extend: a Right panel gets the client height, a Bottom panel the
                                // client width, None both. Example: cx 600, cy 400, window minus
                                // client 16 by 39, Right: height 361, width stays 255.
                                if (mSourceControl.StartLocation != AddonWindowLocation.Bottom)
                                    mSourceControl.Height = wpPos.cy - (rectWindow.Height - rectClient.Height);

                                if (mSourceControl.StartLocation != AddonWindowLocation.Right)
                                    mSourceControl.Width = wpPos.cx - (rectWindow.Width - rectClient.Width);

                                // Save initial sizes as difference between client & window rects
                                // Resize the window to fit the space we need
                                int iDeltaWidth = (mSourceControl.StartLocation == AddonWindowLocation.Right) ? mSourceControl.Width : 0;
                                // The dialog grows only on the panel's side; None gives zero
                                // deltas and the panel overlays the existing client area.
                                int iDeltaHeight = (mSourceControl.StartLocation == AddonWindowLocation.Bottom) ? mSourceControl.Height : 0;
                                
                                // Initialize.Hook windows messages 
                                this.InitControls(iDeltaWidth, iDeltaHeight); // we add the delta

                                // Adjust our custom control now
                                mSourceControl.Location = new System.Drawing.Point((mSourceControl.StartLocation == AddonWindowLocation.Right) ? wpPos.cx - (rectWindow.Width - rectClient.Width) : 0,
                                                                                   (mSourceControl.StartLocation == AddonWindowLocation.Bottom) ? wpPos.cy - (rectWindow.Height - rectClient.Height) : 0);

                                // Set new window size
                                wpPos.cx = wpPos.cx + iDeltaWidth;
                                // Writing the enlarged size back makes the pending resize use it.
                                // Continuing the example, cx becomes 855 and cy stays 400.
                                wpPos.cy = wpPos.cy + iDeltaHeight;

                                // Copies the edited structure back into lParam so the new size
                                // applies when base.WndProc passes the message on.
                                Marshal.StructureToPtr(wpPos, m.LParam, true);

                                // Posted, not called, so the alignment runs after this resize has
                                // completed and the native controls have their new positions.
                                Win32.PostMessage(mOpenDialogHandle, (int)WindowsMessages.WM_COMMAND, new System.IntPtr((int)FileOpenParameters.ARRANGE_CONTROLS), (IntPtr)0);
                            }
                        }
                        break;

                    // Resizing, arrange our control
                    case (int)WindowsMessages.WM_SIZING:
                        // While the user drags, the panel is resized with UFLAGSSIZEEX and moved
                        // back to its edge, the base dialog is repainted, and all controls are
                        // realigned.
                        switch (mSourceControl.StartLocation)
                        {
                            case AddonWindowLocation.Right:
                                // New height
                                Win32.RECT rcClient = new Win32.RECT();
                                Win32.GetClientRect(mOpenDialogHandle, ref rcClient);
                                // Adjust our control height
                                if (rcClient.Height != mSourceControl.Height)
                                    Win32.SetWindowPos(mSourceControl.Handle, new IntPtr(1), 0, 0, mSourceControl.Width, rcClient.Height, UFLAGSSIZEEX);

                                // Move our control to the right
                                mSourceControl.Location = new System.Drawing.Point(rcClient.Width - mSourceControl.Width, 0);

                                // Forces an immediate erase and repaint of the base dialog and all
                                // of its children after the panel has moved.
                                Win32.RedrawWindow(mBaseDialogNative.Handle, IntPtr.Zero, IntPtr.Zero, (int)(RedrawWindowFlags.RDW_INTERNALPAINT | RedrawWindowFlags.RDW_ERASE | RedrawWindowFlags.RDW_ALLCHILDREN | RedrawWindowFlags.RDW_UPDATENOW));
                                break;

                            case AddonWindowLocation.Bottom:
                                Win32.RECT rcClientH = new Win32.RECT();
                                Win32.GetClientRect(mOpenDialogHandle, ref rcClientH);

                                // Custom Width
                                if (rcClientH.Height != mSourceControl.Height)
                                    Win32.SetWindowPos(mSourceControl.Handle, new IntPtr(1), 0, 0, rcClientH.Width, mSourceControl.Height, UFLAGSSIZEEX);

                                // Move our control to the bottom
                                mSourceControl.Location = new System.Drawing.Point(0, rcClientH.Height - mSourceControl.Height);

                                Win32.RedrawWindow(mBaseDialogNative.Handle, IntPtr.Zero, IntPtr.Zero, (int)(RedrawWindowFlags.RDW_INTERNALPAINT | RedrawWindowFlags.RDW_ERASE | RedrawWindowFlags.RDW_ALLCHILDREN | RedrawWindowFlags.RDW_UPDATENOW));
                                break;

                            case AddonWindowLocation.None:
                                Win32.RECT rcClientN = new Win32.RECT();
                                Win32.GetClientRect(mOpenDialogHandle, ref rcClientN);

                                // With None, the panel is kept the size of the whole client area
                                // and is resized only when either dimension differs.
                                if ((rcClientN.Width != mSourceControl.Width) || (rcClientN.Height != mSourceControl.Height))
                                    Win32.SetWindowPos(mSourceControl.Handle, new IntPtr(1), 0, 0, rcClientN.Width, rcClientN.Height, UFLAGSSIZEEX);

                                Win32.RedrawWindow(mBaseDialogNative.Handle, IntPtr.Zero, IntPtr.Zero, (int)(RedrawWindowFlags.RDW_INTERNALPAINT | RedrawWindowFlags.RDW_ERASE | RedrawWindowFlags.RDW_ALLCHILDREN | RedrawWindowFlags.RDW_UPDATENOW));
                                break;
                        }
                        // Alignment runs on every WM_SIZING, whatever the start location.
                        AlignControls();
                        break;

                    // Dialog closing
                    case (int)WindowsMessages.WM_IME_NOTIFY:
                        // Only wParam 1 is handled. The panel's ClosingDialog event fires first;
                        // then the dialog is hidden and shrunk.
                        if (m.WParam == (IntPtr)1) 
                        {
                            mIsClosing = true;
                            // Removes our addon window
                            mSourceControl.OnClosingDialog();

                            // Hide
                            Win32.SetWindowPos(mOpenDialogHandle, IntPtr.Zero, 0, 0, 0, 0, UFLAGSHIDE);

                            // The live window rect is re-read, so the shrink below starts from the
                            // current size rather than the one stored in InitControls.
                            Win32.GetWindowRect(mOpenDialogHandle, ref mOpenDialogWindowRect);
                            
                            int iDeltaWidth = (mSourceControl.StartLocation == AddonWindowLocation.Right) ? mSourceControl.Width : 0;
                            int iDeltaHeight = (mSourceControl.StartLocation == AddonWindowLocation.Bottom) ? mSourceControl.Height : 0;

                            // Removes the panel's width or height while keeping the position, so
                            // the dialog ends at its size without the addon area. Example: a Right
                            // panel 255 wide on an 855-wide window leaves 600.
                            Win32.SetWindowPos(mOpenDialogHandle, IntPtr.Zero, mOpenDialogWindowRect.left, mOpenDialogWindowRect.top,
                                (mOpenDialogWindowRect.Width - iDeltaWidth), (mOpenDialogWindowRect.Height - iDeltaHeight), UFLAGSSIZE);
                        }
                        break;
                }

                base.WndProc(ref m);
            }
        }  

        #region W7 Philosophy

        //
        //      It avoids the recalc of the Standard width/Height of the os file dialog
        //
        private class W7FileSelection : System.Windows.Forms.NativeWindow, IDisposable
        {
            private IntPtr mHandle;
            /// <summary>
            /// Amount taken from every width change of the shell view: the panel width for a Right
            /// panel, 0 otherwise.
            /// </summary>
            public int mWidth;
            /// <summary>
            /// Amount taken from every height change of the shell view: the panel height for a
            /// Bottom panel, 0 otherwise.
            /// </summary>
            public int mHeight;

            /// <summary>
            /// Hooks the shell view immediately; the deltas stay fixed for the life of the hook.
            /// </summary>
            public W7FileSelection(IntPtr handle, int _mWidth, int _mHeight)
            {
                this.mHandle = handle;
                this.mWidth = _mWidth;
                this.mHeight = _mHeight;

                this.AssignHandle(handle);
            }

            #region IDisposable Members

            public void Dispose()
            {
                this.ReleaseHandle();
            }

            #endregion

            protected override void WndProc(ref Message m)
            {
                if ((m.Msg == (int)(WindowsMessages.WM_WINDOWPOSCHANGING)))
                {
                    // Get the new size
                    WINDOWPOS wpPos = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));

                    // Only real size changes are adjusted, as in OpenDialogNative. Example: with
                    // mWidth 255, a requested view width of 700 becomes 445, so the view keeps the
                    // width it would have had before the dialog grew.
                    if (wpPos.flags > 0 && ((wpPos.flags & ((uint)SetWindowPosFlags.SWP_NOSIZE)) != (uint)SetWindowPosFlags.SWP_NOSIZE))
                    {
                        // First calculate the W7 addons if any
                        wpPos.cx -= mWidth;
                        wpPos.cy -= mHeight;

                        Marshal.StructureToPtr(wpPos, m.LParam, true);
                    }
                }
                base.WndProc(ref m);
            }
        }

        #endregion

        //      Base Dialog Macros relationed functions
        // 

        private class DummyForm : Form
        {
            /// <summary>
            /// Created on the first watched WM_ACTIVATE and disposed in OnClosing.
            /// </summary>
            private OpenDialogNative mNativeDialog;
            private IntPtr mOpenDialogHandle = IntPtr.Zero;
            private OpenFileDialogEx mFileDialogEx;
            /// <summary>
            /// Armed by ShowDialog before the COM dialog is shown, and cleared by the first
            /// WM_ACTIVATE it sees, so at most one hook is created per form.
            /// </summary>
            private bool mWatchForActivate = false;
            private EventHandler m_Arrange;

            /// <summary>
            /// The form exists only to receive activation messages; it is placed far off the
            /// visible desktop, kept out of the taskbar and hidden right after Show.
            /// </summary>
            public DummyForm(OpenFileDialogEx fileDialogEx, EventHandler arrange)
            {
                mFileDialogEx = fileDialogEx;
                this.Text = "";
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                this.Location = new Point(-32000, -32000);
                this.ShowInTaskbar = false;
                m_Arrange = arrange;
            }

            public bool WatchForActivate
            {
                get
                {
                    return mWatchForActivate;
                }
                set
                {
                    mWatchForActivate = value;
                }
            }

            protected override void OnClosing(CancelEventArgs e)
            {
                if (mNativeDialog != null)
                    mNativeDialog.Dispose();

                base.OnClosing(e);
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                const int WM_ACTIVATE = 0x0006;

                // WM_ACTIVATE's lParam names the other window in the activation change. The first
                // one after arming is taken as the file dialog's top-level window and hooked.
                if ((mWatchForActivate) && (m.Msg == WM_ACTIVATE))
                {
                    mWatchForActivate = false;
                    mOpenDialogHandle = m.LParam;

                    mNativeDialog = new OpenDialogNative(m.LParam, mFileDialogEx, m_Arrange);
                }

                base.WndProc(ref m);

            }
        }

        // Set to block Native Win33 Dialog
        internal class FileDialogEventHandler : Win32.IFileDialogEvents
        {
            /// <summary>
            /// Set to null by Close in ShowDialog's finally block; the folder and selection
            /// callbacks check for null before using it.
            /// </summary>
            private OpenFileDialogEx Parent;
            /// <summary>
            /// Lets the first OnFolderChanging, the dialog's initial navigation, pass without the
            /// CanOpenFile test.
            /// </summary>
            bool firstFolder = true;

            public FileDialogEventHandler(OpenFileDialogEx _parent)
            {
                Parent = _parent;
            }

            public void Close() 
            { 
                Parent = null; 
            }

            /// <summary>
            /// Returns S_OK to accept or S_FALSE to keep the dialog open. The managed combo's text
            /// is what is checked, not the dialog's own edit field.
            /// </summary>
            public virtual int OnFileOk(Win32.IFileDialog pfd)
            {
                string filenames = Parent.FileNameComboBox.Text;

                if (!string.IsNullOrEmpty(filenames))
                {
                    // multiple filenames
                    if (filenames.Contains("\"") || (Parent.SafeFileNames.Length > 0))
                    {
                        // Check the file exists
                        if (Parent.CheckFileExists)
                        {
                            // When CheckFileExists is set, only entries Preferences.CanOpenFile
                            // accepts are kept. An empty result shows the error and keeps the
                            // dialog open.
                            List<string> files = new List<string>();
                            foreach (string szPath in Parent.SafeFileNames)
                                if (Preferences.CanOpenFile(szPath))
                                    files.Add(szPath);

                            if (files.Count == 0)
                            {
                                // Notify the file format could not be recognized
                                Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(null, MsgIds.ErrCaption, MsgIds.ErrUnrecognisedFile, MessageBoxButtons.OK);
                                // Keep the dialog open
                                return SystemHRESULT.S_FALSE;
                            }

                            // Goes through the internal setter, so FileNames and SafeFileName
                            // afterwards return only the accepted entries.
                            Parent.SafeFileNames = files.ToArray();
                        }
                    }
                    // Single file handling
                    else if (!Preferences.CanOpenFile(filenames))
                    {
                        // Check if this is a folder name first (allowing to navigate in a more user-friendly way)
                        if (Directory.Exists(filenames))
                        {
                            Win32.IShellItem ppsiFolder;
                            // If the shell returns no item for the path, the name falls through to
                            // the CheckFileExists test below.
                            Win32.Shell32.SHCreateItemFromParsingName(filenames, IntPtr.Zero, Win32.IID_IShellItem, out ppsiFolder);

                            if (ppsiFolder != null)
                            {
                                // Navigates into the typed folder and clears both the dialog's
                                // name and the managed combo, keeping the dialog open.
                                pfd.SetFolder(ppsiFolder);
                                pfd.SetFileName(string.Empty);
                                Parent.FileNameComboBox.Text = string.Empty;
                                return SystemHRESULT.S_FALSE;
                            }
                        }

                        // Check the file exists
                        if (Parent.CheckFileExists)
                        {
                            // Notify the file format could not be recognized
                            Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(null, MsgIds.ErrCaption, MsgIds.ErrUnrecognisedFile, MessageBoxButtons.OK);
                            // Keep the dialog open
                            return SystemHRESULT.S_FALSE;
                        }
                    }

                    // Accepted cases: a multi-file list that passed filtering, a single name
                    // CanOpenFile accepts, or any name when CheckFileExists is off.
                    return SystemHRESULT.S_OK;
                }
                // An empty combo text never closes the dialog.
                return SystemHRESULT.S_FALSE;
            }

            /// <summary>
            /// The out parameter replaces the preallocated string with the folder's path. After the
            /// first call, moving into a folder that CanOpenFile accepts closes the whole dialog
            /// with S_OK, so Show reports success.
            /// </summary>
            public virtual int OnFolderChanging(Win32.IFileDialog pfd, Win32.IShellItem psiFolder)
            {
                string szPath = new string('\0', 260);
                psiFolder.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out szPath);

                if (!firstFolder)
                    if (Preferences.CanOpenFile(szPath))
                    {
                        pfd.Close(SystemHRESULT.S_OK);
                        return SystemHRESULT.S_FALSE;                    
                    }

                firstFolder = false;

                return SystemHRESULT.S_OK;
            }

            /// <summary>
            /// Reports the folder now shown; OnFolderNameChanged caches it in m_currentFolder,
            /// which ShowDialog saves to the registry on OK.
            /// </summary>
            public virtual void OnFolderChange(Win32.IFileDialog pfd)
            {
                Win32.IShellItem psiFolder;
                int hr = pfd.GetFolder(out psiFolder);
                if (0 == hr)
                {
                    string szPath = new string('\0', 260);
                    psiFolder.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out szPath);
                    if (Parent != null)
                        Parent.OnFolderNameChanged(szPath);
                }
            }

            /// <summary>
            /// Passes the path of the current selection to OnFileNameChanged, which rebuilds the
            /// full list of selected items from the dialog itself.
            /// </summary>
            public virtual void OnSelectionChange(Win32.IFileDialog pfd)
            {
                Win32.IShellItem psiFolder;
                int hr = pfd.GetCurrentSelection(out psiFolder);
                if (0 == hr)
                {
                    string szPath = new string('\0', 260);
                    psiFolder.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out szPath);
                    if (Parent != null)
                        Parent.OnFileNameChanged(szPath);
                }
            }

            public virtual void OnShareViolation(Win32.IFileDialog pfd, Win32.IShellItem psi, out FDE_SHAREVIOLATION_RESPONSE pResponse)
            {
                // Share violations are accepted unconditionally.
                pResponse = FDE_SHAREVIOLATION_RESPONSE.FDESVR_ACCEPT;
                return;
            }

            /// <summary>
            /// Maps the 1-based type index back to the Filter string's name/pattern pairs. Example:
            /// Filter "All files|*.*|CSV|*.csv" with index 2 gives iNameIndex 2, so
            /// OnSelectedTypeChanged gets "CSV" and "*.csv".
            /// </summary>
            public virtual void OnTypeChange(Win32.IFileDialog pfd)
            {
                int hr, iIndex;
                hr = pfd.GetFileTypeIndex(out iIndex);

                if (hr == 0)
                {
                    string[] sparts = Parent.Filter.Split('|');
                    int iNameIndex = ((iIndex - 1) * 2);
                    if (Parent != null)
                        Parent.OnSelectedTypeChanged(sparts[iNameIndex], sparts[iNameIndex+1]);
                }
            }

            public virtual void OnOverwrite(Win32.IFileDialog pfd, Win32.IShellItem psi, out FDE_OVERWRITE_RESPONSE pResponse)
            {
                // Overwrite prompts are answered with accept unconditionally.
                pResponse = FDE_OVERWRITE_RESPONSE.FDEOR_ACCEPT;
                return;
            }


            /// <summary>
            /// Ids handed to LocalizeMsgBox for the error caption and the unrecognised-file text.
            /// </summary>
            enum MsgIds 
            {
                // OpenFileDialogError Message
                ErrCaption = 0,
                ErrUnrecognisedFile = 1
            }
        }
        
        /// <summary>
        /// Raised with the path passed to OnFileNameChanged, after m_safeFileNames and the combo
        /// text have been refreshed.
        /// </summary>
        public event PathChangedHandler FileNameChanged;
        /// <summary>
        /// Raised with the new folder path after it is cached in m_currentFolder.
        /// </summary>
        public event PathChangedHandler FolderNameChanged;
        /// <summary>
        /// Raised with the type name and pattern joined by '|', for example "CSV|*.csv".
        /// </summary>
        public event PathChangedHandler FileTypeChanged;
        /// <summary>
        /// Raised from the dialog hook on closing, before the dialog is shrunk back.
        /// </summary>
        public event EventHandler ClosingDialog;
        public delegate void PathChangedHandler(OpenFileDialogEx sender, string filePath); 
        #region Public Properties

        /// <summary>
        /// Read by the hook while the dialog is open; the first sizing message fixes which side the
        /// dialog grows on, so set it before ShowDialog.
        /// </summary>
        [System.ComponentModel.DefaultValue(AddonWindowLocation.Right)]
        public AddonWindowLocation StartLocation
        {
            get { return mStartLocation; }
            set { mStartLocation = value; }
        }

        [DefaultValue(FolderViewMode.Default)]
        internal FolderViewMode DefaultViewMode
        {
            get { return mDefaultViewMode; }
            set { mDefaultViewMode = value; }
        }

        //Gets or sets a value indicating whether the dialog box automatically adds an extension to a file name if the user omits the extension.
        public bool AddExtension
        {
            get { return m_addextension; }
            set { m_addextension = value; }
        }

        //Gets or sets a value indicating whether the dialog box displays a warning if the user specifies a file name that does not exist.
        public bool CheckFileExists
        {
            // Not mapped to FOS_FILEMUSTEXIST, which ShowDialog clears; when true, OnFileOk checks
            // names with Preferences.CanOpenFile instead.
            get { return m_checkfile; }
            set { m_checkfile = value; }
        }

        //Gets or sets a value indicating whether the dialog box displays a warning if the user specifies a path that does not exist.
        public bool CheckPathExists
        {
            get { return m_checkpath; }
            set { m_checkpath = value; }
        }

        //Gets or sets the default file name extension.
        public string DefaultExt
        {
            // Passed to SetDefaultExtension before showing, only when non-empty.
            get { return m_defaultext; }
            set { m_defaultext = value; }
        }

        //Gets or sets a value indicating whether the dialog box returns the location of the file referenced by the shortcut or whether it returns the location 
        //of the shortcut (.lnk).
        public bool DereferenceLinks
        {
            // False adds FOS_NODEREFERENCELINKS to the dialog options.
            get { return m_dereference; }
            set { m_dereference = value; }
        }

        public string FileName
        {
            // Given to the dialog as its initial name when non-empty; the chosen files are read
            // from FileNames.
            get { return m_filename; }
            set { m_filename = value; }
        } 

        //Gets or sets a string containing the file filters for each item in the dialog box file type drop-down menu as well as an index to
        //the currently selected filter in the drop-down menu.
        public string Filter
        {
            // Alternating display names and patterns separated by '|'. ShowDialog pairs them into
            // COMDLG_FILTERSPEC entries, and OnTypeChange maps indexes back the same way.
            get { return m_filter; }
            set { m_filter = value; }
        }

        //Gets or sets the default extension based on the currently selected
        //item in the FileTypeComboBox.
        //Index is 1-based
        public int FilterIndex
        {
            get { return m_filterindex; }
            // Values below 1 become 1; ShowDialog clamps values above the number of pairs to the
            // last pair.
            set { m_filterindex = (value < 1) ? 1 : value; }
        }

        public string InitialDirectory
        {
            get { return m_initialfolder; }
            set { m_initialfolder = value;}
        }


        public bool Multiselect
        {
            get { return m_multiselect; }
            // True adds FOS_ALLOWMULTISELECT.
            set { m_multiselect = value;}
        }

        //Gets or sets a value indicating whether the read-only checkbox is checked.
        public bool ReadOnlyChecked
        {
            get { return m_readonly; }
            set { m_readonly = value;}
        }

        public bool RestoreDirectory
        {
            get { return m_restorefolder; }
            // True adds FOS_NOCHANGEDIR.
            set { m_restorefolder = value;}
        }

        public bool ShowHelp
        {
            get { return m_showhelp; }
            set { m_showhelp = value;}
        }


        public bool ShowReadOnly
        {
            get { return m_showreadonly; }
            set { m_showreadonly = value;}
        }

        //SafeFileName
        public string SafeFileName
        {
            // Returns the first entry of FileNames, so a selected .d folder yields its first
            // openable file. Empty when nothing was recorded or the expansion found nothing.
            get
            {
                if (m_safeFileNames.Count <= 0)
                    return string.Empty;

                string[] fileNames = FileNames;
                return fileNames.Length > 0 ? fileNames[0] : string.Empty;
            }
        }

        private List<string> m_safeFileNames = new List<string>();
        /// <summary>
        /// Reads return the expanded FileNames, not the raw list; writes replace the raw list and
        /// are allowed only inside the assembly, as OnFileOk does.
        /// </summary>
        public string[] SafeFileNames
        {
            get
            {
                return FileNames;
            }
            internal set
            {
                m_safeFileNames.Clear();
                m_safeFileNames.AddRange(value);
            }
        } 

        public bool SupportMultiDottedExtensions
        {
            get { return m_multidottedextensions; }
            set { m_multidottedextensions = value;}
        }

        /// <summary>
        /// Builds a new array on every read. Each .d directory in the raw list is replaced by all
        /// files below it, searched recursively, that Preferences.CanOpenFile accepts; other
        /// entries are kept as they are.
        /// </summary>
        public string[] FileNames
        {
            get
            {
                List<string> safeFileNames = new List<string>();
                foreach (string fileName in m_safeFileNames)
                {
                    if (Directory.Exists(fileName) && fileName.EndsWith(".d", StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (string fullFileName in Directory.GetFiles(fileName, "*.*", SearchOption.AllDirectories))
                            if (Preferences.CanOpenFile(fullFileName))
                                safeFileNames.Add(fullFileName);
                    }
                    else
                        safeFileNames.Add(fileName);
                }

                return safeFileNames.ToArray();
            }
        }

        public string Title
        {
            get { return m_title; }
            set { m_title = value;}
        }

        /// <summary>
        /// False adds FOS_NOVALIDATE.
        /// </summary>
        public bool ValidateNames
        {
            get { return m_validateNames; }
            set { m_validateNames = value; }
        }

        #endregion

        /// <summary>
        /// Created in the constructor and reparented into the native dialog; this class never adds
        /// it to Controls, so Dispose disposes it explicitly.
        /// </summary>
        internal ComboBox FileNameComboBox;
        private string m_filter = "All files|*.*";
        private string m_title = "Open...";
        private string m_initialfolder;
        private string m_filename;
        private string m_defaultext;
        private bool m_validateNames = true;
        private bool m_multidottedextensions = true;
        private bool m_showreadonly = false;
        private bool m_showhelp = false;
        private bool m_restorefolder = true;
        private bool m_readonly = false;
        private bool m_multiselect = false;
        private bool m_dereference = true;
        private bool m_addextension = true;
        private bool m_checkfile = true;
        private bool m_checkpath = true;
        private int m_filterindex = 1;

        /// <summary>
        /// Set only while ShowDialog runs; OnFileNameChanged and the combo's TextChanged handler
        /// reach the live dialog through it and do nothing when it is null.
        /// </summary>
        internal Win32.IFileOpenDialog m_currentDialog = null; // To have access from overidden methods
        /// <summary>
        /// Latest folder, taken from the registry at start or from OnFolderNameChanged, and saved
        /// back to the registry when the dialog ends with OK.
        /// </summary>
        private string m_currentFolder;                  // To cache the current folder

        #region Protected properties

        /// <summary>
        /// Ever called when File Name Changed eg when we select a single type of file this event is throwned.
        /// </summary>
        /// <param name="fileName"></param>
        public virtual void OnFileNameChanged(String fileName)
        {
            // We capture all the information about the selected files or directories and 
            // it's throwed the event FileNameChanged with all the paths
            if (m_currentDialog != null && FileNameComboBox != null)
            {
                ComboBox ctrl = FileNameComboBox;

                //Get the selected folder
                string szPathFolder = string.Empty;
                Win32.IShellItem psiFolder = null;
                int hr = m_currentDialog.GetFolder(out psiFolder);
                if(0 == hr)
                {
                    szPathFolder = new string('\0', 260);
                    psiFolder.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out szPathFolder);
                }

                //Get the selected files
                Win32.IShellItemArray psia;
                // The selection is rebuilt from the dialog rather than from fileName. Each item is
                // checked, and only .d directories and files that Preferences.CanOpenFile accepts
                // are kept.
                m_currentDialog.GetSelectedItems(out psia);
                if (psia != null)
                {
                    string szFilenames = string.Empty;
                    int iCount = 0;
                    uint uNumberFiles;
                    psia.GetCount(out uNumberFiles);
                    // With no selected items, m_safeFileNames and the combo text keep their
                    // previous values.
                    if (uNumberFiles > 0)
                    {
                        m_safeFileNames.Clear();
                        for (uint i = 0; i < uNumberFiles; ++i)
                        {
                            Win32.IShellItem psi;
                            psia.GetItemAt(i, out psi);

                            string szPath;
                            // The parent-relative name goes into the combo text, the full
                            // file-system path into m_safeFileNames.
                            psi.GetDisplayName(SIGDN.SIGDN_PARENTRELATIVE, out szPath);

                            string szFullPath;
                            psi.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out szFullPath);

                            // Checks whether the selected folder is an MSD(ataset).
                            if (Directory.Exists(szFullPath) && szFullPath.EndsWith(".d", StringComparison.InvariantCultureIgnoreCase))
                            {
                                m_safeFileNames.Add(szFullPath);
                                if (iCount == 0)
                                {
                                    szFilenames = szPath;
                                }
                                else
                                {
                                    // A second accepted item turns the text into a quoted list.
                                    // Example: accepted names a.csv then b.csv give a.csv, then
                                    // "a.csv" "b.csv"; a single item stays unquoted.
                                    if (iCount == 1)
                                        szFilenames = "\"" + szFilenames + "\"";

                                    szFilenames += " \"" + szPath + "\"";
                                }
                                ++iCount;
                            }
                            // Checks whether the file type is supported.
                            else if (Preferences.CanOpenFile(szFullPath))
                            {
                                m_safeFileNames.Add(szFullPath);

                                if (iCount == 0)
                                {
                                    szFilenames = szPath;
                                }
                                else
                                {
                                    if (iCount == 1)
                                        szFilenames = "\"" + szFilenames + "\"";

                                    szFilenames += " \"" + szPath + "\"";
                                }
                                ++iCount;
                            }
                        }

                        szFilenames = szFilenames.Trim();

                        // Detaching the handler keeps this programmatic write from being sent back
                        // to the dialog through SetFileName.
                        FileNameComboBox.TextChanged -= new System.EventHandler(this.OnFileNameTextChanged);
                        ctrl.Text = szFilenames;
                        FileNameComboBox.TextChanged += new System.EventHandler(this.OnFileNameTextChanged);
                    }
                }
            }

            // Raised even when no dialog is current, with the path exactly as passed in.
            if (FileNameChanged != null)
                FileNameChanged(this, fileName);
        }

        public virtual void OnFolderNameChanged(String folderName)
        {
            m_currentFolder = folderName; // Store latest folder
            if (FolderNameChanged != null)
                FolderNameChanged(this, folderName);
        }

        public virtual void OnSelectedTypeChanged(String _name, String _filter)
        {
            if (FileNameComboBox != null)
            {
                // Refills the combo's drop-down from the shell's recent-file lists, one list per
                // ';'-separated pattern in _filter.
                ComboBox ctrl = FileNameComboBox;

                // Here we get the most recently used native os file dialog.
                string[] splitByComma = _filter.Split(';');
                
                // Here it allows as more than one extension (eg : for _csv or .txt).
                List<List<string>> extensionsList = new List<List<string>>();
                int maxSizeInList = 0;
                int totalSize = 0;

                foreach (string item in splitByComma)
                {
                    // Stripping '*' and '.' turns "*.csv" into "csv", the subkey GetMRUList opens;
                    // "*.*" becomes empty, which GetMRUList maps to "*".
                    List<string> mruList = GetMRUList(item.Trim(new char[] { '*', '.' }));
                    
                    extensionsList.Add(mruList);
                    if (mruList.Count > maxSizeInList)
                        maxSizeInList = mruList.Count;

                    totalSize += mruList.Count;
                }

                // Lists are interleaved round-robin, one entry from each list per pass. Example:
                // csv [c1,c2,c3] and txt [t1] give maxSizeInList 3, totalSize 4 and the order c1,
                // t1, c2, c3.
                string[] splitItems = new string[totalSize];
                int j = 0;
                // We stock them into a single array
                for (int i = 0; i < maxSizeInList; ++i)
                    for (int k = 0; k < extensionsList.Count; ++k)
                        if (i < extensionsList[k].Count)
                            splitItems[j++] = extensionsList[k][i];

                // Re-Set Items according to the current filetype ('.d' or '.csv')
                ctrl.Items.Clear();
                // Duplicates across patterns are kept; the array is exactly totalSize long, so
                // every slot is filled.
                ctrl.Items.AddRange(splitItems);
            }
            if (FileTypeChanged != null)
                FileTypeChanged(this, _name + "|" + _filter);
        }

        /// <summary>
        /// Runs on every text change of the combo, typing included; exceptions from the COM call
        /// are traced and not rethrown.
        /// </summary>
        private void OnFileNameTextChanged(object _sender, EventArgs _e)
        {
            try
            {
                if (m_currentDialog != null)
                    m_currentDialog.SetFileName(FileNameComboBox.Text);
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Helper method allowing to get a list of the most recently used registry keys associated with a given file format.
        /// This is necessary because the custom autocomplete controls don't provide any autocompletion suggestion.
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        private List<string> GetMRUList(string ext)
        {
            // An empty extension, as produced from "*.*", reads the "*" subkey.
            if (string.IsNullOrEmpty(ext))
                ext = "*";

            List<string> mruList = new List<string>();

            using (var comDlg32Key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSavePidlMRU"))
            {
                if (comDlg32Key != null)
                {
                    using (var key = comDlg32Key.OpenSubKey(ext))
                    {
                        if (key != null)
                        {
                            // MRUListEx is read as consecutive 4-byte integers; each names a
                            // sibling value holding a shell item ID list, and numbers with no such
                            // value are skipped.
                            object val = key.GetValue("MRUListEx");
                            if (val != null)
                            {
                                byte[] data = (byte[])val;
                                int len = 0;

                                while (len < data.Length)
                                {
                                    int pidl = BitConverter.ToInt32(data, len);
                                    len += 4;

                                    val = key.GetValue(pidl.ToString());
                                    if (val != null)
                                    {
                                        byte[] value = (byte[])val;
                                        // The ID list is copied to unmanaged memory so
                                        // SHGetPathFromIDListW can read it, and freed right after;
                                        // paths come out in MRUListEx order.
                                        IntPtr ptr = Marshal.AllocHGlobal(value.Length);
                                        Marshal.Copy(value, 0, ptr, value.Length);

                                        // The declaration takes a UIntPtr, so the pointer is
                                        // converted at the process's pointer width.
                                        UIntPtr ptrT = ((IntPtr.Size == 8) ? new UIntPtr((ulong)ptr.ToInt64()) : new UIntPtr((uint)ptr.ToInt32()));

                                        StringBuilder path = new StringBuilder(256);
                                        Win32.Shell32.SHGetPathFromIDListW(ptrT, path);

                                        Marshal.FreeHGlobal(ptr);
                                        mruList.Add(path.ToString());
                                    }
                                }
                            }
                        }
                        // A missing root key, subkey or MRUListEx value yields an empty list.
                        return mruList;
                    }
                }
                else
                    return mruList;
            }
        }

        /// <summary>
        /// Called by the dialog hook when the dialog starts closing.
        /// </summary>
        public virtual void OnClosingDialog()
        {
            if (ClosingDialog != null)
                ClosingDialog(this, new EventArgs());
        }
        #endregion


        #region OpenFileDialog methods

        /// <summary>
        /// Shows the dialog with no owner for the dummy form.
        /// </summary>
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public Stream OpenFile()
        {
            return null;
        }

        /// <summary>
        /// Restores the same defaults as the field initializers; StartLocation, DefaultViewMode and
        /// the recorded file names are left as they are.
        /// </summary>
        public void Reset()
        {
            m_filter = "All files|*.*";
            m_title = "Open...";
            m_initialfolder = null;
            m_filename = null;
            m_defaultext = null;
            m_validateNames = true;
            m_multidottedextensions = true;
            m_showreadonly = false;
            m_showhelp = false;
            m_restorefolder = true;
            m_readonly = false;
            m_multiselect = false;
            m_dereference = true;
            m_addextension = true;
            m_checkfile = true;
            m_checkpath = true;
            m_filterindex = 1;
        }

        /// <summary>
        /// Blocks until the dialog closes and returns OK only when IFileDialog.Show returned 0; any
        /// exception during setup or showing ends in Cancel.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            DialogResult dialogResult = DialogResult.Cancel;

            // The dummy form must exist and be armed before Show, so its WM_ACTIVATE handler can
            // catch the dialog's window and install OpenDialogNative.
            DummyForm f = new DummyForm(this, new EventHandler(OnArrange));
            f.Show(owner);

            // Hide the dummy form
            Win32.SetWindowPos(f.Handle, IntPtr.Zero, 0, 0, 0, 0, UFLAGSHIDE);

            f.WatchForActivate = true;

            try
            {
                // Create and initiates the FileOpen COM with defualt parameters
                Win32.IFileOpenDialog dialog = (Win32.IFileOpenDialog)Activator.CreateInstance(Type.GetTypeFromCLSID(Win32.CLSID_FileOpenDialog));

                // Stored so event callbacks and the combo handler reach the live dialog; cleared
                // again after it closes.
                m_currentDialog = dialog; // Stored ror later access

                dialog.SetTitle(m_title);  //'Simple file open' window title, eg 'Select an image' 

                // Parts are paired as name and pattern. Example: "All files|*.*|CSV|*.csv" gives 4
                // parts and 2 specs, and a FilterIndex of 5 is clamped to 2.
                string[] sparts = m_filter.Split('|');
                if (sparts.Length > 0)
                {
                    COMDLG_FILTERSPEC[] filterspecs = new COMDLG_FILTERSPEC[sparts.Length / 2];
                    for (int i = 0, j = 0; i < sparts.Length; i += 2, ++j)
                        filterspecs[j] = new COMDLG_FILTERSPEC(sparts[i], (i + 1 < sparts.Length) ? sparts[i + 1] : "*");

                    dialog.SetFileTypes(filterspecs.Length, filterspecs);
                    dialog.SetFileTypeIndex((m_filterindex > filterspecs.Length) ? filterspecs.Length : m_filterindex);
                }

                FILEOPENDIALOGOPTIONS fos;
                dialog.GetOptions(out fos);

                // Remove unneeded flags
                fos &= ~(FILEOPENDIALOGOPTIONS.FOS_FILEMUSTEXIST);
                // Shell-side existence checks are removed; OnFileOk applies CheckFileExists with
                // Preferences.CanOpenFile, which also lets a typed folder name navigate.
                fos &= ~(FILEOPENDIALOGOPTIONS.FOS_PATHMUSTEXIST);

                if (!m_dereference)
                    fos |= FILEOPENDIALOGOPTIONS.FOS_NODEREFERENCELINKS;

                if (m_multiselect)
                    fos |= FILEOPENDIALOGOPTIONS.FOS_ALLOWMULTISELECT;

                if (m_restorefolder)
                    fos |= FILEOPENDIALOGOPTIONS.FOS_NOCHANGEDIR;

                if (!m_validateNames)
                    fos |= FILEOPENDIALOGOPTIONS.FOS_NOVALIDATE;


                dialog.SetOptions(fos);

                // Here we get the most recently used folder, so when the os file dialog comes up at the beginning ,
                // it shows it from the last folder that the user went it before using Norrato software.
                using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Norrato International\Recent"))
                {
                    // The stored folder is used only if it still exists and the shell can parse
                    // it; it also seeds m_currentFolder in case no folder change is reported.
                    if (key != null)
                    {
                        object val = key.GetValue("OpenFile");
                        if (val != null)
                        {
                            string foldername = val.ToString();
                            if (Directory.Exists(foldername))
                            {
                                Win32.IShellItem ppsiFolder;
                                Win32.Shell32.SHCreateItemFromParsingName(foldername, IntPtr.Zero, Win32.IID_IShellItem, out ppsiFolder);

                                if (ppsiFolder != null)
                                {
                                    dialog.SetFolder(ppsiFolder);
                                    m_currentFolder = foldername;
                                }
                            }
                        }
                    }
                }
                if (!String.IsNullOrEmpty(m_filename))
                    dialog.SetFileName(m_filename);

                if (!String.IsNullOrEmpty(m_defaultext))
                    dialog.SetDefaultExtension(m_defaultext);

                //Configure the event handling
                int cookie = int.MinValue;
                // The handler receives the dialog events; cookie stays int.MinValue unless Advise
                // succeeds, and finally uses that to decide whether to call Unadvise.
                FileDialogEventHandler handler = new FileDialogEventHandler(this);

                try
                {
                    //Show Open file window, use current process as parent window 
                    dialog.Advise(handler, out cookie);

                    // Reading this.Handle creates the panel's window if needed, which
                    // OpenDialogNative later reparents; Show blocks until the dialog closes.
                    int hr = dialog.Show(this.Handle);
                    if (0 == hr)
                    {
                        // User did NOT cancel the open file dlg

                        if (string.IsNullOrEmpty(m_currentFolder))
                        {
                            // With no folder reported, the directory of the first recorded file is
                            // used.
                            if (m_safeFileNames.Count > 0)
                                m_currentFolder = Path.GetDirectoryName(m_safeFileNames[0]);
                        }

                        // Stores the latest folder for persistance
                        if (Directory.Exists(m_currentFolder))
                        {
                            // Here it puts the new opnend folder in the registry key so the next time they open it it put us back to the last folder used..
                            using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Norrato International\Recent"))
                            {
                                // Saved only for an existing folder, so the next ShowDialog starts
                                // there.
                                if (key != null)
                                    key.SetValue("OpenFile", m_currentFolder);
                            }
                        }

                        dialogResult = DialogResult.OK;
                    }
                }
                catch (Exception ex)
                {
                    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
                }
                finally // This try finally makes sure that if Close() is called, dialog will release our event handler, making it garbage collectible
                {
                    // Close drops the handler's reference to this control, so any late callback
                    // finds Parent null.
                    handler.Close();
                    if (cookie != int.MinValue)
                        dialog.Unadvise(cookie);
                    handler = null;
                }

            }
            catch (Exception)
            {
            }

            // Closes the newly-allocated window
            f.Close();
            // Closing the dummy form disposes OpenDialogNative through OnClosing, releasing every
            // window hook before the form itself is disposed.
            f.Dispose();

            if(m_currentDialog != null)
                m_currentDialog = null;

            return dialogResult;
        }


        // We pass and decorate from here the os file dialog
        protected virtual void OnArrange(object sender, EventArgs e)
        {
        }   
        #endregion

        #region Normal functions
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // FileNameComboBox is disposed explicitly, since this class does not place it in
            // Controls.
            if (disposing)
                FileNameComboBox.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer size of 255 by 246 is the panel's starting size; for a Right panel that
        /// width is what the dialog grows by.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OpenFileDialogEx
            // 
            this.Name = "OpenFileDialogEx";
            this.Size = new System.Drawing.Size(255, 246);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
