/*
 * Raises PropertyChanged with the given name so bindings refresh; with no subscribers nothing
 * happens.
 */
using System.ComponentModel;

namespace brataza.ReportIssue
{
  internal class ViewModelBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
