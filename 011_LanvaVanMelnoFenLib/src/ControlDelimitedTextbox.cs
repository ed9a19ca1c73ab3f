/*
 * A Windows Forms TextBox that treats its text as a list split by Delimiter. Reading Split cuts
 * Text at the delimiter, then trims and filters the pieces according to TrimStart, TrimEnd and
 * AcceptEmptyString. Writing Split joins the values into Text and remembers them, so ModifiedSplit
 * can tell whether the user's edits changed the list itself and not just its spacing. Each option
 * setter raises TextChanged so that listeners read Split again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {

  public class ControlDelimitedTextbox : TextBox
  {
    #region Fields

    private bool _acceptEmptyString;
    private IContainer components;

    private char _delimiter = ';';
    private bool _trimEnd = true;
    private bool _trimStart = true;
    private readonly List<string> _lastSplit = new List<string>();

    #endregion

    #region ctor

    public ControlDelimitedTextbox()
    {
      InitializeComponent();
    }

    #endregion

    #region Properties

    [Category("Behavior")]
    [DefaultValue(';')]
    [Description("Trennzeichen")]
    public char Delimiter
    {
      get => _delimiter;
      set
      {
        _delimiter = value;
        // The text stays the same but Split now parses it differently, so TextChanged is raised
        // for listeners to read it again; the other option setters do the same.
        OnTextChanged(EventArgs.Empty);
      }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Gibt an, ob leere Zeichenketten akzeptiert werden sollen.")]
    public bool AcceptEmptyString
    {
      get => _acceptEmptyString;
      set
      {
        _acceptEmptyString = value;
        OnTextChanged(EventArgs.Empty);
      }
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Gibt an, ob Leerzeichen am Anfang aufgetrennter Texte entfernt werden sollen.")]
    public bool TrimStart
    {
      get => _trimStart;
      set
      {
        _trimStart = value;
        OnTextChanged(EventArgs.Empty);
      }
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Gibt an, ob Leerzeichen am Ende aufgetrennter Texte entfernt werden sollen.")]
    public bool TrimEnd
    {
      get => _trimEnd;
      set
      {
        _trimEnd = value;
        OnTextChanged(EventArgs.Empty);
      }
    }

    [Category("Appearance")]
    [DefaultValue(new string[] { })]
    [Description("Gibt die aufgetrennten Texte zurück oder legt sie fest.")]
    public string[] Split
    {
      get
      {
        // With the defaults, "a; b;; c " gives "a", "b", "c"; with AcceptEmptyString set, the
        // empty piece between the two semicolons is kept as "".
        var splitted = new List<string>(Text.Split(_delimiter));
        var result = new List<string>();

        foreach (var str in splitted)
        {
          var val = str;

          if (TrimStart)
          {
            val = val.TrimStart();
          }

          if (TrimEnd)
          {
            val = val.TrimEnd();
          }

          if (AcceptEmptyString || 0 < val.Length)
          {
            result.Add(val);
          }
        }

        return result.ToArray();
      }
      set
      {
        // Cleared first so that setting null or an empty array leaves nothing to compare against.
        _lastSplit.Clear();

        if (value == null || value.Length == 0)
        {
          Clear();
        }
        else
        {
          // A space follows the delimiter unless the delimiter is itself a space, so ["a", "b"]
          // becomes "a; b", which default trimming reads back as the same values.
          var separator = $"{_delimiter}";
          if (separator != " ")
          {
            separator += " ";
          }

          var txt = value[0] ?? "";
          _lastSplit.Add(txt);
          for (var i = 1; i < value.Length; i++)
          {
            txt += separator + value[i];
            _lastSplit.Add(value[i]);
          }

          Text = txt;
        }
      }
    }

    public bool ModifiedSplit
    {
      get
      {
        // If the TextBox Modified flag is not set, the list counts as unchanged.
        if (!Modified)
        {
          return false;
        }

        // The text is parsed again and compared value by value, so with trimming on, spaces added
        // around delimiters do not count as a change.
        var current = Split;
        if (_lastSplit.Count != current.Length)
        {
          return true;
        }

        for (var i = 0; i < current.Length; i++)
        {
          if (current[i] != _lastSplit[i])
          {
            return true;
          }
        }

        return false;
      }
    }

    #endregion
    #region Methods

    protected override void Dispose(bool disposing)
    {
      // components is created in InitializeComponent and disposed only on explicit disposal.
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
    }

    #endregion
  }
}
