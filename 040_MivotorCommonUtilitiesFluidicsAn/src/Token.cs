namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System;
  
  /// <summary>
  /// Implements a firmware token consisting of prefix and tokenname.
  /// </summary>
  public class Token
  {
    /// <summary>
    /// Holds the tokens prefix
    /// </summary>
    private string m_Prefix;

    /// <summary>
    /// Holds the tokens name.
    /// </summary>
    private string m_Name;

    /// <summary>
    /// Initializes a new instance of the <see cref="Token"/> class.
    /// </summary>
    public Token()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Token"/> class.
    /// </summary>
    /// <param name="prefix">The tokens prefix.</param>
    /// <param name="name">The tokens name.</param>
    public Token(string prefix, string name)
    {
      // Only the prefix is required; the name may be null. The parameterless constructor leaves
      // both null, to be set through the internal setters.
      if (prefix == null)
      {
        throw new ArgumentNullException("prefix");
      }
      
      m_Prefix = prefix;
      m_Name = name;
    }

    /// <summary>
    /// Gets the tokens prefix.
    /// </summary>
    /// <value>The tokens prefix.</value>
    public string Prefix
    {
      get
      {
        return m_Prefix;
      }

      internal set
      {
        m_Prefix = value;
      }
    }

    /// <summary>
    /// Gets the tokens name.
    /// </summary>
    /// <value>The tokens name.</value>
    public string Name
    {
      get
      {
        return m_Name;
      }

      internal set
      {
        m_Name = value;
      }
    }
  }
}
