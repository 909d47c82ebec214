/*
 * Wraps a file-system path for the script editor's configuration, with an execution order and a
 * selection flag, and works out the directory, leaf name and file-or-directory kind from the
 * stored path on each read. Instances sort by leaf name, through IComparable or the nested
 * comparer. As a TypeConverter it converts to and from ScriptFileObject.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{
  public class FileObject : TypeConverter, IComparable
  {
    private string path;
    private int executeOrder;
    private bool selected;

    public FileObject() { }
    public FileObject(ScriptFileObject _sfo) 
    {
      path = _sfo.File.Path;
    }
    public FileObject(string sPath)
    {
      // Removes that folder segment wherever it occurs in the path, not only at the start, so
      // @"C:\x\ResourceManager\OutputCHC\a.sql" becomes @"C:\x\a.sql".
      path = sPath.Replace(@"ResourceManager\OutputCHC\", "");
    }

    public int ExecuteOrder { get { return executeOrder; } set { executeOrder = value; } }

    /// <summary>
    /// Returns the containing directory rather than the stored path (FileName gives that); a path
    /// FileInfo rejects yields an empty string.
    /// </summary>
    public string Path
    {
      get
      {
        string result;
        try
        {
          FileInfo fi = new FileInfo(path);
          result = fi.DirectoryName;
        }
        catch
        {
          result = String.Empty;
        }

        return result;
      }
    }

    public bool IsSelected { get { return selected; } set { selected = value; } }

    public Type FileSystemType
    {
      get
      {
        Type result;
        // Only an existing directory reports Directory; a missing path reports File, and
        // exceptions from FileInfo in the else branch are not caught.
        if (Directory.Exists(path))
        {
          try
          {
            new DirectoryInfo(path);
            result = typeof(Directory);
          }
          catch
          {
            new FileInfo(path);
            result = typeof(File);
          }
        }
        else
        {
          new FileInfo(path);
          result = typeof(File);
        }

        return result;
      }
    }
    public string FileName
    {
      get
      {
        return path;
      }
      set
      {
        path = value;
      }
    }
    public string Name
    {
      get
      {
        try
        {
          // Gives the last path segment, or null when FileInfo rejects the path.
          return (new FileInfo(path)).Name;
        }
        catch { }
        return null;
      }
    }

    #region IComparable Members

    /// <summary>
    /// A non-FileObject argument throws InvalidCastException; string.Compare sorts a null name
    /// before any other name.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
      FileObject fo = (FileObject)obj;
      return (string.Compare(Name, fo.Name));
    }
    #endregion

    internal class FileObjectNameComparer : IComparer
    {
      #region IComparer Members

      public int Compare(object x, object y)
      {
        FileObject foX = (FileObject)x;
        FileObject foY = (FileObject)y;

        return string.Compare(foX.Name, foY.Name);
      }
      #endregion
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(ScriptFileObject))
      {
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(ScriptFileObject))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is ScriptFileObject)
      {
        // Returns the wrapped FileObject, not this converter instance.
        return ((ScriptFileObject)value).File;
      }
      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(ScriptFileObject))
      {
        ScriptFileObject result = new ScriptFileObject();
        result.File = (FileObject)value;
        return result;
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
