/*
 * Reads an XML configuration into named data-type mappings and named SQL statements, then answers
 * lookups against them. The constructor walks the root's child elements once and uses only
 * elements in the configured namespace: datamapping elements fill _mappings and statement elements
 * fill _statements. A statement lists its columns in order, and each column names a mapping that
 * is resolved only when GetDataTypeMappings runs, so a missing mapping shows up then and not at
 * load time. Statements with a repeat section can be expanded into N numbered copies, and
 * GetSql(name, repeat) and GetDataTypeMappings(name, repeats) number those copies the same way,
 * starting at 1, so SQL parameters and mappings line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace LanvaVan.MelnoFen.Lib {

  /// <summary>
  /// Verwaltet die in einer Xml-Datei eingetragenen DBMapping
  /// </summary>
  public class Config
  {
    #region Fields

    private const string _XML_NAMESPACE = "http://lanvavan.de/DBConfig";

    private const string _XML_DATAMAPPING = "datamapping";
    private const string _XML_DATATYPE = "datatype";
    private const string _XML_MAP = "map";

    private const string _XML_STATEMENT = "statement";
    private const string _XML_SQL = "sql";

    private const string _XML_NAME = "name";
    private const string _XML_TYPE = "type";
    private const string _XML_LENGTH = "length";

    private const string _XML_COL = "column";

    private const string _XML_REPEAT = "repeat";
    private const string _XML_DELIMITER = "delimiter";

    /// <summary>
    /// Keyed by the mapping's name attribute; a duplicate name makes Dictionary.Add throw while
    /// loading.
    /// </summary>
    private readonly Dictionary<string, Parameter> _mappings = new Dictionary<string, Parameter>();
    /// <summary>
    /// Keyed by the statement's name attribute; as with _mappings, a duplicate name throws while
    /// loading.
    /// </summary>
    private readonly Dictionary<string, Statement> _statements = new Dictionary<string, Statement>();

    #endregion

    #region ctor

    /// <summary>
    /// Initialisiert ein neues Objekt vom Typ Config aus dem übergebenen Xml-Dokument.
    /// </summary>
    public Config(XmlDocument doc)
    {
      Condition.ArgumentIsNotNull(doc, nameof(doc));

      Init(doc);
    }

    #endregion
    #region Methods

    /// <summary>
    /// Gibt für das spezifizierte Statement die benötigten DataTypes zurück.
    /// </summary>
    public DataTypeMapping[] GetDataTypeMappings(string statementName)
    {
      Condition.ArgumentIsNotNull(statementName, nameof(statementName));
      // Rejects an unknown name before the dictionary lookup, so the caller gets an argument error
      // that names the statement instead of a bare KeyNotFoundException.
      Condition.ArgumentIs(statementName, StatementExists, "Es gibt kein Statement mit der id \"" + statementName + "\"", nameof(statementName));

      var statement = _statements[statementName];
      var result = new DataTypeMapping[statement.Parameter.Count];

      // Each column's slot comes from ColumnPositions, which is the order of its datatype element,
      // so the array follows declaration order whatever order the dictionary enumerates in.
      foreach (var column in statement.Parameter.Keys)
      {
        var mapping = statement.Parameter[column];
        // Mapping references are checked only here, not when the XML is loaded.
        if (!_mappings.ContainsKey(mapping))
        {
          throw new ArgumentException("Fehlerhaftes Statement \"" + statementName + "\": Mapping \"" + mapping + "\" für Spalte \"" + column + "\" nicht definiert", nameof(statementName));
        }

        var columnIndex = statement.ColumnPositions[column];
        var paramter = _mappings[mapping];
        result[columnIndex] = new DataTypeMapping(column, mapping, paramter.Type, paramter.Size);
      }

      return result;
    }

    /// <summary>
    /// Gibt für das spezifizierte Statement die benötigten DataTypes zurück.
    /// D.h. werden die Parameter mehrfach benutzt, müssen die Parameter mehrfach
    /// vorkommen.
    /// </summary>
    public DataTypeMapping[] GetDataTypeMappings(string statementName, int repeats)
    {
      Condition.ArgumentIsNotNull(statementName, nameof(statementName));
      Condition.ArgumentIs(statementName, StatementExists, "Es gibt kein Statement mit der id \"" + statementName + "\"", nameof(statementName));

      var statement = _statements[statementName];
      // Each repetition takes a block of Parameter.Count slots; repeats of 0 gives an empty array.
      var result = new DataTypeMapping[statement.Parameter.Count * repeats];

      for (var i = 1; i <= repeats; i++)
      {
        foreach (var column in statement.Parameter.Keys)
        {
          var mapping = statement.Parameter[column];
          if (!_mappings.ContainsKey(mapping))
          {
            throw new ArgumentException("Fehlerhaftes Statement \"" + statementName + "\": Mapping \"" + mapping + "\" für Spalte \"" + column + "\" nicht definiert", nameof(statementName));
          }

          // Block offset: with columns a and b and repeats 3, column a in round 2 lands at 0 + 2 *
          // 1 = 2, which gives the order a1, b1, a2, b2, a3, b3.
          var columnIndex = statement.ColumnPositions[column] + statement.Parameter.Count * (i - 1);
          var paramter = _mappings[mapping];
          // The suffix starts at 1, matching the number GetRepeat appends to parameter names in
          // the expanded SQL.
          result[columnIndex] = new DataTypeMapping(column + i.ToString(), mapping, paramter.Type, paramter.Size);
        }
      }

      return result;
    }

    /// <summary>
    /// Gibt die Anzahl der wiederholungen aus einem Array bestehend aus paaren Name und Count
    /// repräsentierenden Parametersätze zurück.
    /// </summary>
    public int GetRepeats(string statementName, params object[] parameters)
    {
      // No values means one execution.
      if (parameters.Length == 0)
      {
        return 1;
      }

      // Unlike GetDataTypeMappings, this lookup has no guard, so an unknown name throws
      // KeyNotFoundException.
      var statement = _statements[statementName];
      // The value count must be a whole multiple of the statement's column count: 6 values for 2
      // columns gives 3 repeats, and 5 values throws.
      if (parameters.Length % statement.Parameter.Count != 0 || parameters.Length < statement.Parameter.Count)
      {
        throw new IndexOutOfRangeException("Anzahl der Parameter stimmt nicht.");
      }

      var repeats = parameters.Length / statement.Parameter.Count;

      return repeats;
    }

    /// <summary>
    /// Gibt einen bool-Wert zurück, ob ein Statement wiederholte Ausführungen als
    /// Batchausführung gleichzeitig ausführen kann oder nicht.
    /// </summary>
    public bool RepeatsAsBatch(string statementName)
    {
      // True only for statements that were loaded without a repeat element.
      return _statements[statementName].RepeatsAsBatch;
    }

    /// <summary>
    /// Gibt das spezifizierte Statement ohne sich wiederholende Abschnitte zurück.
    /// </summary>
    public string GetSql(string statementName)
    {
      // The whole sql text as loaded and trimmed, with no numbering applied.
      return _statements[statementName].ToSql();
    }

    /// <summary>
    /// Gibt das spezifizierte Statement mit wiederholten Abschnitten zurück.
    /// </summary>
    public string GetSql(string statementName, int repeat)
    {
      return _statements[statementName].ToSql(repeat);
    }

    /// <summary>
    /// Gibt true zurück, wenn ein Statement mit dieser spezifischen Id existiert.
    /// </summary>
    public bool StatementExists(string statementId)
    {
      return _statements.ContainsKey(statementId);
    }

    private void Analyze(XmlElement element)
    {
      var name = element.LocalName;
      // Elements outside the configured namespace are skipped, and so are elements of that
      // namespace with any other local name.
      if (!element.NamespaceURI.Equals(_XML_NAMESPACE))
      {
        return;
      }

      switch (name)
      {
        case _XML_DATAMAPPING:
          AnalyzeDataMapping(element);
          break;

        case _XML_STATEMENT:
          AnalyzeStatement(element);
          break;
      }
    }

    private void AnalyzeDataMapping(XmlElement xmlMapping)
    {
      var name = xmlMapping.GetAttribute(_XML_NAME);
      var type = xmlMapping.GetAttribute(_XML_TYPE);
      // int.Parse throws when the length attribute is absent, because GetAttribute then returns an
      // empty string.
      var length = int.Parse(xmlMapping.GetAttribute(_XML_LENGTH));

      var param = new Parameter(name, type, length);
      _mappings.Add(name, param);
    }

    private void AnalyzeStatement(XmlElement xmlStatement)
    {
      var name = xmlStatement.GetAttribute(_XML_NAME);
      // Takes the first sql element found anywhere below the statement.
      var statement = new Statement(xmlStatement.GetElementsByTagName(_XML_SQL)[0].InnerText);

      if (0 < xmlStatement.GetElementsByTagName(_XML_REPEAT).Count)
      {
        var xmlRepeat = (XmlElement)xmlStatement.GetElementsByTagName(_XML_REPEAT)[0];

        // A missing delimiter attribute gives an empty string, which replaces the "; " default.
        var delimiter = xmlRepeat.GetAttribute(_XML_DELIMITER);
        // The nodes on either side of the repeat element supply the text before and after the
        // repeated part; a missing neighbour counts as empty.
        var pre = xmlRepeat.PreviousSibling != null ? xmlRepeat.PreviousSibling.InnerText : string.Empty;
        var rep = xmlRepeat.InnerText;
        var post = xmlRepeat.NextSibling != null ? xmlRepeat.NextSibling.InnerText : string.Empty;

        statement.Delimiter = delimiter;
        statement.PreRepeat = pre.Trim();
        statement.Repeat = rep.Trim();
        statement.PostRepeat = post.Trim();
        // A statement with a repeat element is expanded into a single SQL text instead of being
        // run as a batch.
        statement.RepeatsAsBatch = false;
      }
      else
      {
        statement.RepeatsAsBatch = true;
      }

      // Columns are added in document order, and that order fixes their positions in
      // ColumnPositions.
      foreach (XmlElement columnMap in xmlStatement.GetElementsByTagName(_XML_DATATYPE))
      {
        var col = columnMap.GetAttribute(_XML_COL);
        var mapping = columnMap.GetAttribute(_XML_MAP);

        statement.Add(col, mapping);
      }

      _statements.Add(name, statement);
    }

    private void Init(XmlDocument doc)
    {
      var root = doc.DocumentElement;
      foreach (var element in root.ChildNodes.OfType<XmlElement>())
      {
        Analyze(element);
      }
    }

    #endregion
    #region Nested classes

    /// <summary>
    /// Stellt einen Datenbankparameter dar
    /// </summary>
    public class Parameter
    {
      #region Fields

      private readonly string _name;
      private readonly int _size;
      private readonly string _type;

      #endregion

      #region Constructors

      public Parameter(string name, string type, int size)
      {
        _name = name;
        _type = type;
        _size = size;
      }

      #endregion

      #region Properties

      public string Name => _name;

      public int Size => _size;

      public string Type => _type;

      #endregion
    }

    /// <summary>
    /// Stellt ein SQLStatement einschließlich Spaltenzuordnung dar.
    /// </summary>
    private class Statement
    {
      #region Fields

      private readonly string _sql;

      /// <summary>
      /// Maps each column to the zero-based index of its declaration, assigned by Add.
      /// </summary>
      public readonly Dictionary<string, int> ColumnPositions = new Dictionary<string, int>();

      /// <summary>
      /// Maps column name to mapping name.
      /// </summary>
      public Dictionary<string, string> Parameter = new Dictionary<string, string>();
      public string Repeat;
      /// <summary>
      /// Default separator between repeated sections; it stays in effect only for statements
      /// without a repeat element.
      /// </summary>
      private string _delimiter = "; ";

      #endregion

      #region Constructor

      public Statement(string sql)
      {
        _sql = sql.Trim();
        // Repeat starts as the untrimmed full text, so ToSql(repeats) on a statement without a
        // repeat element numbers the whole statement; AnalyzeStatement overwrites it when a repeat
        // element exists.
        Repeat = sql;
      }

      #endregion

      #region Properties

      public string Delimiter
      {
        get => _delimiter;
        set => _delimiter = value;
      }

      public string PostRepeat { get; set; }
      public string PreRepeat { get; set; }
      public bool RepeatsAsBatch { get; set; }

      #endregion

      #region Methods

      public void Add(string column, string map)
      {
        Parameter.Add(column, map);
        // Taking the count before adding gives 0, 1, 2, and so on; a duplicate column throws in
        // the first Add before ColumnPositions changes.
        ColumnPositions.Add(column, ColumnPositions.Count);
      }

      public string ToSql()
      {
        return _sql;
      }

      public string ToSql(int repeats)
      {
        // Sections numbered 1 to repeats are combined through Concat with Delimiter and placed
        // between PreRepeat and PostRepeat with single spaces; Trim removes the spaces left over
        // when either part is empty or null.
        return (PreRepeat + " " + Enumerable.Range(1, repeats).Select(GetRepeat).Concat(Delimiter) + " " + PostRepeat).Trim();
      }

      private string GetRepeat(int repeat)
      {
        // Appends the repetition number to each '?', '@' or '|' plus the word characters after it:
        // with repeat 2, "@id" becomes "@id2" and a bare "?" becomes "?2".
        return Regex.Replace(Repeat, @"(?<PARAMETER>[\?|@]\w*)", match => match.Groups["PARAMETER"] + repeat.ToString());
      }

      #endregion
    }

    #endregion
  }

  /// <summary>
  /// Result entry of GetDataTypeMappings, holding the column name (with its repetition number in
  /// the repeated form) together with the mapping's name, type and size.
  /// </summary>
  public struct DataTypeMapping
  {
    #region Fields

    private readonly string _column;
    private readonly string _mapping;
    private readonly int _size;
    private readonly string _type;

    #endregion

    #region Constructor

    public DataTypeMapping(string column, string mapping, string type, int size)
    {
      _column = column;
      _mapping = mapping;
      _type = type;
      _size = size;
    }

    #endregion

    #region Properties

    public string Type => _type;

    public int Size => _size;

    public string Column => _column;

    public string Mapping => _mapping;

    #endregion
  }
}
