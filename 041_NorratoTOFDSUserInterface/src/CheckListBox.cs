using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;
namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Class CheckListBox.
    /// </summary>
    public class CheckListBox : ListBox
    {
        #region Fields
        /// <summary>
        /// The m_list checked
        /// </summary>
        protected List<int> m_listChecked = new List<int>();
        /// <summary>
        /// The m_rect item bounds
        /// </summary>
        protected Rectangle m_rectItemBounds;

        /// <summary>
        /// Gets or sets the checked items.
        /// </summary>
        /// <value>The checked items.</value>
        public List<object> CheckedItems {
          // Positions outside the current Items are skipped, because m_listChecked is not updated
          // when items are removed.
          get 
          { 
            List<object> retList = new List<object>();
            foreach ( int iIndex in this.m_listChecked )
            {
              if ( iIndex < this.Items.Count && iIndex >= 0 )
              {
                retList.Add( this.Items[iIndex] );
              }
            }
            return retList;
          }
          set
          {
            int iIndex = 0;
            this.m_listChecked = new List<int>();
            foreach( object item in value )
            {
              // Values not in Items are ignored. Equal items map to the first match from IndexOf.
              if ( ( iIndex = this.Items.IndexOf( item ) ) >= 0 )
              {
                this.m_listChecked.Add( iIndex );
              }
            }
            // The setter raises CheckedChanged once for the whole set, even when nothing changed.
            if ( this.CheckedChanged != null )
            {
              this.CheckedChanged( this, new EventArgs() );
            }
            this.Invalidate();
          }
        }
        #endregion Fields

        /// <summary>
        /// Occurs when [checked changed].
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckListBox" /> class.
        /// </summary>
        public CheckListBox()
        {
            // Variable owner draw makes MeasureItem run for each item, so widths can include the
            // check mark.
            DrawMode = DrawMode.OwnerDrawVariable;
            DrawItem += OnCheckListDrawItem;
            MeasureItem += OnCheckListMeasureItem;
            SelectedIndexChanged += OnCheckListSelectedIndexChanged;
        }

        /// <summary>
        /// Called when [check list selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        private void OnCheckListSelectedIndexChanged( object sender, EventArgs e )
        {
            try
            {
                ListBox listBox = (ListBox)sender;
                // A selection toggles the check. Choosing the item that is already selected raises
                // no event, so it cannot be toggled again until another item is chosen. A cleared
                // selection toggles -1, which the getter skips.
                if ( m_listChecked.Contains( listBox.SelectedIndex ) )
                {
                    m_listChecked.Remove( listBox.SelectedIndex );
                }
                else
                {
                    m_listChecked.Add( listBox.SelectedIndex );
                }
                Refresh();
                if ( CheckedChanged != null )
                {
                    CheckedChanged( this, new EventArgs() );
                }
            }
            catch ( Exception exc )
            {
                Tracer.Exception( exc );
            }
        }

        /// <summary>
        /// Called when [check list measure item].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The MeasureItemEventArgs that contains the event data.</param>
        private void OnCheckListMeasureItem( object sender, MeasureItemEventArgs e )
        {
            try
            {
                ListBox listBox = (ListBox)sender;
                if ( e.Index >= 0 && e.Index < listBox.Items.Count )
                {
                    SizeF strSize;
                    object obj = listBox.Items[e.Index];
                    // Measured with the check mark in front, so the text fits beside it. The extra
                    // 9 px add padding.
                    strSize = e.Graphics.MeasureString( "\u2713" + obj.ToString(), Font );
                    e.ItemHeight = (int)strSize.Height;
                    e.ItemWidth = (int)strSize.Width + 9;
                }
            }
            catch ( Exception exc )
            {
                Tracer.Exception( exc );
            }
        }

        /// <summary>
        /// Called when [check list draw item].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The DrawItemEventArgs that contains the event data.</param>
        private void OnCheckListDrawItem( object sender, DrawItemEventArgs e )
        {
            try
            {
                ListBox listBox = (ListBox)sender;
                // Cleared before the range test, so an invalid index does not leave the previous
                // item's bounds.
                m_rectItemBounds = new Rectangle();
                if ( e.Index >= 0 && e.Index < listBox.Items.Count )
                {
                    object obj = listBox.Items[e.Index];
                    DrawListItem( obj, e );
                }
            }
            catch ( Exception exc )
            {
                Tracer.Exception( exc );
            }
        }

        /// <summary>
        /// Draws the list item.
        /// </summary>
        /// <param name="_object">The _object.</param>
        /// <param name="_drawArgs">The _draw args.</param>
        protected virtual void DrawListItem( object _object, DrawItemEventArgs _drawArgs )
        {
            Graphics graphics = _drawArgs.Graphics;
            Brush background = new SolidBrush( BackColor );
            Brush foreground = new SolidBrush( m_listChecked.Contains( _drawArgs.Index ) ? Color.Green : ForeColor );
            // Text is offset by the check width even when unchecked, so all item texts line up.
            SizeF checkSize = _drawArgs.Graphics.MeasureString( "\u2713", Font );
            graphics.FillRectangle( background, _drawArgs.Bounds );

            // Draw a checkmark.
            if ( m_listChecked.Contains( _drawArgs.Index ) )
            {
                graphics.DrawString( "\u2713", Font, foreground, _drawArgs.Bounds.X, _drawArgs.Bounds.Y );
            }

            m_rectItemBounds = _drawArgs.Bounds;
            // Text is always drawn in black; only the check mark uses the green or ForeColor
            // brush.
            graphics.DrawString( _object.ToString(), Font, Brushes.Black, _drawArgs.Bounds.X + checkSize.Width, _drawArgs.Bounds.Y );

            // Clean up.
            foreground.Dispose();
            background.Dispose();
        }
    }
}
