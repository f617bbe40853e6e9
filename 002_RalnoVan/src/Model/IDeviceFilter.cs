/*
 * Declares a file-type enum and a filter that accepts or rejects device ids.
 */
namespace RalnoVan.Model
{
  public enum FileType
  {
    Recording,
    Device,
    Network
  }

  public interface IDeviceFilter
  {
    bool Accept(string deviceId);
  }
}
