namespace Norrato.TOFDS.UserInterface
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Norrato.TOFDS.TracerUtils;

    /// <summary>
    /// Displays two tool bar tree panels that can be attached to the AnnotionTools action panel. Methods support display and removal of tool bars.
    /// </summary>
    public class ToolTreePanel : Panel
    {
        /// <summary>
        /// Adjusts the size of the panel given the number and size of the tool trees.
        /// </summary>
        public void AdjustSize()
        {
            // Start with the padding and margin widths
            var newWidth = Padding.Left + Margin.Left + Padding.Right + Margin.Right;
            // Lowest bottom edge of any child so far, used to decide whether the content overflows
            // the panel.
            var bottom = 0;
            var position = Margin.Top;

            // Every child must be a ToolbarTree; any other control makes the cast throw
            // InvalidCastException.
            foreach (Control child in Controls)
            {
                // Accommodate collapsed tree item
                if ((((ToolbarTree)child).Width + 10) > newWidth)
                {
                    // Each tree needs its width plus 10, and only the widest child counts. For
                    // example, children of 120 and 90 give 130, unless padding and margin add up
                    // to more.
                    newWidth = ((ToolbarTree)child).Width + 10;
                }
                
                if (position == -1)
                {
                    position = ((ToolbarTree)child).Top;
                }
                
                
                // Children are restacked top to bottom with a 3 pixel gap. For example, heights 40
                // and 60 starting at a top margin of 3 give tops 3 and 46.
                ControlExtension.SetControlTopProperty(child, position);
                position += ((ToolbarTree)child).Height + 3;
                if ((((ToolbarTree)child).Top + ((ToolbarTree)child).Height) > bottom)
                {
                    bottom = ((ToolbarTree)child).Top + ((ToolbarTree)child).Height;
                }
            }

            // When the stacked trees reach below the panel, the width grows by a further 18.
            if (bottom > Height)
            {
                newWidth += 18;
            }

            
            ControlExtension.SetControlWidthProperty(this, newWidth);
        }

        /// <summary>
        /// Get the <see cref="ToolbarTree"/> in the panel that created the toolStrip item.
        /// </summary>
        /// <param name="_parentString">The parent string to find.</param>
        /// <returns>The holding <see cref="ToolbarTree" /> or null.</returns>
        public ToolbarTree GetToolTree(string _parentString)
        {
            // Stays null when no tree holds the string.
            ToolbarTree thisTree = null;

            // The first matching tree in control order wins, and every child is cast to
            // ToolbarTree.
            foreach (Control ctrl in Controls)
            {
                if (((ToolbarTree)ctrl).Contains(_parentString))
                {
                    thisTree = ctrl as ToolbarTree;
                    break;
                }
            }

            return thisTree;
        }

        /// <summary>
        /// Get the <see cref="ToolbarTree"/> in the panel that created the toolStrip item.
        /// </summary>
        /// <param name="_parentString">The parent string to find.</param>
        /// <returns>The holding <see cref="ToolbarTree" /> or null.</returns>
        public ToolStripButton GetParentToolStripButton(string _parentString)
        {
            // Null is returned both when no tree holds the string and when the found item is not a
            // ToolStripButton.
            var tree = GetToolTree(_parentString);
            ToolStripButton parentButton = null;

            if (tree != null)
            {
                parentButton = tree.FindItem(_parentString) as ToolStripButton;
            }

            return parentButton;
        }

        /// <summary>
        /// Gets the overlays associated with most recent event args object.
        /// </summary>
        /// <param name="_toolStripItem">The tool strip item.</param>
        /// <returns>The list of all overlays assoc with this tool strip button</returns>
        public List<ToolStripItem> GetOverlays(ToolStripItem _toolStripItem)
        {
            // An empty list is returned, not null, when no tree holds the item.
            List<ToolStripItem> returnList = new List<ToolStripItem>();
            foreach (Control ctrl in Controls)
            {
                if (((ToolbarTree)ctrl).Contains(_toolStripItem))
                {
                    returnList = ((ToolbarTree)ctrl).AllOverlays(_toolStripItem);
                    break;
                }
            }

            return returnList;
        }

        #region Support methods for thread-safe creation of tree branch elements

        /// <summary>
        /// Control Controls.Add delegate for creating new tool tree branch nodes.
        /// </summary>
        /// <param name="child">The child node.</param>
        /// <param name="parent">The parent node.</param>
        private delegate void ControlControlsElementDelegate(Control parent, Control child);

        /// <summary>
        /// The delegate for creating control elements.
        /// </summary>
        /// <param name="ctrlParent">The control parent to recieve invoke.</param>
        /// <param name="ctrlType">The control type to create.</param>
        /// <param name="args">The arguments to pass to the creation method.</param>
        /// <returns>The invoked control.</returns>
        private delegate Control CreateControlElementDelegate(Control ctrlParent, System.Type ctrlType, params object[] args);

        /// <summary>
        /// Redirector for standard control sets swith invokeRequired check.
        /// </summary>
        /// <param name="ctrlParent">The control parent to recieve invoke.</param>
        /// <param name="ctrlType">The control type to create.</param>
        /// <param name="args">The arguments to pass to the creation method.</param>
        /// <returns>Newly instantiated control.</returns>
        protected Control CreateControlElement(Control ctrlParent, System.Type ctrlType, params object[] args)
        {
            Control retVal = null;

            try
            {
                // Off the UI thread the call re-enters itself on the parent's thread. The args
                // array travels as one element, so it arrives unchanged as the params array.
                if (ctrlParent.InvokeRequired)
                {
                    retVal = (Control)ctrlParent.Invoke(new CreateControlElementDelegate(this.CreateControlElement), new object[] { ctrlParent, ctrlType, args });
                }
                else
                {
                    // ctrlType needs a public constructor that matches args, or this throws.
                    retVal = (Control)Activator.CreateInstance(ctrlType, args);
                }
            }
            catch (Exception ex)
            {
                // Failures are traced and swallowed, so callers get null and must check for it.
                Tracer.Exception(ex, true, false);
            }

            return retVal;
        }

        /// <summary>
        /// Redirector for complex control sets with invokeRequired check.
        /// </summary>
        /// <param name="ctrl">Base control.</param>
        /// <param name="child">Control being added.</param>
        protected void AddControlsElement(Control ctrl, Control child)
        {
            try
            {
                // The Add is marshalled to the thread that owns ctrl, because Controls.Add must
                // run there.
                if (ctrl.InvokeRequired)
                {
                    ctrl.Invoke(new ControlControlsElementDelegate(this.AddControlsElement), new object[] { ctrl, child });
                }
                else
                {
                    ctrl.Controls.Add(child);
                }
            }
            catch (Exception ex)
            {
                // Failures are traced but not rethrown, so the caller cannot tell whether the
                // child was added.
                Tracer.Exception(ex, true, false);
            }
        }
        /// <summary>
        /// Defines a delegate to set control string values with invokeRequired check.
        /// </summary>
        /// <param name="ctrl">The control to set.</param>
        /// <param name="sText">The string to set.</param>
        private delegate void SetToolStripItemStringPropertyDelegate(ToolStripItem ctrl, string sText);

        /// <summary>
        /// Redirector for setting ToolStripItem control string properties.
        /// </summary>
        /// <param name="ctrl">base control.</param>
        /// <param name="sText">String setting.</param>
        protected void SetControlTextProperty(ToolStripItem ctrl, string sText)
        {
            try
            {
                // An unchanged text is skipped without marshalling.
                if (ctrl.Text != sText)
                {
                    // An item with no Owner is set on the calling thread.
                    if (ctrl.Owner != null && ctrl.Owner.InvokeRequired)
                    {
                        ctrl.Owner.Invoke(new SetToolStripItemStringPropertyDelegate(this.SetControlTextProperty), new object[] { ctrl, sText });
                    }
                    else
                    {
                        ctrl.Text = sText;
                    }
                }
            }
            catch (Exception ex)
            {
            Tracer.Exception(ex, true, false);
            }
        }

        #endregion
    }
}
