/*
 * Implements a collapsible, dockable panel control: a TitleBarPanel toggles a content Panel
 * (DDPanel) open and closed, and Style picks which side of the content the bar sits on. A left
 * click on the bar flips its Checked state, and OnTitleBarClick resizes the control to the bar
 * alone or to bar plus content. Resize events pass through SetSize to keep the three children laid
 * out. A left drag on the outer edge of the open bar resizes through one of four style-specific
 * MouseMove handlers, which Style and Resizable swap in and out. A right drag on the bar moves
 * DDPanel into a floating Form, and closing that form brings it back; a plain right click instead
 * offers a menu that re-docks to another side through the OnDock handlers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
	/// <summary>
	/// DDPanel holds the caller's content and TitleBar is the clickable strip. PanelLabel repeats
	/// the text as a heading strip above DDPanel, but only in the Left and Right styles; the Top
	/// and Bottom layouts hide it.
	/// </summary>
	public class DropDownPanel : UserControl
    {
        #region Internal Variables
        /// <summary>
        /// Last screen position seen by the Bottom and Right resize handlers. Those handlers move
        /// the control's own Top or Left while dragging, so they measure movement in screen
        /// coordinates rather than client coordinates.
        /// </summary>
        Point	m_ptScreen    	 = new Point( 0, 0 );
        /// <summary>
        /// True while a left-button edge drag is resizing the open panel. OnDDMouseDown sets it and
        /// OnDDMouseUp clears it.
        /// </summary>
        bool	m_bSizePanel  	 = false;
        /// <summary>
        /// Set when an edge drag began on the title bar. OnTitleBarClick skips its toggle while
        /// this is set, so releasing after a resize does not also collapse the panel, and then
        /// resets it.
        /// </summary>
        bool	m_bPostSizing 	 = false;
        /// <summary>
        /// True after a right-button press on the title bar away from the sizing edge, until the
        /// drag either undocks the panel or is abandoned.
        /// </summary>
        bool	m_bDragOp     	 = false;
        /// <summary>
        /// Point of the last mouse press in this control's client coordinates. OnDDMouseMove
        /// measures the 4-pixel undock threshold from here.
        /// </summary>
        Point	m_ptMouseDown 	 = new Point( 0, 0);
        Point	m_ptDragPrev  	 = new Point( 0, 0 );
        /// <summary>
        /// Floating form that hosts DDPanel while undocked. Every undocked check in this class is a
        /// null test on this field.
        /// </summary>
        Form	m_frmNewContainer= null;
        bool	m_bResizable  	 = true;
        bool	m_bAllowUndock	 = true;
        bool	m_bGrabEdge = false;
        /// <summary>
        /// Last coordinate at which a resize step was applied. It only advances when a step is
        /// accepted, so a drag held below the minimum size is measured from the last accepted
        /// point.
        /// </summary>
        int		m_iPrevY		 = 0;
        int		m_iPrevX		 = 0;
        /// <summary>
        /// Visibility the caller asked for, kept apart from base.Visible because the docked control
        /// is hidden while DDPanel floats in its own form.
        /// </summary>
        bool	m_bVisible		 = true;
        ContextMenuStrip m_strip = null;	
        #endregion

        #region public events and declaration to be exposed
        /// <summary>
        /// Re-raised from TitleBar.ToolFieldSelect with this control as the sender.
        /// </summary>
        public event    ToolFieldSelectHandler  ToolFieldSelect     = null;
        /// <summary>
        /// Raised by OnTitleBarClick after a left click opens or closes the panel.
        /// </summary>
        public event    EventHandler            CheckedChanged      = null;
        /// <summary>
        /// Raised after an interactive resize step, after undocking and after the floating form
        /// closes, so a host can re-lay out its other controls.
        /// </summary>
        public event    EventHandler            PanelResized        = null;

        /// <summary>
        /// Called after each re-dock so the host can rearrange its controls. While it is null,
        /// CreateContextMenu builds no docking menu.
        /// </summary>
        public    MethodInvoker   ArrangeControls = null;

        /// <summary>
        /// Thickness of the title bar in pixels, its height in Top and Bottom styles and its width
        /// in Left and Right styles.
        /// </summary>
        private static int constTitleBarSize  = 30;
        /// <summary>
        /// Height of PanelLabel, which sits above DDPanel in the Left and Right styles.
        /// </summary>
        private static int constTitlePanelSize= 25;


        public  int     TitleBarSize  { 
            get { 
                // Returns the constant, not TitleBar's current size.
                return constTitleBarSize; 
            }
        }

        public override string Text
        {
            get { return TitleBar.Text; }
            set {
                TitleBar.Text = value;
                PanelLabel.Text = value;
                // Also retitles the floating form so the caption follows while undocked.
                if( m_frmNewContainer != null ){
                    m_frmNewContainer.Text = value;
                }
            }
        }

        public  bool    Checked{
            get { return TitleBar.Checked; }
            set { 
                // Stores the inverse of the requested value, so that the toggle in OnTitleBarClick
                // lands on the requested state and also applies the matching layout and raises
                // CheckedChanged. If a resize from the bar is pending (m_bPostSizing),
                // OnTitleBarClick skips its toggle, so the value is stored as given.
                TitleBar.Checked = m_bPostSizing ? value : ! value;
                OnTitleBarClick( null, new MouseEventArgs(MouseButtons.Left, 1, 0,0,0 ));
                // The click layout has no case for these styles: SetSize places DDPanel below the title bar.
                if( TitleBar.Style == DropDownPanelStyle.Horizontal || TitleBar.Style == DropDownPanelStyle.Normal )
                    SetSize( Size );
            }
        }

        public  Font    FontHeading {
            get { return TitleBar.Font; }
            set { TitleBar.Font = value; PanelLabel.Font = value; }
        }

        /// <summary>
        /// Exposes DDPanel so callers can add content. While undocked this panel lives inside the
        /// floating form.
        /// </summary>
        public  Panel   Panel   { 
            get { return DDPanel;	} 
        }

        public bool AllowUndock {
            get{ return m_bAllowUndock;}
            set{ 
                // The test prevents double subscription: the constructor already adds
                // OnDDMouseMove once, and the default here is true.
                if( m_bAllowUndock != value ){
                    m_bAllowUndock = value;
                    if( m_bAllowUndock )
                        TitleBar.MouseMove += new MouseEventHandler( OnDDMouseMove );
                    else
                        TitleBar.MouseMove -= new MouseEventHandler( OnDDMouseMove );
                }
            }
        }

        public bool IsUndocked
        {
            get { return m_frmNewContainer != null; }
            set {
                // Undocking through this setter places the form over the control's current screen
                // position. Its Tag offset of (0,0) means a later right drag positions the form's
                // corner at the cursor.
                if( m_bAllowUndock & value && m_frmNewContainer == null ){
                    m_frmNewContainer = new Form();
                    m_frmNewContainer.ClientSize = new Size( Width, DDPanel.Height );
                    m_frmNewContainer.Controls.Add( DDPanel );
                    DDPanel.Dock = DockStyle.Fill;
                    m_frmNewContainer.Location   = this.PointToScreen(new Point(0, 0)); 
                    m_frmNewContainer.StartPosition = FormStartPosition.Manual;
                    m_frmNewContainer.Tag        = new Point(0,0); 
                    m_frmNewContainer.Text       = TitleBar.Text;
                    m_frmNewContainer.FormClosing  += new FormClosingEventHandler( OnUnDockedPanelClosing );
					m_frmNewContainer.Show( FindForm() );
                    // The docked control is hidden through base.Visible, so m_bVisible still holds
                    // what the caller asked for and is restored on re-dock.
                    base.Visible                 = false;
                    if( PanelResized != null ) 
                        PanelResized( this, new EventArgs() );
                        
                    this.OnDockChanged( new EventArgs() );
                }
                else if( m_frmNewContainer != null && !value ){
                    Form frmContainer = m_frmNewContainer;
                    // Close raises FormClosing, so OnUnDockedPanelClosing moves DDPanel back into
                    // this control and nulls the field before the form is disposed on the next
                    // line. DDPanel is no longer a child of the form at that point, so it is not
                    // disposed with it.
                    frmContainer.Close();
					frmContainer.Dispose();
                    m_frmNewContainer = null;
                }
            }
        }

        public Rectangle    UndockPosition {
            // Gives an empty rectangle while docked. The setter is ignored while docked.
            get { return (m_frmNewContainer != null) ? m_frmNewContainer.Bounds : new Rectangle( 0,0,0,0 ); }
            set {
                if( m_frmNewContainer != null && value != m_frmNewContainer.Bounds ){
                    m_frmNewContainer.SetBounds( value.Left, value.Top, value.Width, value.Height );
                }
            }
        }

        /// <summary>
        /// Declared without override, so it hides Control.Visible: code that reaches this control
        /// through a Control reference uses base visibility, not this logic.
        /// </summary>
        public bool Visible
        {
            get { return m_bVisible; }
            set 
            { 
                m_bVisible = value;
                if( m_frmNewContainer != null )
                {
                    // Invoke marshals the change onto the form's UI thread when called from
                    // another thread. Exceptions inside the marshalled call are traced rather than
                    // thrown back.
                    if( m_frmNewContainer.InvokeRequired )
                        m_frmNewContainer.Invoke(new Action(() => 
                        {
                            try
                            {
                                m_frmNewContainer.Visible = value; 
                            }
                            catch(Exception ex)
                            {
                                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
                            }
                        }));   
                    else
                        m_frmNewContainer.Visible = value; 
                }
                else
                    base.Visible = value; 
            }
        }

        /// <summary>
        /// The strip is kept only in m_strip; the base setter is not called.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip 
        { 
            get { return m_strip; 
            }
            set 
            { 
                m_strip = value; 
            }
        }

        public bool Resizable
        {
            get { return m_bResizable; }
            set { 
                if ( m_bResizable != value )
                {
                    m_bResizable = value;
                    // Only the handler for the current style is removed or added. Style keeps this
                    // pairing when it swaps handlers.
                    if (!m_bResizable)
                    {
                        switch (TitleBar.Style)
                        {
                            case DropDownPanelStyle.Top:
                                this.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                                TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                                DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                                PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                                break;

                            case DropDownPanelStyle.Bottom:
                                this.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                                TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                                DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                                PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                                break;

                            case DropDownPanelStyle.Left:
                                this.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                                TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                                DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                                PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                                break;

                            case DropDownPanelStyle.Right:
                                this.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                                TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                                DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                                PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                                break;


                        }
                    }
                    else
                    {
                        switch (TitleBar.Style)
                        {
                            case DropDownPanelStyle.Top:
                                this.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                break;

                            case DropDownPanelStyle.Bottom:
                                this.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                break;

                            case DropDownPanelStyle.Left:
                                this.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                break;

                            case DropDownPanelStyle.Right:
                                this.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                break;

                        }
                    }
                }
            }
        }
        
        public virtual DropDownPanelStyle Style
        {
            get { return TitleBar.Style; }
            set {
                if ( TitleBar.Style != value )
                {
                    // Unhooks the old style's resize handler on all four controls. Removing a
                    // handler that was never added has no effect, so this runs whether Resizable
                    // is true or not. A new delegate matches the subscribed one because delegates
                    // compare by target and method.
                    switch (this.TitleBar.Style)
                    {    
                        case DropDownPanelStyle.Top:
                            this.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                            TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                            DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                            PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveTopStyle);
                            break;

                        case DropDownPanelStyle.Bottom:
                            this.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                            TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                            DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                            PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveBottomStyle);
                            break;

                        case DropDownPanelStyle.Left:
                            this.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                            TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                            DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                            PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveLeftStyle);
                            break;

                        case DropDownPanelStyle.Right:
                            this.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                            TitleBar.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                            DDPanel.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                            PanelLabel.MouseMove -= new MouseEventHandler(OnMouseMoveRightStyle);
                            break;
                    }

                    TitleBar.Style = value;
                    switch (TitleBar.Style)
                    {
                        case DropDownPanelStyle.Top:
                            TitleBar.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                            // With Height 150 and the panel open, the bar sits at y 120 and
                            // DDPanel spans 0 to 121. DDPanel is one pixel taller than the space
                            // above the bar so the two overlap by a pixel.
                            TitleBar.Bounds = new Rectangle(0, (Checked) ? this.Height - constTitleBarSize : 0, this.Width, constTitleBarSize);
                            DDPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                            DDPanel.Location = new Point(0, 0);
                            DDPanel.Size = new Size(this.Width, this.Height - TitleBar.Height + 1);
                            PanelLabel.Visible = false;

                            if (m_bResizable)
                            {
                                this.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveTopStyle);                                
                            }
                            break;

                        case DropDownPanelStyle.Bottom:
                            TitleBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                            TitleBar.Bounds = new Rectangle(0, 0, this.Width, constTitleBarSize);
                            DDPanel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right); 
                            // Here the bar is at the top and DDPanel starts at 29, one pixel under
                            // the bar's bottom edge.
                            DDPanel.Location = new Point(0, TitleBar.Height - 1);
                            DDPanel.Size = new Size(this.Width, this.Height - TitleBar.Height + 1);
                            PanelLabel.Visible = false;

                            if (m_bResizable)
                            {
                                this.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveBottomStyle);                                
                            }
                            break;

                        case DropDownPanelStyle.Left:
                            TitleBar.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
                            // Left style puts the bar on the right edge when open, full height.
                            // The content sits beside it and PanelLabel occupies the top 25 pixels
                            // above DDPanel.
                            TitleBar.Bounds = new Rectangle((Checked) ? this.Width - constTitleBarSize : 0, 0, constTitleBarSize, this.Height);
                                DDPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
                            DDPanel.Location = new Point(0, constTitlePanelSize);
                            DDPanel.Size = new Size(this.Width - constTitleBarSize + 1, this.Height - constTitlePanelSize);
                            PanelLabel.Visible = true;
                            PanelLabel.Location = new Point(0, 0);
                            PanelLabel.Size = new Size(this.Width - constTitleBarSize + 1, constTitlePanelSize);

                            if (m_bResizable)
                            {
                                this.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveLeftStyle);
                            }
                            break;

                        case DropDownPanelStyle.Right:
                            TitleBar.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
                            TitleBar.Bounds = new Rectangle(0, 0, constTitleBarSize, this.Height);
                                DDPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
                            // Right style puts the bar at x 0, with DDPanel and PanelLabel
                            // starting one pixel inside its right edge at 29.
                            DDPanel.Location = new Point(TitleBar.Width - 1, constTitlePanelSize);
                            DDPanel.Size = new Size(this.Width - constTitleBarSize + 1, this.Height - constTitlePanelSize);
                            PanelLabel.Visible = true;
                            PanelLabel.Location = new Point(TitleBar.Width - 1, 0);
                            PanelLabel.Size = new Size(this.Width - constTitleBarSize + 1, constTitlePanelSize);

                            if (m_bResizable)
                            {
                                this.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                TitleBar.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                DDPanel.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                                PanelLabel.MouseMove += new MouseEventHandler(OnMouseMoveRightStyle);
                            }
                            break;
                    }
                }
            }
        }

        public  Object[] TitleBarAdditionalFields {
            get { return TitleBar.AdditionalFields; }
            set { TitleBar.AdditionalFields = value;    }
        }
        #endregion

        public DropDownPanel()
        {
            try
            {
                InitializeComponent();

                // Every size change goes through SetSize so the children follow the new bounds.
                Resize += new System.EventHandler(OnDropDownPanelResize);

                TitleBar.Checked = false;
                // Starts collapsed to just the title bar.
                Height = TitleBar.Height;

                TitleBar.MouseClick += new MouseEventHandler(OnTitleBarClick);
                MouseDown           += new MouseEventHandler( OnDDMouseDown );
                TitleBar.MouseDown  += new MouseEventHandler(OnDDMouseDown);
                DDPanel.MouseDown   += new MouseEventHandler(OnDDMouseDown);
                PanelLabel.MouseDown += new MouseEventHandler(OnDDMouseDown);

                // Starts with the Top-style resize handler. From here on, Style and Resizable add
                // and remove the per-style handlers.
                MouseMove           += new MouseEventHandler(OnMouseMoveTopStyle);
                TitleBar.MouseMove  += new MouseEventHandler(OnMouseMoveTopStyle);
                DDPanel.MouseMove   += new MouseEventHandler(OnMouseMoveTopStyle);
                PanelLabel.MouseMove   += new MouseEventHandler(OnMouseMoveTopStyle);
                // Undock dragging is handled only on the title bar. AllowUndock adds and removes
                // this same handler.
                TitleBar.MouseMove  += new MouseEventHandler(OnDDMouseMove);

                MouseUp             += new MouseEventHandler(OnDDMouseUp);
                TitleBar.MouseUp    += new MouseEventHandler(OnDDMouseUp);
                DDPanel.MouseUp     += new MouseEventHandler(OnDDMouseUp);
                PanelLabel.MouseUp     += new MouseEventHandler(OnDDMouseUp);

                TitleBar.ToolFieldSelect += new ToolFieldSelectHandler(OnToolFieldSelect);
            }
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        void OnDropDownPanelResize(object sender, EventArgs e)
        {
            // SetSize changes Width and Height, which would raise Resize again. Unhooking for the
            // duration stops it re-entering itself.
            Resize -= new EventHandler(OnDropDownPanelResize);
            SetSize(this.Size);
            Resize += new EventHandler(OnDropDownPanelResize);
        }

        private void OnToolFieldSelect(object sender, string sToolClass)
        {
            if (ToolFieldSelect != null)
                ToolFieldSelect(this, sToolClass);
        }
        #region Mouse Drag Operations
		private void OnDDMouseDown( object sender, MouseEventArgs e)
        {
            try
            {
                var iY = e.Y;
                var iX = e.X;

                // Converts the press to this control's client coordinates. Only the child not at
                // the origin needs an offset: DDPanel in Bottom and Right styles, and TitleBar in
                // Top and Left styles.
                if (sender == DDPanel)
                {
                    if (TitleBar.Style == DropDownPanelStyle.Bottom || TitleBar.Style == DropDownPanelStyle.Right)
                    {
                        iX += DDPanel.Left;
                        iY += DDPanel.Top;
                    }
                }
                else if (sender == TitleBar)
                {
                    if (TitleBar.Style == DropDownPanelStyle.Top || TitleBar.Style == DropDownPanelStyle.Left )
                    {
                        iX += TitleBar.Left;
                        iY += TitleBar.Top;
                    }
                }
                    
                // Track whether we are On/Off an the edge of the expanded panel.
				switch( TitleBar.Style )
				{
					case DropDownPanelStyle.Top:    
						// Top style grabs the bottom three pixels. With Height 150, y 147 to 149
						// counts as the edge. Bottom grabs y 0 to 2, Left the right three pixels,
						// and Right x 0 to 2.
						m_bGrabEdge = (iY > (Height-4));    	//bottom edge
						m_bSizePanel = (e.Button == MouseButtons.Left && TitleBar.Checked && m_bGrabEdge);
						break;

					case DropDownPanelStyle.Bottom:
                        m_bGrabEdge = ((iY >= 0) && (iY < 3));	// top edge
                        m_bSizePanel = (e.Button == MouseButtons.Left && TitleBar.Checked && m_bGrabEdge);
                        break;

                    case DropDownPanelStyle.Left:
                        m_bGrabEdge = (iX > (Width - 4));	    // right edge
                        m_bSizePanel = (e.Button == MouseButtons.Left && TitleBar.Checked && m_bGrabEdge);
                        break;

                    case DropDownPanelStyle.Right:
                        m_bGrabEdge = ((iX >= 0) && (iX < 3));	// left edge
                        m_bSizePanel = (e.Button == MouseButtons.Left && TitleBar.Checked && m_bGrabEdge);
                        break;
                }

                // Marks a resize that started on the title bar, so the click that follows the
                // release does not toggle the panel.
                m_bPostSizing = m_bSizePanel && sender == TitleBar;
				// A right press on the bar that is not an edge grab may become an undock drag once
				// OnDDMouseMove sees enough movement.
				m_bDragOp     = (!m_bSizePanel && sender == TitleBar && e.Button == MouseButtons.Right );
				m_iPrevX 	= iX;
				m_iPrevY   	= iY;
                m_ptDragPrev = new Point(iX, iY );
                m_ptMouseDown = new Point(iX, iY);

                // A fresh docking menu is attached on each right press so it reflects the current
                // style and dock state. CreateContextMenu may return null, which leaves the bar
                // without a menu. A left press removes the menu.
                if (e.Button == MouseButtons.Right)
                    TitleBar.ContextMenuStrip = CreateContextMenu();
                else
                    TitleBar.ContextMenuStrip = null;

			}
			catch(Exception ex)
			{
				Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
			}
		}

        protected virtual ContextMenuStrip CreateContextMenu()
        {
            ContextMenuStrip strip = null;
            
            // No menu is offered while undocked or when no host callback exists to rearrange
            // controls.
            if (ArrangeControls != null && (m_frmNewContainer == null))
            {
                strip = new ContextMenuStrip();

                strip.Items.Add( Localization.EnumString( DropDownPanelStyle.Left   ), null, new EventHandler(OnDockLeft));
                strip.Items.Add( Localization.EnumString( DropDownPanelStyle.Right  ), null, new EventHandler(OnDockRight));
                strip.Items.Add( Localization.EnumString( DropDownPanelStyle.Top    ), null, new EventHandler(OnDockTop));
                strip.Items.Add( Localization.EnumString( DropDownPanelStyle.Bottom ), null, new EventHandler(OnDockBottom));

                // Item indexes follow the Add order above: Left, Right, Top, Bottom. The entry for
                // the current style is disabled.
                strip.Items[0].Enabled = (TitleBar.Style != DropDownPanelStyle.Left);
                strip.Items[1].Enabled = (TitleBar.Style != DropDownPanelStyle.Right);
                strip.Items[2].Enabled = (TitleBar.Style != DropDownPanelStyle.Top);
                strip.Items[3].Enabled = (TitleBar.Style != DropDownPanelStyle.Bottom);
            }

            return strip;
        }

        public void ApplyDock( DropDownPanelStyle style )
        {
			// Styles other than the four dock sides are ignored.
			switch( style )
			{
			case DropDownPanelStyle.Top:
                OnDockTop(this, new EventArgs());
				break;

			case DropDownPanelStyle.Bottom:
                OnDockBottom(this, new EventArgs());
				break;

			case DropDownPanelStyle.Left:
                OnDockLeft(this, new EventArgs());
				break;

			case DropDownPanelStyle.Right:
                OnDockRight(this, new EventArgs());
				break;
			}
        }

        protected void OnDockLeft( object sender, EventArgs e)
        {
            try
            {
                TitleBar.NoRefresh = true;
                // Carries the open panel's extent onto the new axis. Moving from Top with
                // DDPanel.Height 121 gives a 121-pixel width, so an open panel becomes 30 + 121 -
                // 1 = 150 wide.
                var iDisplacement = (TitleBar.Style == DropDownPanelStyle.Top || TitleBar.Style == DropDownPanelStyle.Bottom) ? DDPanel.Height : DDPanel.Width;
                SuspendLayout();
                // Size is set while the old style is still in force. The Style assignment below
                // then repositions the children for Left.
                Size = new Size((Checked) ? TitleBarSize + iDisplacement - 1 : TitleBarSize, Height);

                Style				= DropDownPanelStyle.Left;
                Anchor				= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                // Overrides the DDPanel size that the Style setter just computed, giving the
                // carried-over width and the full control height.
                DDPanel.Size	= new Size( iDisplacement, Height );
                DDPanel.Left	= 0;

                // The host callback runs before layout resumes, so its changes are applied in the
                // same layout pass.
                if (ArrangeControls != null)
                    ArrangeControls();

                PerformLayout();
                ResumeLayout();
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            finally
            {
                // Refresh is suppressed for the whole re-dock and done once here, unless DDPanel
                // sits in the floating form.
                TitleBar.NoRefresh = false;
                if( !IsUndocked )DDPanel.Refresh();
            }
        }

        protected void OnDockRight( object sender, EventArgs e)
        {
            try
            {
                TitleBar.NoRefresh = true;
                // Unlike OnDockLeft, this does not suspend layout.
                var iDisplacement = (TitleBar.Style == DropDownPanelStyle.Top || TitleBar.Style == DropDownPanelStyle.Bottom) ? DDPanel.Height : DDPanel.Width;

                Style = DropDownPanelStyle.Right;
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
                DDPanel.Size = new Size(iDisplacement, Height);

                if (!Checked)
                {
                    Size = new Size(TitleBarSize, Height);
                    // When collapsed, DDPanel is parked so that its right edge ends at x 29. With
                    // a displacement of 121, Left becomes -92, and -92 + 121 = 29.
                    DDPanel.Left = (iDisplacement - (TitleBarSize - 1)) * -1;
                }
                else
                {
                    Size = new Size(TitleBarSize + iDisplacement - 1, Height);
                    DDPanel.Left = TitleBarSize - 1;
                }

                if (ArrangeControls != null)
                    ArrangeControls();

                // The finally block still runs after this return and restores refreshing.
                return;
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            finally
            {
                TitleBar.NoRefresh = false;
                if( !IsUndocked )DDPanel.Refresh();
            }
        }


        protected void OnDockTop( object sender, EventArgs e)
        {
            try
            {
                TitleBar.NoRefresh = true;
                // The axis swap is mirrored for Top: a panel coming from Left or Right hands its
                // width over as the new height.
                var iDisplacement = (TitleBar.Style == DropDownPanelStyle.Left || TitleBar.Style == DropDownPanelStyle.Right) ? DDPanel.Width : DDPanel.Height;
                SuspendLayout();
                Size = new Size(Width, (Checked) ? TitleBarSize + iDisplacement - 1 : TitleBarSize);

                Style				= DropDownPanelStyle.Top;
                Anchor				= AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                DDPanel.Size	= new Size( Width, iDisplacement );

                DDPanel.Top		= 0;

                if (ArrangeControls != null)
                    ArrangeControls();
                PerformLayout();
                ResumeLayout();
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            finally
            {
                TitleBar.NoRefresh = false;
                if( !IsUndocked )DDPanel.Refresh();
            }
        }

        protected void OnDockBottom( object sender, EventArgs e)
        {
            try
            {
                TitleBar.NoRefresh = true;
                var iDisplacement = (TitleBar.Style == DropDownPanelStyle.Left || TitleBar.Style == DropDownPanelStyle.Right) ? DDPanel.Width : DDPanel.Height;
                Style = DropDownPanelStyle.Bottom;
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                DDPanel.Size = new Size(Width, iDisplacement);

                if (!Checked)
                {
                    Size = new Size(Width, TitleBarSize);
                    // Collapsed, DDPanel is parked above the bar so its bottom edge ends at y 29,
                    // mirroring OnDockRight.
                    DDPanel.Top = (iDisplacement - (TitleBarSize - 1)) * -1;
                }
                else
                {
                    Size = new Size(Width, TitleBarSize + iDisplacement - 1);
                    DDPanel.Top = TitleBarSize - 1;
                }

                if (Checked)
                    DDPanel.Top = TitleBarSize - 1;

                if (ArrangeControls != null)
                    ArrangeControls();
                return;
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            finally
            {
                TitleBar.NoRefresh = false;
                if( !IsUndocked )DDPanel.Refresh();
            }
        }

		private   void OnUnDockedPanelClosing( object sender, FormClosingEventArgs e)
		{
			try
			{
				// Adding DDPanel to this control's Controls takes it out of the floating form
				// before that form goes away. Dock is reset because it was Fill inside the form.
				Controls.Add( DDPanel );
				DDPanel.Dock   = DockStyle.None;
                base.Visible = m_bVisible;
                // The field is cleared before SetSize so that IsUndocked is false and SetSize lays
                // out DDPanel again.
                m_frmNewContainer = null;
                // Nothing sets e.Cancel, so the form always closes; this handler only restores the
                // docked layout.
                SetSize( this.Size );

                if( PanelResized != null ) 
                    PanelResized( this, new EventArgs() );
                    
                this.OnDockChanged( new EventArgs() );
			}
			catch(Exception ex)
			{
				Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
			}
		}

        private void OnDDMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Only TitleBar raises this handler, so adding the bar's offset gives client
                // coordinates of this control.
                int iX = e.Location.X + TitleBar.Left;
                int iY = e.Location.Y + TitleBar.Top;

                // Stops repeated move events at an unchanged position from doing any work.
                if( iX == m_ptDragPrev.X && iY == m_ptDragPrev.Y )
                    return;

                if( m_bDragOp && e.Button == MouseButtons.Right )
                {
					// Undocking starts only after the cursor has moved at least 4 pixels from the
					// press. A move of (3,3) gives about 4.24 and undocks; a move of (2,3) gives
					// about 3.61 and does not. Whether undocking is allowed at all depends on
					// whether AllowUndock leaves this handler subscribed.
					if( Math.Sqrt(Math.Pow(m_ptMouseDown.X - iX,2) + Math.Pow( m_ptMouseDown.Y - iY,2)) >= 4 )
					{
    					// Make sure our awkward mouse up for context menu doesn't corrupt things.
                        TitleBar.ContextMenuStrip = null;

						// Make the drag stuff relative to the screen coords.
						Point ptPos = PointToScreen( new Point( iX, iY ));

						m_frmNewContainer = new Form();
                        m_frmNewContainer.ClientSize = new Size(Width, DDPanel.Height);
						m_frmNewContainer.Controls.Add( DDPanel );
						DDPanel.Dock = DockStyle.Fill;
						m_frmNewContainer.Location   = this.PointToScreen(new Point(0, 0)); 
						m_frmNewContainer.StartPosition = FormStartPosition.Manual;
						// Stores where the cursor sits inside the new form. With the cursor at
						// screen (500,300) and the form at (420,290), Tag is (80,10), and later
						// moves keep that grip.
						m_frmNewContainer.Tag        = new Point(ptPos.X - m_frmNewContainer.Location.X, ptPos.Y - m_frmNewContainer.Location.Y); 
						m_frmNewContainer.Text       = TitleBar.Text;
						m_frmNewContainer.FormClosing  += new FormClosingEventHandler( OnUnDockedPanelClosing );
						m_frmNewContainer.Show( FindForm() );
						// The drag now moves the form rather than starting another undock.
						m_bDragOp					 = false;
                        base.Visible                 = false;
                        // Cleared so the next left click on the bar toggles normally.
                        m_bPostSizing                = false;
                        if( PanelResized != null ) 
                            PanelResized( this, new EventArgs() );
                            
                        this.OnDockChanged( new EventArgs() );
					}
                }
                else if( m_frmNewContainer != null && e.Button == MouseButtons.Right )
                {
                    // While the right button is held after undocking, the form is moved so the
                    // cursor keeps the offset stored in Tag.
                    Point ptOffset = (Point)(m_frmNewContainer.Tag);
                    m_frmNewContainer.Location   = this.PointToScreen(new Point( iX - ptOffset.X, iY - ptOffset.Y ));
                }
                else
                {
					// Any other move, such as one with the right button released, abandons a
					// pending undock drag.
					m_bDragOp		= false;
                }
                m_ptDragPrev = new Point(iX, iY );
			}
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }    
        
        private void OnMouseMoveTopStyle(object sender, MouseEventArgs e)
        {
            try
            {
                var iY = e.Y;
                if (sender == TitleBar)
                    iY += TitleBar.Top;

                // Shows the vertical sizing cursor over the bottom three pixels of the open panel,
                // and keeps it for the whole drag once sizing has started.
                if (TitleBar.Checked && (m_bSizePanel || iY > (Height - 4)))
                    Cursor = Cursors.SizeNS;
                else
                    Cursor = Cursors.Default;

                // m_bSizePanel is only set when m_bGrabEdge is true, so sizing steps take the
                // first branch below.
                if (e.Button == MouseButtons.Left && m_bSizePanel && iY != m_iPrevY)
                {
                    var iOffset = 0;
                    if (m_bGrabEdge)
                        iOffset = iY - m_iPrevY;
                    else
                        iOffset = m_iPrevY - iY;

                    // The control never shrinks below the bar. From Height 150 with the last y at
                    // 148, moving to 160 gives an offset of 12: Height becomes 162, the bar moves
                    // to y 132 and DDPanel becomes 133 tall.
                    if (Height + iOffset >= TitleBar.Height)
                    {
                        // Setting Height raises Resize and runs SetSize. The lines below then
                        // overwrite DDPanel's height with the one-pixel overlap.
                        Height += iOffset;
                        DDPanel.Visible = (Height > TitleBar.Height);
                        DDPanel.Height	= Height - TitleBar.Height + 1;
                        DDPanel.Top = 0;
                        TitleBar.Top= Height - TitleBar.Height;

                        if (PanelResized != null)
                            PanelResized(this, new EventArgs());

                        m_iPrevY = iY;
                    }
                }
            }
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        private void OnMouseMoveBottomStyle(object sender, MouseEventArgs e)
        {
            try
            {
                // The control's Top moves during this resize, which shifts client coordinates.
                // Screen coordinates give a stable reference instead.
                Point ptScreen = PointToScreen(new Point(e.X, e.Y ));
                if( m_ptScreen.Y == ptScreen.Y )
                    return;

                // Track movement to update appropriately.
                var iOffset  = m_ptScreen.Y - ptScreen.Y;
                // Updated on every move, even without a button held, so the first drag step is
                // measured from the last position seen.
                m_ptScreen = ptScreen;

                var iY = e.Y;
                if (sender == DDPanel)
                    iY += DDPanel.Top;

                if (TitleBar.Checked && (m_bSizePanel || iY < 3))
                    Cursor = Cursors.SizeNS;
                else
                    Cursor = Cursors.Default;

                // Moving the cursor up makes the offset positive. From a last screen y of 400 to
                // 390, the offset is 10: Top drops by 10 and Height grows by 10, so the bottom
                // edge stays put. The strict greater-than keeps the control taller than the bar.
                if (e.Button == MouseButtons.Left && m_bSizePanel && iY != m_iPrevY && (Height + iOffset > TitleBar.Height))
                {
                    Top = Top - iOffset;
                    Height = Height + iOffset;

                    DDPanel.Visible = (Height > TitleBar.Height);
                    DDPanel.Height = Height - TitleBar.Height + 1;
                    DDPanel.Top = TitleBar.Height - 1;

                    m_iPrevY = iY;

                    if (PanelResized != null)
                        PanelResized(this, new EventArgs());
                }
			}
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        private void OnMouseMoveLeftStyle(object sender, MouseEventArgs e)
        {
            try
            {
                var iX = e.X;
                if (sender == TitleBar)
                    iX += TitleBar.Left;

                // Left style is the horizontal mirror of Top: the grab strip is the right three
                // pixels, and the bar moves to stay on the right edge.
                if (TitleBar.Checked && (m_bSizePanel || iX > (Width - 4)))
                    Cursor = Cursors.SizeWE;   //hz
                else
                    Cursor = Cursors.Default;

                if (e.Button == MouseButtons.Left && m_bSizePanel && iX != m_iPrevX)
                {
                    var iOffset = 0;
                    if (m_bGrabEdge)
                        iOffset = iX - m_iPrevX;
                    else
                        iOffset = m_iPrevX - iX;

                    // Width cannot go below the bar's width. PanelLabel is resized along with
                    // DDPanel because both sit beside the bar in this style.
                    if (Width + iOffset >= TitleBar.Width)
                    {
                        Width += iOffset;
                        DDPanel.Visible = (Width > TitleBar.Width);
                        DDPanel.Width	= Width - TitleBar.Width + 1;
                        DDPanel.Left	= 0;
                        PanelLabel.Visible = (Width > TitleBar.Width);
                        PanelLabel.Width = Width - TitleBar.Width + 1;
                        PanelLabel.Left= 0;
                        // Keeps the bar flush with the growing or shrinking right edge.
                        TitleBar.Left   = Width - TitleBar.Width;

                        if (PanelResized != null)
                            PanelResized(this, new EventArgs());

                        m_iPrevX = iX;
                    }
                }
            }
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        private void OnMouseMoveRightStyle(object sender, MouseEventArgs e)
        {
            try
            {
                // Mirror of the Bottom handler for the horizontal axis, working in screen x
                // because Left changes while dragging.
                Point ptScreen = PointToScreen(new Point(e.X, e.Y ));
                if( m_ptScreen.X == ptScreen.X )
                    return;

                // Track movement to update appropriately.
                var iOffset  = m_ptScreen.X - ptScreen.X;
                m_ptScreen = ptScreen;

                var iX = e.X;
                if (sender == DDPanel)
                    iX += DDPanel.Left;

                if (TitleBar.Checked && (m_bSizePanel || iX < 3))
                    Cursor = Cursors.SizeWE;
                else
                    Cursor = Cursors.Default;

                // Moving left makes the offset positive, widening the control leftward while its
                // right edge stays fixed.
                if (e.Button == MouseButtons.Left && m_bSizePanel && iX != m_iPrevX && (Width + iOffset > TitleBar.Width))
                {
                    Left	= Left - iOffset;
                    Width   = Width + iOffset;

                    DDPanel.Visible = (Width > TitleBar.Width);
                    DDPanel.Width	= Width - TitleBar.Width + 1;
                    DDPanel.Left	= TitleBar.Width - 1;
                    PanelLabel.Visible = (Width > TitleBar.Width);
                    PanelLabel.Width = Width - TitleBar.Width + 1;
                    PanelLabel.Left= TitleBar.Width - 1;

                    m_iPrevX = iX;

                    if (PanelResized != null)
                        PanelResized(this, new EventArgs());
                }
			}
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        private void OnDDMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // m_bPostSizing is not cleared here; OnTitleBarClick reads it and resets it.
                m_bSizePanel = m_bDragOp = false;
            }
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }
        #endregion

        /// <summary>
        /// Lays out the children for size sz, but only while the panel is open; a collapsed panel
        /// only gets the refresh at the end. DDPanel is left alone while it floats in its own form.
        /// </summary>
        public void SetSize( Size sz )
        {
            if( this.TitleBar.Checked ){
                switch( TitleBar.Style )
                {
                    case DropDownPanelStyle.Top:
                        Width  = sz.Width;
                        if( !IsUndocked )
                        {
                            DDPanel.Width = sz.Width;
                            // Unlike the Style setter, this height leaves no one-pixel overlap
                            // with the bar.
                            DDPanel.Height = sz.Height - TitleBar.Height;
                            DDPanel.Top = 0;
                        }
                        if( TitleBar.Checked )
                        {
                            TitleBar.Top = sz.Height - TitleBar.Height;
                            Height = sz.Height;
                        }
                        break;

                    case DropDownPanelStyle.Bottom:
                        Width  = sz.Width;
                        if( !IsUndocked ){
                            DDPanel.Width = sz.Width;
                            DDPanel.Height = sz.Height - TitleBar.Height;
                            DDPanel.Top = TitleBar.Height - 1;
                        }

                        if( TitleBar.Checked ){
                            TitleBar.Top = 0;
                            Height = sz.Height;
                        }
                        break;

                    case DropDownPanelStyle.Left:
                        Height = sz.Height;
                        if( !IsUndocked ){
                            // In Left and Right styles the 25-pixel PanelLabel sits above DDPanel,
                            // so DDPanel gets the remaining height.
                            DDPanel.Height = sz.Height - constTitlePanelSize;
                            DDPanel.Width = sz.Width - TitleBar.Width;
                            DDPanel.Left = 0;
                        }
                        PanelLabel.Width = sz.Width - TitleBar.Width;
                        PanelLabel.Left = 0;
                        if( TitleBar.Checked )
                        {
                            TitleBar.Left = sz.Width - TitleBar.Width;
                            Width = sz.Width;
                        }
                        break;                        


                    case DropDownPanelStyle.Right:
                        Height = sz.Height;
                        if( !IsUndocked ){
                            DDPanel.Height = sz.Height - constTitlePanelSize;
                            DDPanel.Width = sz.Width - TitleBar.Width;
                            DDPanel.Left = TitleBar.Width - 1;
                        }
                        PanelLabel.Width = sz.Width - TitleBar.Width;
                        PanelLabel.Left = TitleBar.Width - 1;
                        if( TitleBar.Checked ){
                            TitleBar.Left = 0;
                            Width = sz.Width;
                        }
                        break;                        

                    default:
                        // Horizontal and Normal: the title bar stays at the top, mostly under
                        // PanelLabel, and DDPanel fills the rest of the control below it.
                        TitleBar.Top = 0;
                        if( !IsUndocked ){
                            DDPanel.Bounds = new Rectangle( 0, TitleBar.Height, sz.Width, sz.Height - TitleBar.Height );
                        }
                        break;
                }
            }

            // Re-dock handlers set NoRefresh, which suppresses this repaint until they finish.
            if( !IsUndocked && !TitleBar.NoRefresh ){
                DDPanel.Refresh();
            }
        }

        private void OnTitleBarClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Ignores right clicks, clicks while hidden through Visible, and the release that
                // ends a resize started on the bar.
                if (!m_bPostSizing && e.Button == MouseButtons.Left && Visible)
                {
                    TitleBar.Checked = !TitleBar.Checked;

                    if (TitleBar.Checked)
                    {
                        switch (TitleBar.Style)
                        {
                            case DropDownPanelStyle.Top:
                                // Opening sizes the control to the bar plus DDPanel when it is
                                // visible. With a 121-pixel DDPanel, Height becomes 151 and the
                                // bar moves to y 121.
                                Height = TitleBar.Height + (DDPanel.Visible ? DDPanel.Height : 0);
                                DDPanel.Top = 0;
                                TitleBar.Top = Height - TitleBar.Height;
                                break;

                            case DropDownPanelStyle.Bottom:
                                Height = TitleBar.Height + (DDPanel.Visible ? DDPanel.Height : 0);
                                DDPanel.Top = TitleBar.Height - 1;
                                TitleBar.Top = 0;
                                break;

                            case DropDownPanelStyle.Left:
                                // Left and Right subtract one pixel for the overlap. A 121-wide
                                // DDPanel gives a Width of 150, and the bar moves to x 120.
                                Width = TitleBar.Width + (DDPanel.Visible ? DDPanel.Width-1 : 0);
                                DDPanel.Left = 0;

                                PanelLabel.Left = 0;

                                TitleBar.Left = Width - TitleBar.Width;
                                break;

                            case DropDownPanelStyle.Right:
                                Width = TitleBar.Width + (DDPanel.Visible ? DDPanel.Width - 1 : 0);
                                DDPanel.Left = TitleBar.Width - 1;

                                PanelLabel.Left = TitleBar.Width - 1;
                                TitleBar.Left = 0;
                                break;
                        }
                    }
                    else
                    {
                        // Closing shrinks the control to the bar's thickness along the style's
                        // axis and moves the bar to the origin. DDPanel keeps its size, so the
                        // next open restores the same extent.
                        if (TitleBar.Style == DropDownPanelStyle.Top || TitleBar.Style == DropDownPanelStyle.Bottom)
                            Height = TitleBar.Height;
                        else
                            Width = TitleBar.Width;

                        TitleBar.Left = TitleBar.Top = 0;
                    }
                    if (CheckedChanged != null)
                        CheckedChanged(this, new EventArgs());
                }

                // Reset on every click so a pending resize suppresses only one toggle.
                m_bPostSizing = false;
            }
            catch(Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            // Still undocked at disposal: DDPanel belongs to the floating form, not to this
            // control.
            if( m_frmNewContainer != null )
            {
                // Unhooking first stops Close from running OnUnDockedPanelClosing and re-parenting
                // DDPanel into a control that is being disposed.
                m_frmNewContainer.FormClosing  -= new FormClosingEventHandler( OnUnDockedPanelClosing );
                m_frmNewContainer.Close();

                m_frmNewContainer.Dispose();
                // DDPanel is disposed here because it is not in this control's Controls, so
                // base.Dispose would not reach it.
                DDPanel.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Controls earlier in the Controls collection sit higher in z-order. InitializeComponent
        /// adds PanelLabel, then TitleBar, then DDPanel, so the label and bar draw over DDPanel
        /// where they overlap.
        /// </summary>
        protected System.Windows.Forms.Label PanelLabel;
        protected Panel DDPanel;
        private TitleBarPanel TitleBar;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.PanelLabel = new System.Windows.Forms.Label();
            this.DDPanel = new System.Windows.Forms.Panel();
            this.TitleBar = new TitleBarPanel();
            this.SuspendLayout();
            // 
            // PanelLabel
            // 
            this.PanelLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.PanelLabel.BackColor = System.Drawing.Color.Black;
            this.PanelLabel.ForeColor = System.Drawing.Color.White;
            this.PanelLabel.Location = new System.Drawing.Point(0, 0);
            this.PanelLabel.Name = "PanelLabel";
            this.PanelLabel.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.PanelLabel.Size = new System.Drawing.Size(622, DropDownPanel.constTitlePanelSize);
            this.PanelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DDPanel
            // 
            this.DDPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DDPanel.Location = new System.Drawing.Point(0, DropDownPanel.constTitlePanelSize);
            this.DDPanel.Name = "DropDownPanel";
            this.DDPanel.Size = new System.Drawing.Size(622, 125 - DropDownPanel.constTitleBarSize);
            this.DDPanel.TabIndex = 1;
            // 
            // TitleBar
            // 
            this.TitleBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TitleBar.Location = new System.Drawing.Point(0, 0);
            this.TitleBar.Name = "TitleBar";
            this.TitleBar.Checked = false;
            this.TitleBar.Size = new System.Drawing.Size(622, DropDownPanel.constTitleBarSize);
            this.TitleBar.TabIndex = 2;
            this.TitleBar.Text = "panel1";
            // 
            // DropDownPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.PanelLabel);
            this.Controls.Add(this.TitleBar);
            this.Controls.Add(this.DDPanel);
            this.Name = "DropDownPanel";
            this.Size = new System.Drawing.Size(622, 150);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
