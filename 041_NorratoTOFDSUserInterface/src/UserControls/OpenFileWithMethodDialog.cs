/*
 * Extends the file-open dialog with a project picker, a method picker and, when more than one
 * display type is configured, a display picker. The caller fills MethodList with project captions
 * mapped to ordered (Guid, description) lists. Choosing a project refills the method combo in list
 * order, so the method combo's index is also the list index that Method reads back. Setting
 * Method, or entering a file name, reselects the project and method by searching the map. That
 * search detaches the project-change handler and calls it directly, so the method list is rebuilt
 * before the method index is set. DisplayType falls back to the first configured display type, and
 * OnArrange divides the row's width among the visible pickers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;
using System.Reflection;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class OpenFileWithMethodDialog : OpenFileDialogEx
    {
        /// <summary>
        /// Entry in the display combo; ToString returns Caption so the combo shows the caption,
        /// while the entry keeps the Type for DisplayType.
        /// </summary>
        private class DisplayListItem
        {
            public Type DisplayType;
            public string Caption;

            public override String ToString()
            {
                return Caption;
            }
        }

        /// <summary>
        /// Null until MethodList is set; each key is a project caption and each value is that
        /// project's ordered methods as (method Guid, description) pairs.
        /// </summary>
        private Dictionary<string /* project caption */, List<KeyValuePair<Guid, string> >> mapMethods = null;

        public OpenFileWithMethodDialog()
        {
            InitializeComponent();

            StartLocation = AddonWindowLocation.None;
            DefaultViewMode = Norrato.TOFDS.UserInterface.UserControls.OS.FolderViewMode.Details;

            // Adds the project label and combo to listAlign, the base dialog's alignment list, so
            // the base dialog positions them.
            listAlign.Add(new ControlAlignment(labelProject, 1090u, false, true));
            listAlign.Add(new ControlAlignment(comboBoxProject, 1148u, false, true));

            Type[] displays = Preferences.DisplayTypes;
            // The display picker is offered only when there is more than one display type;
            // otherwise its panel is hidden and the method panel is registered for alignment in
            // its place.
            if (displays.Length > 1)
            {
                listAlign.Add(new ControlAlignment(panelDisplay, 1148u, false, false));
                panelMethod.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
                // Centers the method panel horizontally; with the designer width 549 and panel
                // width 173, Left becomes 188.
                panelMethod.Left = (Width - panelMethod.Width) / 2;

                foreach (var type in displays)
                {
                    DisplayListItem item = new DisplayListItem();
                    item.DisplayType = type;
                    // The caption comes from a public static DisplayTypeName field when the type
                    // declares one; it falls back to the type's own name when that field is absent
                    // or yields an empty string.
                    FieldInfo info = type.GetField("DisplayTypeName", BindingFlags.Public | BindingFlags.Static);
                    if( info != null)
                    {
                        item.Caption = info.GetValue(null).ToString();
                    }
                    if (string.IsNullOrEmpty(item.Caption))
                    {
                        item.Caption = type.Name;
                    }
                    comboBoxDisplay.Items.Add(item);
                }
            }
            else
            {
                panelDisplay.Visible = false;
                listAlign.Add(new ControlAlignment(panelMethod, 1148u, false, false));
            }

            // From here on, every project selection, whether made by the user or by setting
            // SelectedIndex, rebuilds the method list.
            comboBoxProject.SelectedIndexChanged += OnSelectedProjectChanged;
        }

        /// <summary>
        /// Rebuilds the method combo from the selected project's list, in list order, and
        /// preselects the first method; with no project selected, the method combo is left empty.
        /// It looks up mapMethods by the item text, so the combo's project captions must be keys of
        /// the map.
        /// </summary>
        private void OnSelectedProjectChanged(object sender, EventArgs e)
        {
            // clear the method list.
            comboBoxMethod.Items.Clear();

            if (comboBoxProject.SelectedItem != null)
            {
                // insert all matched methods.
                foreach (var method in mapMethods[comboBoxProject.SelectedItem.ToString()])
                {
                    comboBoxMethod.Items.Add(method.Value);
                }
                if (comboBoxMethod.Items.Count > 0)
                    comboBoxMethod.SelectedIndex = 0;
            }
        }

        // add a import method to switch method.
        public Dictionary<string, List<KeyValuePair<Guid, string>>> MethodList
        {
            get
            {
                return mapMethods;
            }
            // Replacing the map clears both combos and lists the keys in dictionary order.
            // Selecting index 0 then raises the project handler, which fills the method combo.
            // Because index 0 is selected, the map is expected to hold at least one project.
            set
            {
                mapMethods = value;

                // clear all items
                comboBoxProject.Items.Clear();
                comboBoxMethod.Items.Clear();

                // insert all project methods
                foreach (var project in mapMethods.Keys)
                {
                    comboBoxProject.Items.Add(project);
                }

                // default project is 0.
                comboBoxProject.SelectedIndex = 0;
            }
        }

        public string Project
        {
            // Returns an empty string when there are no projects; otherwise returns the selected
            // project's caption.
            get
            {
                return (comboBoxProject.Items.Count == 0 ) ? "" : comboBoxProject.SelectedItem.ToString();
            }
            // Selects the first project whose caption equals value exactly, using a case-sensitive
            // String.Compare. When none matches, the loop ends with i equal to Count and the first
            // project is selected; for example, items A and B with value C select A.
            set
            {
                int i = 0;
                for (; i < comboBoxProject.Items.Count; ++i)
                {
                    if (String.Compare(comboBoxProject.Items[i].ToString(),
                        value) == 0)
                    {
                        comboBoxProject.SelectedIndex = i;
                        break;
                    }
                }
                if (i == comboBoxProject.Items.Count)
                    comboBoxProject.SelectedIndex = 0;
            }
        }

        public Guid Method
        {
            // Returns Guid.Empty unless both a project and a method are selected. Otherwise it
            // reads the Guid at the method combo's index in the selected project's list, which
            // lines up because the handler adds methods in list order.
            get
            {
                Guid method = Guid.Empty;
                if (comboBoxProject.SelectedIndex >= 0 && comboBoxMethod.SelectedIndex >= 0)
                    method = mapMethods[comboBoxProject.SelectedItem.ToString()][comboBoxMethod.SelectedIndex].Key;
                return method;
            }
            // Searches projects 1 onward first, and project 0 only when none of them holds the
            // Guid. The first match in that order wins; if no project holds it, the selection is
            // left as it was.
            set
            {
                int i = 1;
                for (; i < mapMethods.Keys.Count; ++i)
                {
                    int j = 0;
                    for (; j < mapMethods[mapMethods.Keys.ElementAt(i)].Count; ++j)
                    {
                        if (mapMethods[mapMethods.Keys.ElementAt(i)][j].Key.CompareTo(value) == 0)
                        {
                            // Detaching the handler and calling it directly rebuilds the method
                            // list even when the project index does not change, since the combo
                            // raises SelectedIndexChanged only on a change. It also avoids
                            // rebuilding the list twice before j is selected.
                            comboBoxProject.SelectedIndexChanged -= OnSelectedProjectChanged;
                            comboBoxProject.SelectedIndex = i;
                            this.OnSelectedProjectChanged(null, null);
                            comboBoxMethod.SelectedIndex = j;
                            comboBoxProject.SelectedIndexChanged += OnSelectedProjectChanged;
                            break;
                        }
                    }
                    // A j below the count means the inner loop broke on a match, so the outer
                    // search stops as well.
                    if (j < mapMethods[mapMethods.Keys.ElementAt(i)].Count)
                        break;
                }
                
                // Reached only when projects 1 onward held no match; project 0 is then searched in
                // the same way.
                if (i == mapMethods.Keys.Count )
                {
                    i = 0;
                    for (int j = 0; j < mapMethods[mapMethods.Keys.ElementAt(i)].Count; ++j)
                    {
                        if (mapMethods[mapMethods.Keys.ElementAt(i)][j].Key.CompareTo(value) == 0)
                        {
                            comboBoxProject.SelectedIndexChanged -= OnSelectedProjectChanged;
                            comboBoxProject.SelectedIndex = i;
                            this.OnSelectedProjectChanged(null, null);
                            comboBoxMethod.SelectedIndex = j;
                            comboBoxProject.SelectedIndexChanged += OnSelectedProjectChanged;
                            return;
                        }
                    }
                }               
            }
        }

        public Type DisplayType
        {
            // Defaults to the first configured display type; the combo's choice is used only while
            // the display panel is visible and a DisplayListItem is selected.
            get
            {
                Type type = Preferences.DisplayTypes[0];
                if (panelDisplay.Visible)
                    if (comboBoxDisplay.SelectedItem != null && 
                        typeof(DisplayListItem).IsAssignableFrom(comboBoxDisplay.SelectedItem.GetType()))
                        type = ((DisplayListItem)comboBoxDisplay.SelectedItem).DisplayType;

                return type;
            }
            // Does nothing while the display panel is hidden; otherwise selects the entry whose
            // DisplayType equals value, or the first entry when none matches.
            set
            {
                if (panelDisplay.Visible)
                {
                    int i = 0;
                    for (; i < comboBoxDisplay.Items.Count; ++i)
                    {
                        if (typeof(DisplayListItem).IsAssignableFrom(comboBoxDisplay.Items[i].GetType()) &&
                            ((DisplayListItem)comboBoxDisplay.Items[i]).DisplayType == value)
                        {
                            break;
                        }
                    }
                    if (i < comboBoxDisplay.Items.Count)
                    {
                        comboBoxDisplay.SelectedIndex = i;
                    }
                    else if (comboBoxDisplay.Items.Count > 0)
                                comboBoxDisplay.SelectedIndex = 0;
                }
            }
        }

        // select the project and method when file name changed.
        public override void OnFileNameChanged(string filePath)
        {
            // For a non-empty path, asks Preferences for the methods that can open the file and
            // uses only the first. It matches by description (m_desc against the pair's Value),
            // not by Guid, using the same search order and handler detaching as the Method setter.
            // With no definitions or no match, the current selection stays.
            if (!string.IsNullOrEmpty(filePath))
            {
                MethodDefinition[] definitions = Preferences.OpenFileMethod(filePath);
                if (definitions != null && definitions.Length > 0)
                {
                    MethodDefinition definition = definitions[0];
                    int i = 1;
                    for (; i < mapMethods.Keys.Count; ++i)
                    {
                        int j = 0;
                        for (; j < mapMethods[mapMethods.Keys.ElementAt(i)].Count; ++j)
                        {
                            if (mapMethods[mapMethods.Keys.ElementAt(i)][j].Value.CompareTo(definition.m_desc) == 0)
                            {
                                comboBoxProject.SelectedIndexChanged -= OnSelectedProjectChanged;
                                comboBoxProject.SelectedIndex = i;
                                this.OnSelectedProjectChanged(null, null);
                                comboBoxMethod.SelectedIndex = j;
                                comboBoxProject.SelectedIndexChanged += OnSelectedProjectChanged;
                                break;
                            }
                        }
                        if (j < mapMethods[mapMethods.Keys.ElementAt(i)].Count)
                            break;
                    }

                    if (i == mapMethods.Keys.Count)
                    {
                        i = 0;
                        for (int j = 0; j < mapMethods[mapMethods.Keys.ElementAt(i)].Count; ++j)
                        {
                            if (mapMethods[mapMethods.Keys.ElementAt(i)][j].Value.CompareTo(definition.m_desc) == 0)
                            {
                                comboBoxProject.SelectedIndexChanged -= OnSelectedProjectChanged;
                                comboBoxProject.SelectedIndex = i;
                                this.OnSelectedProjectChanged(null, null);
                                comboBoxMethod.SelectedIndex = j;
                                comboBoxProject.SelectedIndexChanged += OnSelectedProjectChanged;
                                break;
                            }
                        }
                    } 
                }
            }

            // The base handler runs for every path, including empty ones and unmatched files.
            base.OnFileNameChanged(filePath);
        }

        /// <summary>
        /// Divides the span from the project combo's left edge to the display panel's right edge:
        /// the project combo gets 30%, and the method and display panels get 35% each, with display
        /// right-aligned and method directly left of it. With the designer layout, the span runs
        /// from 47 to 541, 494 wide. That gives widths 148, 172 and 172, with display Left 369 and
        /// method Left 197; casting to int truncates each width.
        /// </summary>
        protected override void OnArrange(object sender, EventArgs e)
        {
            if (panelDisplay.Visible)
            {
                int width = panelDisplay.Left + panelDisplay.Width - comboBoxProject.Left;
                comboBoxProject.Width = (int)(width * 0.3);
                panelDisplay.Width = (int)(width * 0.35);
                panelDisplay.Left = comboBoxProject.Left + width - panelDisplay.Width;
                panelMethod.Width = (int)(width * 0.35);
                panelMethod.Left = panelDisplay.Left - panelMethod.Width;
            }
            else
            {
                // Without the display panel, the project combo gets 40% and the method panel 50%,
                // right-aligned, leaving about 10% between them. The designer span from 47 to 362
                // is 315 wide, giving widths 126 and 157 with method Left 205.
                int width = panelMethod.Left + panelMethod.Width - comboBoxProject.Left;
                comboBoxProject.Width = (int)(width * 0.4);
                panelMethod.Width = (int)(width * 0.5);
                panelMethod.Left = comboBoxProject.Left + width - panelMethod.Width;
            }
        }

        /// <summary>
        /// Overrides the base closing hook with no action.
        /// </summary>
        public override void OnClosingDialog()
        {
        }
    }
}
