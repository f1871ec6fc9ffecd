namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
    using Mivotor.Torrerix.DDK.V2.Symbols.Client;
    using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
    using Mivotor.Torrerix.Help;

    public partial class FluidicSetupPage : UserControl, IInitPage
    {
        #region Fields

        /// <summary>
        /// List of all pages with type InletPage
        /// </summary>
        private List<IGcPage> m_Inlets;
        
        /// <summary>
        /// List of all pages with type DetectorPage
        /// </summary>
        private List<IGcPage> m_Detectors;

        /// <summary>
        /// List of all pages with type ColumnPage
        /// </summary>
        private List<IGcPage> m_Columns;

        /// <summary>
        /// List of all pages which should be shown according to the users choice(checked item => page gets added manuallay to the list)
        /// </summary>
        private List<IGcPage> m_PagesToShow;

        /// <summary>
        /// List of all pages with type InjectorPage
        /// </summary>        
        private List<IGcPage> m_Injectors;

        /// <summary>
        /// List of all pages, which are shown in the setup page,
        /// </summary>
        private List<IGcPage> m_AllPages;

        /// <summary>
        /// reference to the Page itself
        /// </summary>
        private IPage m_Page;

        /// <summary>
        /// reference to the plugin
        /// </summary>
        private readonly PlugIn m_PlugIn;

        /// <summary>
        /// reference to the selected injector device in the current instrument method;
        /// </summary>
        private IInjectorDevice m_SelectedInjector;

        /// <summary>
        /// constant: name of the DisplayMember in a IGcPage object
        /// </summary>
        private const string StrDisplayMember = "DeviceName";

        #endregion

        #region Konstruktoren/Destruktoren

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="plugIn">reference to the plugin</param>
        public FluidicSetupPage(PlugIn plugIn)
        {
            this.InitializeComponent();
            this.m_PlugIn = plugIn;
            // The warning provider gets a 16x16 exclamation icon so warnings look different from
            // the error provider's icon.
            this.m_WarningProvider.Icon = new Icon(Resources.Exclamation, 16, 16);

        }
        #endregion
        #region Interface: IInitPage-Members
        /// <summary>
        /// IInitPage member. 
        /// Initializes the setup page with all available devices and sets the forground color of the the parent page.
        /// </summary>
        /// <param name="page">The instrument method editor page that hosts this IInitPage component. It is, for example, used to gain elevated data access permissions.</param>
        /// <param name="editMethod">The instrument method used by the editor. Will be automatically set by the framework besided the path to the IM is provided with the command line parameter /AutoSave[Method:nameOfMethod] when the editor is started.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            if (page is IPageHelpSupport)
            {
                var pageHelpSupport = page as IPageHelpSupport;
                pageHelpSupport.TopicId = HelpTopicId.GcFluidicSetupPage;    
            }
            
            // m_AllPages collects inlets, detectors, columns and injectors in that order.
            // NotifyDependendDevices hides every page in it that the user did not choose.
            this.m_PagesToShow = new List<IGcPage>();
            this.m_AllPages = new List<IGcPage>(25);

            ICollection<IGcPage> collGcPages = this.m_PlugIn.GetPages<MasterInletPage>();
            if (collGcPages != null && collGcPages.Count > 0)
            {
                this.m_Inlets = new List<IGcPage>(collGcPages);
                this.m_AllPages.AddRange(this.m_Inlets);
            }

            collGcPages = this.m_PlugIn.GetPages<DetectorPage>();
            if (collGcPages != null && collGcPages.Count > 0)
            {
                this.m_Detectors = new List<IGcPage>(collGcPages);
                this.m_AllPages.AddRange(this.m_Detectors);
            }

            collGcPages = this.m_PlugIn.GetPages<ColumnPage>();
            if (collGcPages != null && collGcPages.Count > 0)
            {
                this.m_Columns = new List<IGcPage>(collGcPages);
                this.m_AllPages.AddRange(this.m_Columns);
            }

            collGcPages = this.m_PlugIn.GetPages<InjectorPage>();
            if (collGcPages != null && collGcPages.Count > 0)
            {
                this.m_Injectors = new List<IGcPage>(collGcPages);
                this.m_AllPages.AddRange(this.m_Injectors);
            }

            if (page != null)
            {
                // m_Page is assigned only here, and ResolveFluidicAndCheckItems reads the selected
                // injector through it.
                this.m_Page = page;
                // When the toolbar injector selection changes, the ticks are re-resolved.
                this.m_Page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.OnApplyInjectorSelection +=
                    SystemInjectorSelectionChanged;
                // Wizard page visibility is applied only when this page is left.
                this.m_Page.Component.PageLeaveEvent += PageLeaveEvent;
                
                // With neither inlets nor columns there is nothing to set up, so the whole page is
                // hidden.
                if (this.m_Inlets == null || this.m_Inlets.Count == 0)
                {
                    if (this.m_Columns == null || this.m_Columns.Count == 0)
                    {
                        // Machine is configured to not support any gc configuration 
                        m_Page.Visible = false;
                    }
                }
            }
            
            // Lists are filled before resolving, because the auto-ticking looks items up by index
            // in these lists.
            this.FillCheckboList(this.m_Inlets, this.m_CheckLiboInlets, this.inletPanel);
            this.FillCheckboList(this.m_Detectors, this.m_CheckLiboDetectors, this.detectorPanel);
            this.FillCheckboList(this.m_Columns, this.m_CheckLiboColumns, this.columnPanel);
            this.ResolveFluidicAndCheckItems();

        }
        #endregion

        private void PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            this.NotifyDependendDevices();
        }

        /// <summary>
        /// Event function: triggeret when the user change the current selected injector in the toolbar
        /// </summary>
        /// <param name="sender">reference to the eventsender</param>
        /// <param name="e">eventparameter</param>
        private void SystemInjectorSelectionChanged(object sender, InjectorSelectionChangeArgs e)
        {

            // Nothing is done when Initialize found no pages.
            if (this.m_AllPages != null && this.m_AllPages.Count > 0)
            {
                // Hide every page before re-resolving, so pages tied to the previous injector do
                // not stay in the wizard. The pages for the new selection are shown again only
                // when the page is left and NotifyDependendDevices runs.
                foreach (IGcPage page in this.m_AllPages)
                {
                    page.ShowPageInWizard = false;
                }
                ResolveFluidicAndCheckItems();
            }

        }

        /// <summary>
        /// EventFunction: manual selection of an detector
        /// </summary>
        /// <param name="sender">reference to the sender object</param>
        /// <param name="e">eventparameters</param>
        private void liboDetectors_ItemCheck(object sender, ItemCheckEventArgs e)
        {

            // Detectors have no validation, so ticking only updates m_PagesToShow.
            var changedPage = this.m_CheckLiboDetectors.Items[e.Index] as IGcPage;

            if (changedPage != null)
            {
                if (e.NewValue == CheckState.Checked)
                {
                    // The Contains check keeps m_PagesToShow free of duplicates when an item is
                    // ticked again by the auto-resolve.
                    if (!this.m_PagesToShow.Contains(changedPage))
                        this.m_PagesToShow.Add(changedPage);
                }
                else if (e.NewValue == CheckState.Unchecked)
                {
                    this.m_PagesToShow.Remove(changedPage);
                }
            }

        }

        /// <summary>
        /// EventFunction: manual selection of an inlet
        /// </summary>
        /// <param name="sender">reference to the sender object</param>
        /// <param name="e">eventparameters</param>
        private void CheckLiboInlets_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Any tick change clears earlier validation errors. They are set again on the next
            // Validating.
            this.m_ErrorProvider.Clear();

            var changedPage = this.m_CheckLiboInlets.Items[e.Index] as IGcPage;

            if (changedPage != null)
            {
                if (e.NewValue == CheckState.Checked)
                {
                    if (!this.m_PagesToShow.Contains(changedPage))
                    {
                        this.m_PagesToShow.Add(changedPage);
                    }

                    // ItemCheck fires before the box updates its state, so CheckedItems does not
                    // yet hold the item being ticked. A count above zero means at least one other
                    // inlet was already ticked, so this tick makes two or more and the warning is
                    // shown.
                    if (this.m_CheckLiboInlets.CheckedItems.Count > 0)
                    {
                        this.m_WarningProvider.SetError(this.m_CheckLiboInlets,
                                                        Resources.FluidicPage_WarningTooManyInlets);
                    }
                    else 
                    {
                        this.m_WarningProvider.Clear();
                    }
                }
                else if (e.NewValue == CheckState.Unchecked)
                {
                    this.m_PagesToShow.Remove(changedPage);
                    // The item being unticked is still counted here, so a count of 2 or less means
                    // at most one inlet stays ticked and the too-many-inlets warning can go.
                    if(this.m_CheckLiboInlets.CheckedItems.Count <= 2)
                        this.m_WarningProvider.Clear();
                }

            }

        }

        /// <summary>
        /// EventFunction: manual selection of an column
        /// </summary>
        /// <param name="sender">reference to the sender object</param>
        /// <param name="e">eventparameters</param>
        private void CheckLiboColumns_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            this.m_ErrorProvider.Clear();

            var changedPage = this.m_CheckLiboColumns.Items[e.Index] as IGcPage;

            if (changedPage != null)
            {
                if (e.NewValue == CheckState.Checked)
                {
                    if (!this.m_PagesToShow.Contains(changedPage))
                        this.m_PagesToShow.Add(changedPage);
                }
                else if (e.NewValue == CheckState.Unchecked)
                {
                    this.m_PagesToShow.Remove(changedPage);
                }
            }

        }

        /// <summary>
        /// EventFunction:function will get trigger when a validation has beeing reset (no errors now)
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument</param>
        private void CheckLiboColumns_Validated(object sender, EventArgs e)
        {
            this.m_ErrorProvider.Clear();
        }

        /// <summary>
        /// EventFunction: function get thrigger when a control will be validate 
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument(CancelEventArgs)</param>
        private void CheckLiboColumns_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An empty column list passes. A list with items but no tick cancels validation, so
            // focus stays on the list and the error is shown.
            if (this.m_CheckLiboColumns.Items.Count > 0 && this.m_CheckLiboColumns.CheckedItems.Count == 0)
            {
                e.Cancel = true;
                this.m_ErrorProvider.SetError(this.m_CheckLiboColumns, Resources.FluidicPage_ErrSelectColumn);
            }
        }

        /// <summary>
        /// EventFunction: function get thrigger when a control will be validate 
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument(CancelEventArgs)</param>
        private void CheckLiboInlets_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // No ticked inlet is an error that blocks leaving the control. More than one ticked
            // inlet only shows a warning and does not cancel.
            if (this.m_CheckLiboInlets.Items.Count > 0 && this.m_CheckLiboInlets.CheckedItems.Count == 0)
            {
                e.Cancel = true;
                this.m_ErrorProvider.SetError(this.m_CheckLiboInlets, Resources.FluidicPage_ErrSelectInlet);
            }
            else if (this.m_CheckLiboInlets.Items.Count > 0 && this.m_CheckLiboInlets.CheckedItems.Count > 1)
            {
                this.m_WarningProvider.SetError(this.m_CheckLiboInlets, Resources.FluidicPage_WarningTooManyInlets);
            }
        }

        /// <summary>
        /// EventFunction:function will get trigger when a validation has beeing reset (no errors now)
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument</param>
        private void CheckLiboInlets_Validated(object sender, System.EventArgs e)
        {
            this.m_ErrorProvider.Clear();
        }

        /// <summary>
        /// helperfunction: notify the selected pages, which are displayed in the wizard
        /// </summary>
        private void NotifyDependendDevices()
        {
            // Pages in m_PagesToShow are shown and every other page in m_AllPages is hidden. This
            // includes the injector page that ResolveFluidicAndCheckItems added directly.
            foreach (IGcPage page in this.m_PagesToShow)
            {
                page.ShowPageInWizard = true;
            }

            // toggle all which should not be displayed
            try
            {
                foreach (IGcPage pageToToggle in from page in this.m_AllPages where !this.m_PagesToShow.Contains(page) select page)
                {
                    pageToToggle.ShowPageInWizard = false;
                }
            }
            catch (Exception)
            {
                // can theoretically fail when a page is no IgcPage
            }
        }

        /// <summary>
        /// helperfunction: resolve all connections betwen inlet & detector and columns 
        /// and set check all corresponding items
        /// </summary>
        private void ResolveFluidicAndCheckItems()
        {
            // Clear the list first, then untick. The SetItemChecked calls made below raise the
            // ItemCheck handlers, and those handlers are what add the auto-ticked inlets, columns
            // and detectors to m_PagesToShow. Only the injector page is added directly, because it
            // has no check list.
            this.m_PagesToShow.Clear();
            this.DeselectAllItems();

            this.m_SelectedInjector = this.m_Page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.SelectedInjector;

            // With no injector selected, all items stay unticked and m_PagesToShow stays empty.
            if (this.m_SelectedInjector == null)
                return;

            // add current cfg injector to the page which shows the whole fluidic configuration
            if (this.m_Injectors != null)
            {
                // The injector page is matched by DeviceName against the selected injector's
                // symbol name.
                var injector = this.m_Injectors.FirstOrDefault(elem => elem.DeviceName == m_SelectedInjector.Symbol.Name);
                if (injector != null)
                {
                    m_PagesToShow.Add(injector);
                }
            }

            IGcPage inlet = this.FindInletForInjector(this.GetGcSide(m_SelectedInjector.Symbol));
            var listOfColumnsForInlet = this.FindColumnsForInlet(inlet);
            this.FindDetectorForColumn(listOfColumnsForInlet);
            
        }

        /// <summary>
        /// helperfunction: find the corresponding inlet for a device
        /// </summary>
        /// <param name="gcSide">defines which side(master/slave) on the gc an injector or overheatblock is connected</param>
        /// <returns>corresponding inlet object. this is a IgcPage-Instance</returns>
        private IGcPage FindInletForInjector(int? gcSide)
        {
            // No inlets or no side value gives null. The column and detector steps then do
            // nothing, so only the injector page, if found, stays in m_PagesToShow.
            if (this.m_Inlets == null || !gcSide.HasValue)
                return null;

            List<IGcPage> listOfInlets;

            // 1. find all inlets with the user selected gc side
            try
            {
                // Inlets with no GcSide never match.
                listOfInlets = this.m_Inlets.FindAll(page => page.GcSide != null && (page.GcSide == gcSide));
            }
            catch (Exception)
            {
                // can thorretically fail,
                // when a pages referenced in the list is no IGcInlet but IgcAls...
                listOfInlets = null;
            }
            
            if (listOfInlets.Count == 0)
                return null;

            // Every inlet on the injector's GC side is ticked, but only the first match is
            // returned and followed to its columns.
            foreach (IGcPage listOfInlet in listOfInlets)
            {
                int i = this.m_CheckLiboInlets.Items.IndexOf(listOfInlet);
                if ((i >= 0))
                {
                    this.m_CheckLiboInlets.SetItemChecked(i, true);
                }
            }
            return listOfInlets[0];
        }

        

        /// <summary>
        /// helperfunction: find the corresponding columsn for an inlet
        /// </summary>
        /// <param name="inlet">corresponding inlestobject. this is an IGcPage-Instance</param>
        /// <returns>list of all corresponding columns. note: each item in tis collection is an ColumnPage</returns>
        private IList<ColumnPage> FindColumnsForInlet(IGcPage inlet)
        {
            // Returns null when the page is not an IInletPage or has no connected columns.
            // FindDetectorForColumn treats null as nothing to do.
            if (inlet == null || !(inlet is IInletPage))
                return null;

            IList<IGcPage> columns = (inlet as IInletPage).ConnectedColumns;
            if(columns == null || columns.Count == 0)
                return null;

            var colList = new List<ColumnPage>();

            // A connected column that is not in the list is not ticked, but it is still returned,
            // so its detector is still looked up and ticked.
            foreach (var column in columns)
            {
                int i = this.m_CheckLiboColumns.Items.IndexOf(column);
                if (i >= 0 && i < this.m_CheckLiboColumns.Items.Count)
                {
                    this.m_CheckLiboColumns.SetItemChecked(i, true);   
                }
                colList.Add(column as ColumnPage);
            }

            return colList;
        }

        /// <summary>
        /// helperfunction: find the corresponding detector for an collection of columns
        /// </summary>
        /// <param name="columns">list with all columns. each item in the list is an ColumnPage</param>
        private void FindDetectorForColumn(IEnumerable<ColumnPage> columns)
        {
            if (columns == null)
                return;
            foreach (var colPage in columns)
            {
                // Each column contributes at most one detector. A detector missing from the list
                // is skipped.
                DetectorPage detPage = colPage.GetConnectedDetector();
                if (detPage != null)
                {
                    int i = this.m_CheckLiboDetectors.Items.IndexOf(detPage);
                    if (i >= 0 && i < this.m_CheckLiboDetectors.Items.Count)
                    {
                        this.m_CheckLiboDetectors.SetItemChecked(i, true);
                    }
                }
            }
        }

        /// <summary>
        /// helperfunction: fill the checklisbbox object and add the panal where the check list is place in
        /// </summary>
        /// <param name="devicePages">collection of all IGcPages which should be display by the checkedlist</param>
        /// <param name="checkLibo">reference to the check list object itself</param>
        /// <param name="panel">refenrece to the panel, where checklist object is added in</param>
        private void FillCheckboList(ICollection<IGcPage> devicePages, CheckedListBox checkLibo, Control panel)
        {
            if (devicePages != null && devicePages.Count > 0)
            {
                // Setting DataSource to null first drops the previous binding before the new
                // collection is bound.
                checkLibo.DataSource = null;
                checkLibo.DataSource = devicePages;
                checkLibo.DisplayMember = StrDisplayMember;
                checkLibo.Enabled = true;
            }
            else
            {
                // An empty or null category removes its whole panel from the flow layout, so no
                // empty list is shown. Initialize leaves a list null when GetPages returned
                // nothing.
                this.flowLayoutPanel1.Controls.Remove(panel);
            }
        }
        
        /// <summary>
        /// helper function: unpack some informatrion from an symbol
        /// </summary>
        /// <param name="symbol">the symbol to extrac information from</param>
        /// <returns>GcSides or null</returns>
        private int? GetGcSide(ISymbol symbol)
        {
            return GcPageHelper.GetGcSideAttributeValue(symbol) ?? null;
        }

        /// <summary>
        /// helperfunction: deselct all items in the labi box
        /// </summary>
        private void DeselectAllItems()
        {
            CheckedListBox.CheckedIndexCollection checkedItemsInlet = this.m_CheckLiboInlets.CheckedIndices;
            // CheckedIndices is live and shrinks with each untick, so always clearing index 0
            // until the count is zero avoids skipping entries. Each untick also raises ItemCheck.
            while (checkedItemsInlet.Count > 0)
            {
                this.m_CheckLiboInlets.SetItemChecked(checkedItemsInlet[0], false);
            }

            CheckedListBox.CheckedIndexCollection checkedItemsDetecor = this.m_CheckLiboDetectors.CheckedIndices;
            while (checkedItemsDetecor.Count > 0)
            {
                this.m_CheckLiboDetectors.SetItemChecked(checkedItemsDetecor[0], false);
            }

            CheckedListBox.CheckedIndexCollection checkedItemsColumns = this.m_CheckLiboColumns.CheckedIndices;
            while (checkedItemsColumns.Count > 0)
            {
                this.m_CheckLiboColumns.SetItemChecked(checkedItemsColumns[0], false);
            }
        }
    }

}
