using System;

namespace brataza.ReportIssue
{
  /// <summary>
  /// A key-value store that is loaded from and saved to a backing store as a whole. Values of
  /// types other than the built-in ones must be added with AddSupportedTypes before Load.
  /// </summary>
  public interface IPropertyStorage
  {
    void AddSupportedTypes(params Type[] types);
    void Delete(string key);
    object Get(string key);
    void Load();
    void Save();
    void Store(string key, object value);
  }
}
