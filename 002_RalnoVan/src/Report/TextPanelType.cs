/*
 * Lists the kinds of text panel a report can hold, from Empty through the band-specific ones to
 * Custom.
 */
using System.Windows;
using System.Windows.Forms;
using ManagedWifi;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Properties;
using RalnoVan.View;
using SautinSoft;
using Growl.Connector;
using RalnoVan.Model.Utils;

namespace RalnoVan.Report
{
  public enum TextPanelType
  {
    Empty,
    SpectrumAnalyzerOverview,
    TwoFourGhz,
    FiveGhz,
    Custom
  }
}
