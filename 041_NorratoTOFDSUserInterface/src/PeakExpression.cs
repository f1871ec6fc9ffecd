using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Norrato.TOFDS.UserInterface
{
  /// <summary>
  /// Drawing settings kept per expression. PeakExpression's Palette, UseCurrentPalette and Shape
  /// read and write this object, so replacing DrawingProperties changes all three at once. Writing
  /// these public fields directly raises no PropertyChanged.
  /// </summary>
  public class PeakDrawingProperties
  {
    public GradientPalette Palette = null;
    public bool UseCurrentPalette = true;
    public PeakMarkerShape Shape = PeakMarkerShape.Cone;
  }
  /// <summary>
  /// Storage Class for Expressions allows an expression to be stored as a series of parameter and
  /// simple parameter operators
  /// </summary>
  public class PeakExpression : INotifyPropertyChanged
  {
    /// <summary>
    /// 0 marks an expression not yet saved; Save gives any GroupId of 0 or less the lowest free id.
    /// </summary>
    private int _groupId = 0;
    private String _compoundGroup = String.Empty;
    private String _expression = String.Empty;
    private PeakDrawingProperties _drawingProperties = new PeakDrawingProperties();
    private Norrato.TOFDS.GlobalObject.PeakGrouping _groupType = 
      Norrato.TOFDS.GlobalObject.PeakGrouping.simpleExpresssion;

    #region Public Variables
    /// <summary>
    /// Unlike most properties here, setting GroupId or GroupType raises no PropertyChanged.
    /// </summary>
    public int GroupId
    {
      get { return _groupId; }
      set
      {
        _groupId = value;
      }
    }
    /// <summary>
    /// The name of the compound group
    /// </summary>
    public String CompoundGroupName
    {
      get { return _compoundGroup; }
      set
      {
        _compoundGroup = value;
        // The notification name is "CompoundGroup"; listeners have to watch for that name.
        OnPropertyChanged("CompoundGroup");
      }
    }
    /// <summary>
    /// The expression string
    /// </summary>
    public String Expression
    {
      get { return _expression; }
      set
      {
        _expression = value;
        OnPropertyChanged("Expression");
      }
    }
    public PeakDrawingProperties DrawingProperties
    {
      get { return _drawingProperties; }
      set
      {
        _drawingProperties = value;
        OnPropertyChanged("DrawingProperties");
      }
    }
    public bool UseCurrentPalette
    {
      get { return _drawingProperties.UseCurrentPalette; }
      set
      {
        _drawingProperties.UseCurrentPalette = value;
        OnPropertyChanged("UseCurrentPalette");
      }
    }
    public GradientPalette Palette
    {
      get { return _drawingProperties.Palette; }
      set
      {
        _drawingProperties.Palette = value;
        OnPropertyChanged("Palette");
      }
    }
    public PeakMarkerShape Shape
    {
      get { return _drawingProperties.Shape; }
      set
      {
        _drawingProperties.Shape = value;
        OnPropertyChanged("Shape");
      }
    }
    public Norrato.TOFDS.GlobalObject.PeakGrouping GroupType
    {
      get { return _groupType; }
      set
      {
        _groupType = value;
      }
    }
    #endregion //Public Variables
    #region Event handling
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
    #endregion //Event handling
    #region Public methods
    /// <summary>
    /// Displayable string representation (for ListBox).
    /// </summary>
    /// <returns>The string representation of a peak expression.</returns>
    public override string ToString()
    {
      // A ListBox shows the compound group name.
      return _compoundGroup;
    }
    /// <summary>
    /// Helper method to compare two expressions by name.
    /// </summary>
    /// <param name="a">The first expression to compare.</param>
    /// <param name="b">The right expression to compare</param>
    /// <returns>negative if a less than b, 0 if equal, positive if greater</returns>
    public static int Compare(PeakExpression a, PeakExpression b)
    {
      //check null’s first
      if (a == null && b == null) return 0;
      // Null sorts before any expression, and two nulls compare equal.
      if (a == null) return -1;
      if (b == null) return 1;
      // String.Compare with two arguments is culture-sensitive and case-sensitive, so the list
      // order follows the current culture.
      return String.Compare(a.CompoundGroupName, b.CompoundGroupName);
    }
    #endregion //Public methods
  }
  /// <summary>
  /// LIst of Compund Group Expressions supported (List<PeakExpression> can store multiple items)
  /// These are written to a single file called GCxGCExpression.xml in the application data path.
  /// </summary>
  public class PeakExpressionList
  {
    /// <summary>
    /// Event called when the expression list is changed by the file version being changed
    /// </summary>
    public event EventHandler ExpressionListChanged;

    /// <summary>
    /// Type safe base class to a generic list of PeakExpressions
    /// Implementation is to generate a list of user specified expression
    /// which are used to split peak tables into distinct groups
    /// </summary>
    public List<PeakExpression> ExpressionList
    {
      get { return expressionList; }
    }

    /// <summary>
    /// Static, so there is at most one watcher per process. EnableWatch creates it only once and
    /// only after the file exists.
    /// </summary>
    private static System.IO.FileSystemWatcher m_watch;
    private List<PeakExpression> expressionList = new List<PeakExpression>();
    /// <summary>
    /// Must name the same file as filePath; the watcher filters on this name inside the
    /// AppDataPath("") folder.
    /// </summary>
    private String fileName = "GCxGCExpression.xml";
    private String filePath = Preferences.AppDataPath("GCxGCExpression.xml");
    
    /// <summary>
    /// Private; the single instance is reached through Instance, and its first access loads the
    /// file.
    /// </summary>
    private PeakExpressionList()
    {
      //load the list from the file
      Load();
      //watch it for changes
      EnableWatch();
    }

    private static PeakExpressionList _instance = null;
    public static PeakExpressionList Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new PeakExpressionList();
        }
        return _instance;
      }
    }
    private void EnableWatch()
    {
      // Nothing is watched until the file exists. The change handler calls this again, so a later
      // call can still start watching.
      if (System.IO.File.Exists(filePath) && m_watch == null)
      {
        //watch file only for size, creation time and write changes
        m_watch = new System.IO.FileSystemWatcher(Preferences.AppDataPath(""), fileName);
        // Only Changed is subscribed, so deleting or renaming the file triggers no reload.
        m_watch.NotifyFilter = System.IO.NotifyFilters.Size | System.IO.NotifyFilters.LastWrite | System.IO.NotifyFilters.CreationTime;
        m_watch.Changed += new System.IO.FileSystemEventHandler(OnExpressionFileChanged);
        m_watch.EnableRaisingEvents = true;
      }
    }
    /// <summary>
    /// With no SynchronizingObject set, FileSystemWatcher raises this on a thread-pool thread. Load
    /// and the ExpressionListChanged subscribers then run off the UI thread, and one write can
    /// raise several Changed events.
    /// </summary>
    void OnExpressionFileChanged(object sender, System.IO.FileSystemEventArgs e)
    {
      //load it up
      Load();
      // Handlers receive null event data and must not use it.
      if (ExpressionListChanged != null)
        ExpressionListChanged(this, null);
      //make sure the file is being watched
      EnableWatch();
    }
    /// <summary>
    /// Load file into an array
    /// </summary>
    public void Load()
    {
      List<PeakExpression> loaded = null;
      try
      {
        if (System.IO.File.Exists(filePath))
        {
          // The list is replaced only when the file exists; a missing file keeps the previous
          // contents. If parsing fails after this point, the list stays empty or partly filled.
          loaded = new List<PeakExpression>();
          System.Xml.XmlDocument m_config = new System.Xml.XmlDocument();
          // No external DTDs or entities are fetched while loading.
          m_config.XmlResolver = null;
          m_config.Load(filePath);

          //we've no nodes
          if (m_config.ChildNodes.Count < 1)
            return;

          //get document root
          System.Xml.XmlElement docroot = m_config.DocumentElement;
          if (docroot == null)
            return;

          //get list of expressions, there may be multiple entries in this list
          System.Xml.XmlNodeList myList = docroot.SelectNodes("Expressions");
          // The root element's name is not checked here. Save itself looks for a root named
          // "ExpressionList".
          if (myList.Count < 1)
            return;

          foreach (System.Xml.XmlNode node in myList)
          {
            // Entries without an Id attribute are skipped.
            if (node.Attributes["Id"] != null)
            {
              #region Create PeakExpression object from nodes
              String that_group_id = node.Attributes["Id"].InnerText;
              System.Xml.XmlNode that_group = node.SelectSingleNode("ExpressionName");
              System.Xml.XmlNode that_data = node.SelectSingleNode("Expression");
              System.Xml.XmlNode that_palette = node.SelectSingleNode("Palette");
              System.Xml.XmlNode that_shape = node.SelectSingleNode("Shape");
              System.Xml.XmlNode that_group_type = node.SelectSingleNode("GroupType");
              PeakExpression exp = new PeakExpression();
              if (that_group != null)
                exp.CompoundGroupName = that_group.InnerText;
              if (that_data != null)
                exp.Expression = that_data.InnerText;
              int which_group = 0;
              // A non-numeric Id leaves GroupId at 0, so the next Save of that expression gives it
              // a new id.
              if (Int32.TryParse(that_group_id, out which_group))
              {
                //for safety also check if is an int
                if (!String.IsNullOrEmpty(that_group_id) || 
                  Convert.ToInt32(that_group_id) > 0)
                  exp.GroupId = Convert.ToInt32(that_group_id);
              }
              if (that_palette != null)
              {
                // Only "1" means true and any other value means false. A missing attribute keeps
                // the default of true.
                if (that_palette.Attributes.GetNamedItem("usecurrent") != null)
                  exp.UseCurrentPalette = (that_palette.Attributes.GetNamedItem("usecurrent").Value == "1");
                exp.Palette = new GradientPalette(that_palette);
              }
              if (that_shape != null)
                exp.Shape = (PeakMarkerShape)Convert.ToInt32(that_shape.InnerText);
              if (that_group_type != null)
                exp.GroupType = (Norrato.TOFDS.GlobalObject.PeakGrouping)Convert.ToInt32(that_group_type.InnerText);
              #endregion
              loaded.Add(exp);
            }
          }
          //now re-sort list
          loaded.Sort(PeakExpression.Compare);
        }
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(
          "Invalid expression file.", "TOF-DS",
          System.Windows.Forms.MessageBoxButtons.OK,
          System.Windows.Forms.MessageBoxIcon.Error);
        //if the config file is old (without this section) just ignore
        Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
      }
      finally
      {
        // The new list is filled privately and then published in one reference assignment.
        if (loaded != null)
          expressionList = loaded;
      }
    }
    
    //deletes an expression by name
    public void Delete(String _name)
    {
      //map selection to delete function, to make sure it deletes an actual expression
      PeakExpression pe = ExpressionList.Find(delegate(PeakExpression e)
        {
          // Exact, case-sensitive match, and only the first expression with that name is used.
          // Removal then goes by its GroupId, which drops every entry sharing that id.
          return (e.CompoundGroupName == _name);
        });
      if (pe != null)
        Save(null, pe.GroupId);
    }
    /// <summary>
    /// Delete a peak expression by Id
    /// </summary>
    /// <param name="_id">Id of peak expression to delete</param>
    public void Delete(int _id)
    {
      // Deletion is a Save with no expression.
      Save(null, _id);
    }
    /// <summary>
    /// Delete a peak expression
    /// </summary>
    /// <param name="_peakExpression">PeakExpression object to delete</param>
    public void Delete(PeakExpression _peakExpression)
    {
      if (_peakExpression == null)
        return;
      Save(null, _peakExpression.GroupId);
    }
    /// <summary>
    /// Save the expression to the stored file.
    /// </summary>
    /// <param name="_peakExpression">Expression to save</param>
    public void Save(PeakExpression _peakExpression)
    {
      Save(_peakExpression, 0);
    }
    /// <summary>
    /// Save the expression to the stored file.
    /// </summary>
    /// <param name="_peakExpression">Expression to save</param>
    /// <param name="_editingId">Id of the expression to delete when no expression is given.</param>
    public void Save(PeakExpression _peakExpression, int _editingId)
    {
      try
      {
        // The watcher is paused so this save does not trigger its own reload. The finally block
        // turns it back on even when saving fails.
        if (m_watch != null)
          m_watch.EnableRaisingEvents = false;

        //load current configuration
        System.Xml.XmlDocument m_config = new System.Xml.XmlDocument();
        m_config.XmlResolver = null;
        if (System.IO.File.Exists(filePath))
          m_config.Load(filePath);

        //find the expression list root node
        System.Xml.XmlNode mainNode = m_config.SelectSingleNode("ExpressionList");
        if (mainNode == null)
        {
          // The root is created only when the document has none, for example when the file does
          // not exist yet.
          mainNode = m_config.AppendChild(m_config.CreateElement("ExpressionList"));
        }
        //check group node
        System.Xml.XmlNode groupNode;
        if (_peakExpression == null)
        {
          // The id is an integer, so building the XPath by concatenation needs no quoting.
          if ((groupNode = mainNode.SelectSingleNode("Expressions[@Id = '" +
            _editingId.ToString() + "']")) != null)
          {
            //delete this group
            mainNode.RemoveChild(groupNode);
          }
          //remove from collection
          ExpressionList.RemoveAll(e => e.GroupId == _editingId);
        }
        else
        {
          // When a node with this id exists, its contents are rewritten in place and the in-memory
          // list is not appended to.
          if ((groupNode = mainNode.SelectSingleNode("Expressions[@Id = '" +
            _peakExpression.GroupId.ToString() + "']")) == null)
          {
            //add a new expression
            mainNode.AppendChild(m_config.CreateTextNode("\r\n  "));
            //create node indicating expression group
            groupNode = mainNode.AppendChild(m_config.CreateElement("Expressions"));
            // New entries are wrapped in whitespace text nodes so the saved file stays indented.
            mainNode.AppendChild(m_config.CreateTextNode("\r\n"));
            // The new id is chosen before the expression joins the list, so it cannot collide with
            // itself.
            if (_peakExpression.GroupId <= 0)
            {
              //Give a new Id (GroupId is 0 when it is an unsaved expression).
              _peakExpression.GroupId = this.GetNewGroupId();
            }
            //add expression group to expression list
            ExpressionList.Add(_peakExpression);
          }
          //purge existing child nodes including whitespace
          groupNode.RemoveAll();
          //set name of this group.
          groupNode.Attributes.SetNamedItem(
            m_config.CreateAttribute("Id")).Value =
            _peakExpression.GroupId.ToString();
          //indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("\r\n    "));
          // Children are written as ExpressionName, Expression, optional Palette, Shape,
          // GroupType. Load finds them by name, so the order is not relied on.
          System.Xml.XmlNode that_data;
          that_data = groupNode.AppendChild(m_config.CreateElement("ExpressionName"));
          that_data.AppendChild(m_config.CreateTextNode(_peakExpression.CompoundGroupName));
          //indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("\r\n    "));
          //create expression      
          that_data = groupNode.AppendChild(m_config.CreateElement("Expression"));
          that_data.AppendChild(m_config.CreateTextNode(_peakExpression.Expression));
          //de-indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("\r\n"));

          //create palette
          if (_peakExpression.Palette != null)
          {
            //indent inner nodes after start tag
            groupNode.AppendChild(m_config.CreateTextNode("    "));
            //create node indicating expression group
            that_data = groupNode.AppendChild(m_config.CreateElement("Palette"));
            //set name of this group.
            that_data.Attributes.SetNamedItem(
              m_config.CreateAttribute("usecurrent")).Value =
              _peakExpression.UseCurrentPalette ? "1" : "0";
            //newline after start tag
            that_data.AppendChild(m_config.CreateTextNode("\r\n"));
            // Colour is written as uppercase hex ARGB. The cast to uint keeps an opaque colour
            // from printing a minus sign, since ToArgb returns a negative int when alpha is 0x80
            // or more; opaque red 0xFFFF0000 is written as "FFFF0000".
            foreach (GradientPalette.GradientPaletteStep step in _peakExpression.Palette.Gradient)
            {
              //indent inner nodes after start tag
              that_data.AppendChild(m_config.CreateTextNode("      "));
              //create node indicating expression group
              System.Xml.XmlNode that_node = that_data.AppendChild(m_config.CreateElement("Step"));
              //set name of this group.
              that_node.Attributes.SetNamedItem(
                m_config.CreateAttribute("colour")).Value =
                ((uint)step.StepColour.ToArgb()).ToString("X");
              // Invariant culture keeps "." as the decimal separator on any locale. At most six
              // decimals are kept: 0.5 gives "0.5" and 1/3 gives "0.333333".
              that_node.Attributes.SetNamedItem(
                m_config.CreateAttribute("factor")).Value =
                step.StepFactor.ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
              //newline after start tag
              that_data.AppendChild(m_config.CreateTextNode("\r\n"));
            }
            //indent end tag
            that_data.AppendChild(m_config.CreateTextNode("    "));
            //de-indent inner nodes after start tag
            groupNode.AppendChild(m_config.CreateTextNode("\r\n"));
          }

          //indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("    "));
          //create expression
          that_data = groupNode.AppendChild(m_config.CreateElement("Shape"));
          // The enum is stored as its integer value, which Load reads back with Convert.ToInt32.
          that_data.AppendChild(m_config.CreateTextNode(
            Convert.ToInt32(_peakExpression.Shape).ToString()));
          //de-indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("\r\n"));
          //indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("    "));
          //create expression
          that_data = groupNode.AppendChild(m_config.CreateElement("GroupType"));
          that_data.AppendChild(m_config.CreateTextNode(
            Convert.ToInt32(_peakExpression.GroupType).ToString()));
          //de-indent inner nodes after start tag
          groupNode.AppendChild(m_config.CreateTextNode("\r\n"));
          //indent end tag
          groupNode.AppendChild(m_config.CreateTextNode("  "));
        }

        //now re-sort list
        ExpressionList.Sort(PeakExpression.Compare);

        //then save
        m_config.Save(filePath);
      }
      finally
      {
        // Raised in finally, so listeners are told even when the save throws, and they receive
        // null event data.
        if (ExpressionListChanged != null)
          ExpressionListChanged(this, null);
        if (m_watch != null)
          m_watch.EnableRaisingEvents = true;
      }
    }
    /// <summary>
    /// Extract the first expression or return an empty expression
    /// </summary>
    /// <param name="_groupList">List of groups from the file which are '|' delimited</param>
    /// <returns>The expression defined, or a blank one.</returns>
    public PeakExpression FindFirstorDefault(String _groupList)
    {
      //get first from _groupList
      PeakExpression exp = null;
      // Only the first name is looked up: "A|B" finds "A". Empty segments are dropped, so "|B"
      // finds "B".
      if (_groupList != String.Empty)
      {
        String[] groupArray = _groupList.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        if (groupArray.Count() > 0)
        {
          exp = expressionList.FirstOrDefault(e => groupArray[0] == e.CompoundGroupName);
        }
      }
      if (exp == null)
      {
        // No match gives a fresh, unsaved expression with GroupId 0, never null. That expression
        // is not added to the list.
        return new PeakExpression();
      }
      else
      {
        return exp;
      }
    }
    /// <summary>
    /// Select whether a match exists
    /// </summary>
    /// <param name="predicateCompare"></param>
    /// <returns></returns>
    public bool Contains(Predicate<PeakExpression> predicateCompare)
    {
      if (expressionList.Find(predicateCompare) != null)
        return true;
      return false;
    }
    private int GetNewGroupId()
    {
      //Gets a new group Id that is not already assigned to an existing PeakExpression

      //Start with an Id of 1 and find the first Id that does not already exist.
      int newId = 1;
      // Returns the lowest unused positive id. Among Count ids some value in 1..Count+1 is always
      // free, so the loop stops by then: ids {1,2,4} give 3, and {1,2,3} give 4.
      while (newId <= this.ExpressionList.Count + 1 &&
        this.ExpressionList.Find(pe => pe.GroupId == newId) != null)
        newId++;

      return newId;
    }
  }
}
