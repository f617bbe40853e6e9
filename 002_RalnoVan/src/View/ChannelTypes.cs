/*
 * Declares the x-axis styles, channel types and report types that the views choose among.
 */
using RalnoVan.Model;
using RalnoVan.Properties;

namespace RalnoVan.View
{
  public enum XAxisStylesEnum
  {
    None,
    Frequency,
    Network,
    Zigbee
  }

  public enum ChannelTypes
  {
    Network,
    Zigbee
  }

  public enum ReportType
  {
    Table,
    Chart,
    News,
    Showcase,
    Text
  }
}
